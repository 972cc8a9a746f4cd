// The map editor's modes, in the order of its mode selection grid.
public enum MapEditorMode
{
    Placement,
    Selection,
    Loot,
    Goals,
    Deployment,
    Dialogs,
    Overrides,
    Bosses,
    Misc,
    Players,
    TagManager,
    BonusXp,
    None,
}
