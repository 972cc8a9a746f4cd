using LanleVo.Simulation;

/// <summary>
/// Holds info about a possible recipe upgrade.
/// </summary>
public class RecipeLevelUpgradeInfo
{
    /// <summary>
    /// The level up available.
    /// </summary>
    public GoodDesc GoodDesc;

    /// <summary>
    /// Boolean for determining whether this is a major or minor upgrade.
    /// </summary>
    public bool IsMajorUpgrade;

    /// <summary>
    /// Temporary info for holding level up.
    /// </summary>
    public int Level;
}
