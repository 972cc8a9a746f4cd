/*
 * Selects named animation sets of a sprite and holds each on one frame chosen from a facing and a
 * progress. A SpriteSet keeps only the entry picked by SetCurrSpriteSet active and forwards frames
 * and colours to it. It then repeats every call on SlavedSpriteSet, so linked sets move together.
 * Each SpriteSetEntry plays the same animation index and frame on its sprite and shadow, then
 * pauses both so the frame stays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = System.Random;

[Serializable]
public class SpriteSetEntry
{
    public string Name;
    public int FramesPer;
    public int AnimIndex;
    public PackedSprite Sprite;
    public PackedSprite ShadowSprite;
    public bool Active {
        set {
            if (!value) {
                if (Sprite != null) {
                    Sprite.gameObject.SetActive(false);
                }
                if (ShadowSprite != null) {
                    ShadowSprite.gameObject.SetActive(false);
                }
            }
            else {
                if (Sprite != null) {
                    Sprite.gameObject.SetActive(true);
                }
                if (ShadowSprite != null) {
                    ShadowSprite.gameObject.SetActive(true);
                }
            }
        }
    }
    /// <summary>
    /// Frames are laid out in blocks of FramesPer per quarter-rotation step. Example: FramesPer 8,
    /// rotation 1, percent 0.5 gives 4*8 + (int)3.5 = 35. Rotation 3.5 starts at block 14 (frame
    /// 112), and percent 1 reaches the block's last frame.
    /// </summary>
    public void SetCurrFrame(float rotation, float percent) {
        var percentFrame = (int) (percent*(FramesPer - 1));
        var rotationFrame = (int) (4*rotation)*FramesPer;
        var frame = rotationFrame + percentFrame;
        if (Sprite != null) {
            Sprite.PlayAnim(AnimIndex, frame);
            Sprite.PauseAnim();
        }

        if (ShadowSprite != null) {
            ShadowSprite.PlayAnim(AnimIndex, frame);
            ShadowSprite.PauseAnim();
        }
    }

    /// <summary>
    /// Only the main sprite is tinted; the shadow keeps its colour.
    /// </summary>
    public void SetColor(Color color) {
        if (Sprite != null) {
            Sprite.SetColor(color);
        }
    }

}

[Serializable]
public class SpriteKeyFrame
{
    public Vector3 Offset;
}

public class SpriteSet : MonoBehaviour
{
    public List<SpriteSetEntry> SpriteSets = new List<SpriteSetEntry>();
    public List<SpriteKeyFrame> KeyFrames = new List<SpriteKeyFrame>();

    /// <summary>
    /// Every call is repeated on this set. A chain of slaves must not loop back, or the calls would
    /// recurse without end.
    /// </summary>
    public SpriteSet SlavedSpriteSet {
        get; set;
    }

    /// <summary>
    /// Null until a matching name is first selected. Until then, SetColor and SetCurrFrame only
    /// reach the slave.
    /// </summary>
    SpriteSetEntry _currSpriteSetEntry;

    public void SetColor(Color color) {
        if (_currSpriteSetEntry != null) {
            _currSpriteSetEntry.SetColor(color);
        }
        if (SlavedSpriteSet != null) {
            SlavedSpriteSet.SetColor(color);
        }
    }


    public void SetCurrSpriteSet(string setName)
    {
        // Uses the first entry with that name. With no match, the current entry stays active but
        // the name is still forwarded to the slave. Reselecting the same entry switches it off and
        // straight back on.
        foreach (SpriteSetEntry spriteSet in SpriteSets.Where(spriteSet => spriteSet.Name == setName)) {
            if (_currSpriteSetEntry != null) {
                _currSpriteSetEntry.Active = false;
            }
            _currSpriteSetEntry = spriteSet;
            _currSpriteSetEntry.Active = true;
            break;
        }
        if (SlavedSpriteSet != null) {
            SlavedSpriteSet.SetCurrSpriteSet(setName);
        }
    }

    public void SetCurrFrame(float rotation, float percent) {
        if (_currSpriteSetEntry != null) {
            _currSpriteSetEntry.SetCurrFrame(rotation, percent);
        }
        if (SlavedSpriteSet != null) {
            SlavedSpriteSet.SetCurrFrame(rotation, percent);
        }
    }
}
