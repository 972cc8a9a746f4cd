using LanleVo.Simulation;

// A crafter (recipe) picked in a court list or icon.
public delegate void OnCrafterSelected(GoodDesc goodDesc);
