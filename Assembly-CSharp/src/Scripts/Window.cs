using UnityEngine;

/// <summary>
/// A screen or panel WindowMgr shows from a template: the main window, a sub-window or a popup.
/// WindowMgr calls OnShow after showing it and OnHide before hiding it; Release closes it for good.
/// </summary>
public class Window : AsyncComponent
{
    /// The game the window shows, or null on the menus.
    public GameInstance GameInstance { get; private set; }

    /// Set once the window has closed itself; it is destroyed at the end of the frame.
    public bool Released { get; private set; }

    /// Whether the game under the window still takes mouse input while the window shows.
    public virtual bool AllowInput
    {
        get { return false; }
    }

    public void SetGameInstance(GameInstance gameInstance)
    {
        GameInstance = gameInstance;
    }

    public virtual void OnShow()
    {
    }

    public virtual void OnHide()
    {
    }

    public void Release()
    {
        if (Released)
        {
            return;
        }

        if (gameObject.activeSelf)
        {
            OnHide();
        }
        Released = true;
        gameObject.SetActive(false);
        Destroy(gameObject);
    }
}
