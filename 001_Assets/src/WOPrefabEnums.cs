public enum WOPrefabIconStyle
{
    Normal,
    Parchment,
    Large
}

public enum WOPrefabRenderType
{
    Normal,
    Frozen
}
