/*
 * Fills in a report line's two labels and either shows the bullet and labels at full opacity at
 * once or fades them in from transparent.
 */
using UnityEngine;

public class ReportItem : MonoBehaviour
{
    public PackedSprite BulletSprite;
    public SpriteText LeftText, RightText;

    public void Set(string left, string right, float fadein)
    {
        LeftText.Text = left;
        RightText.Text = right;

        // Zero shows everything immediately, keeping each label's RGB and forcing alpha to 1. Any
        // other value runs the same 0.5-second expIn fades, so fadein only picks the branch here
        // and not the length.
        if (fadein == 0)
        {
            BulletSprite.SetColor(Color.white);
            LeftText.SetColor(new Color(LeftText.Color.r, LeftText.Color.g, LeftText.Color.b, 1));
            RightText.SetColor(new Color(RightText.Color.r, RightText.Color.g, RightText.Color.b, 1));
        }
        else
        {
            FadeSpriteAlpha.Do(BulletSprite, EZAnimation.ANIM_MODE.FromTo, new Color(1,1,1,0), Color.white, new EZAnimation.Interpolator(EZAnimation.expIn), 0.5f, 0);
            FadeTextAlpha.Do(LeftText, EZAnimation.ANIM_MODE.FromTo, Color.clear, Color.white, new EZAnimation.Interpolator(EZAnimation.expIn), 0.5f, 0);
            FadeTextAlpha.Do(RightText, EZAnimation.ANIM_MODE.FromTo, Color.clear, Color.white, new EZAnimation.Interpolator(EZAnimation.expIn), 0.5f, 0);
        }
    }
}
