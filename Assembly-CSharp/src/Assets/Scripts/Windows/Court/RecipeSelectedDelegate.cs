// Called with the recipe the player picked while the court is in recipe selection mode.
public delegate void RecipeSelectedDelegate(string goodKey, string subKey, int goodLevel);
