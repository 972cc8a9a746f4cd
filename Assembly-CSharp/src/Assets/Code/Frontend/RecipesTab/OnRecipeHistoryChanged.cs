// Fired when the recipe history moves.
public delegate void OnRecipeHistoryChanged();
