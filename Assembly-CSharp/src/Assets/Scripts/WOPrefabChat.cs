/*
 * Displays a chat world object. Its sprite follows the terrain object's screen position and plays
 * "mine" or "theirs" depending on whether the local player owns the object. Whenever the animation
 * stops, Update restarts it. The animation runs only for a non-ghost chat with content the local
 * player has not yet seen, at most once every RingTimeSpacing seconds, and is paused otherwise.
 * ParseText supplies the description's display name as hover text.
 */
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class WOPrefabChat : MonoBehaviour, GameTextParser
{
    [UsedImplicitly] public PackedSprite Sprite;
    [UsedImplicitly] public PackedSprite ShadowSprite;
    [UsedImplicitly] public WorldObjectProxy WorldObjectProxy;
    [UsedImplicitly] public Mouseover Mouseover;

    /// <summary>
    /// Starts at 0, so the first ring can happen once Time.time reaches RingTimeSpacing.
    /// </summary>
    private float _lastRingTime;
    [UsedImplicitly] public float RingTimeSpacing = 2.0f;


    [UsedImplicitly]
    void Start()
    {
        Assert.Test(WorldObjectProxy != null);
        if (WorldObjectProxy.TerrainObject != null && WorldObjectProxy.TerrainObject.Loc != null)
        {
            gameObject.transform.position =
                CameraController.WorldToGlobalScreen(WorldObjectProxy.TerrainObject.Loc, 0.0f);
        }
    }


    #region Implementation of GameTextParser

    public string ParseText(string orig, string key, Game game, out string caption)
    {
        caption = null;

        Assert.Test(WorldObjectProxy.WODesc != null);
        var def = WorldObjectProxy.WODesc;

        // The asserts require the description to be of the chat type.
        Assert.Test(def.Type == "wotype_chat");
        var text = def.DisplayName;

        return text;
    }

    #endregion

    [UsedImplicitly]
    void Update()
    {
        Assert.Test(WorldObjectProxy.WODesc != null);
        var def = WorldObjectProxy.WODesc;
        Assert.Test(def.Type == "wotype_chat");
        var woChat = WorldObjectProxy.WorldObject as WOChat;

        Assert.Test(woChat != null, "woChat != null");

        Player localPlayer = WorldObjectProxy.GameInstance.LocalPlayer;
        if (localPlayer == null)
        {
            return;
        }

        var isMine = localPlayer.PlayerIndex == WorldObjectProxy.WorldObject.PlayerIndex;

        // With a spacing of 2, a ring at 5.0 causes every restart before 7.0 to be paused at once,
        // so the sprite rings at most once every two seconds.
        if (!Sprite.IsAnimating())
        {
            Sprite.PlayAnim(isMine ? "mine" : "theirs");

            if (!woChat.IsGhost && !woChat.HasSeenLatest(localPlayer))
            {
                if (Time.time >= _lastRingTime + RingTimeSpacing)
                {
                    _lastRingTime = Time.time;
                }
                else
                {
                    Sprite.PauseAnim();
                }
            }
            else
            {
                Sprite.PauseAnim();
            }
        }

        // Re-applied every frame, so the sprite follows the terrain object if its location
        // changes.
        if (WorldObjectProxy.TerrainObject != null && WorldObjectProxy.TerrainObject.Loc != null)
        {
            gameObject.transform.position =
                CameraController.WorldToGlobalScreen(WorldObjectProxy.TerrainObject.Loc, 0.0f);
        }
    }
}
