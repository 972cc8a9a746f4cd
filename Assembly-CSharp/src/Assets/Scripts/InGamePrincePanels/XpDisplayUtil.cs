/*
 * Turns a total xp into a label and a bar fraction from the config's level requirements;
 * UpdateXPDisplay puts the label on the text and scales the bar's width by the fraction, keeping
 * its height.
 */
using LanleVo.Simulation;

// Shows a prince's progress through his current level: "curr of next xp" and how full the bar is.
public static class XpDisplayUtil
{
    public class XpDisplayData
    {
        public string Text;
        public float Percentage;
    }

    public static XpDisplayData CreateXpDisplayData(int xp, Config config)
    {
        int level = config.GetLevelFromXp(xp);
        int min = config.GetLevelRequirement(level);
        int max = config.GetLevelRequirement(level + 1);

        var data = new XpDisplayData();
        // At the top level, or when the next requirement is not above this one, only the total
        // shows and the bar is full; this also keeps the division below from a zero or negative
        // span.
        if (config.IsMaxLevel(level) || max <= min)
        {
            data.Text = string.Format("{0} xp", xp);
            data.Percentage = 1f;
            return data;
        }

        data.Text = string.Format("{0} of {1} xp", xp, max);
        // The share of the way from this level's requirement to the next: min 100, max 250 and xp
        // 175 give 75 / 150 = 0.5, clamped to 0..1.
        data.Percentage = UnityEngine.Mathf.Clamp01((xp - min) / (float)(max - min));
        return data;
    }

    public static void UpdateXPDisplay(PrinceDescription prince, Config config, SpriteText xpText, PackedSprite xpBar, int xpBarWidth)
    {
        var data = CreateXpDisplayData(prince.Xp, config);
        xpText.Text = data.Text;
        // The bar's width is the full width times the fraction, so 200 at 0.5 gives 100.
        xpBar.SetSize(xpBarWidth * data.Percentage, xpBar.height);
    }
}
