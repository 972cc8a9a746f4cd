/// <summary>
/// Icon styles for world-object prefabs. Normal is value 0, the default.
/// </summary>
public enum WOPrefabIconStyle
{
    Normal,
    Parchment,
    Large,
    HUD,
    HUDAvail,
    Crate,
    Shadow
}

public enum WOPrefabRenderType
{
    Normal,
    Frozen
}
