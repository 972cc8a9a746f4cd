/// Which popups WindowMgr.QueuePopup shows first.
public enum PopupPriority
{
    Normal,
    High,
    Max
}
