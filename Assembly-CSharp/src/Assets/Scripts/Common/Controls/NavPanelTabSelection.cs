/// Which tab of the NavPanel is down. Home..Options index NavPanelTab's tab buttons; None and ExitGame are no button.
public enum NavPanelTabSelection
{
    None = -1,
    Home,
    Chart,
    Chat,
    Help,
    Options,
    ExitGame
}
