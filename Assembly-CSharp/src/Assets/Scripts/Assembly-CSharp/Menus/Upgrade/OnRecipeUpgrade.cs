using LanleVo.Simulation;

// Fired when a recipe has been upgraded (trained).
public delegate void OnRecipeUpgrade(GoodDescPackage upgradedPackage, bool isMajorUpgrade, bool isNextLevelMajorUpgrade);
