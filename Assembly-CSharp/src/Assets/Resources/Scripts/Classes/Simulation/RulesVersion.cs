namespace LanleVo.Simulation {
    // The version of the rules a world was generated with (GameDescription.Version, Config.RulesVersion).
    // Stored as its int; games saved without one count as 680.
    public enum RulesVersion {
        NotSet = 0,
        HaulerFlanBugFix = 667,
        ItemSwap = 668,
        SkippedCherryTrees = 669,
        Version670TerrainObjectOwners = 670,
        GoodsVersionAdded = 671,
        rules_673 = 673,
        Version673_Spring2017Release3 = rules_673,
        GameRewardKey = 679,
        SharedAltarsAndJunk = 680
    }
}
