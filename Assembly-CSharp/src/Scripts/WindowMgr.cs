using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

/// <summary>
/// Shows the client's windows from their templates, found by name: one main window ("MainMenu", "Game"),
/// over it at most one sub-window ("Login", "Court", ...), and over everything the popups PopupManager
/// queues, one at a time, highest priority first. A window's OnShow comes at the end of the frame, once the
/// caller that showed it has set it up (SelectBossPanel.Setup, GameUI.SetShowRecipediaOnceOnShow). A window made
/// from a template is kept to be shown again until it releases itself or ClearAllInstances drops them all.
/// </summary>
public class WindowMgr : MonoBehaviour
{
    /// The window templates, each named by the name the windows are asked for and kept inactive.
    public List<GameObject> WindowTemplates = new List<GameObject>();

    /// The camera the windows' controls are drawn with.
    public Camera UICamera;

    public class SubWindow
    {
        public SubWindow(string name, Window window)
        {
            Name = name;
            Window = window;
        }

        public string Name { get; private set; }
        public Window Window { get; private set; }

        public GameObject GameObject
        {
            get { return Window.gameObject; }
        }
    }

    private class QueuedPopup
    {
        public GameObject Popup;
        public PopupPriority Priority;
    }

    private readonly Dictionary<string, Window> _instances = new Dictionary<string, Window>();
    private readonly List<QueuedPopup> _popupQueue = new List<QueuedPopup>();
    private GameObject _shownPopup;
    private string _mainWindowTemplateName;
    private SubWindow _currSubWindow;
    private readonly List<Window> _toShow = new List<Window>();

    /// While set, ShowSubWindow shows nothing.
    public bool DisallowSubWindows { get; set; }

    public SubWindow CurrSubWindow
    {
        get
        {
            if (_currSubWindow != null && (_currSubWindow.Window == null || _currSubWindow.Window.Released))
            {
                _currSubWindow = null;
            }
            return _currSubWindow;
        }
    }

    [UsedImplicitly]
    private void Start()
    {
        // The menu reads the player's browser settings, so it comes once they have been read.
        Globals.BrowserBasedPrefs.Init(loaded => SetMainWindow("MainMenu"));
    }

    [UsedImplicitly]
    private void LateUpdate()
    {
        List<Window> toShow = new List<Window>(_toShow);
        _toShow.Clear();
        foreach (Window window in toShow)
        {
            if (window != null && !window.Released && window.gameObject.activeSelf)
            {
                window.OnShow();
            }
        }
    }

    [UsedImplicitly]
    private void Update()
    {
        if (_shownPopup != null && !IsGone(_shownPopup))
        {
            return;
        }

        _shownPopup = null;
        _popupQueue.RemoveAll(queued => IsGone(queued.Popup));
        if (_popupQueue.Count == 0)
        {
            return;
        }

        _shownPopup = _popupQueue[0].Popup;
        _popupQueue.RemoveAt(0);
        Show(_shownPopup.GetComponent<Window>(), _shownPopup);
    }

    /// Shows the named main window in place of the one showing (made anew when recreate is set); returns it.
    public Window SetMainWindow(string templateName, bool recreate = false)
    {
        Window mainWindow = GetMainWindow();
        if (mainWindow != null && templateName == _mainWindowTemplateName && !recreate)
        {
            return mainWindow;
        }

        HideAllSubWindows();
        if (mainWindow != null)
        {
            if (!_toShow.Remove(mainWindow))
            {
                mainWindow.OnHide();
            }
            mainWindow.gameObject.SetActive(false);
        }
        if (recreate)
        {
            DestroyInstance(templateName);
        }

        _mainWindowTemplateName = null;
        Window window = GetInstance(templateName);
        if (window != null)
        {
            _mainWindowTemplateName = templateName;
            Show(window, window.gameObject);
        }
        return window;
    }

    public Window GetMainWindow()
    {
        if (_mainWindowTemplateName == null)
        {
            return null;
        }

        Window window;
        _instances.TryGetValue(_mainWindowTemplateName, out window);
        return window == null || window.Released ? null : window;
    }

    public string GetMainWindowTemplateName()
    {
        return GetMainWindow() == null ? null : _mainWindowTemplateName;
    }

    /// Shows the named sub-window in place of the one showing; null when sub-windows are not allowed or there is no such template.
    public Window ShowSubWindow(string templateName)
    {
        if (DisallowSubWindows)
        {
            return null;
        }

        SubWindow curr = CurrSubWindow;
        if (curr != null && curr.Name == templateName)
        {
            return curr.Window;
        }

        HideAllSubWindows();
        Window window = GetInstance(templateName);
        if (window == null)
        {
            return null;
        }

        _currSubWindow = new SubWindow(templateName, window);
        Show(window, window.gameObject);
        return window;
    }

    /// Hides the named sub-window if it is the one showing; says whether it was.
    public bool HideSubWindow(string templateName)
    {
        SubWindow curr = CurrSubWindow;
        if (curr == null || curr.Name != templateName)
        {
            return false;
        }

        _currSubWindow = null;
        if (!_toShow.Remove(curr.Window))
        {
            curr.Window.OnHide();
        }
        curr.GameObject.SetActive(false);
        return true;
    }

    public void HideAllSubWindows()
    {
        if (CurrSubWindow != null)
        {
            HideSubWindow(CurrSubWindow.Name);
        }
    }

    public bool ShowingSubWindow()
    {
        return CurrSubWindow != null;
    }

    public void QueuePopup(GameObject popup, PopupPriority priority)
    {
        popup.SetActive(false);

        int index = _popupQueue.FindIndex(queued => queued.Priority < priority);
        _popupQueue.Insert(index < 0 ? _popupQueue.Count : index, new QueuedPopup { Popup = popup, Priority = priority });
    }

    /// Whether the window (null: the game world) may take input now: not while a popup shows, nor under a sub-window that does not allow it.
    public bool CanAcceptInput(Window window)
    {
        if (_shownPopup != null && !IsGone(_shownPopup))
        {
            return window != null && window.gameObject == _shownPopup;
        }

        SubWindow curr = CurrSubWindow;
        return curr == null || curr.Window == window || curr.Window.AllowInput;
    }

    /// Draws every control under the object with the UI camera.
    public void SetRenderCameras(GameObject go)
    {
        foreach (Component component in go.GetComponentsInChildren(typeof(IUseCamera), true))
        {
            ((IUseCamera)component).SetCamera(UICamera);
        }
    }

    public bool IsFullscreen()
    {
        return Screen.fullScreen;
    }

    public void ToggleFullscreen()
    {
        Screen.fullScreen = !Screen.fullScreen;
    }

    /// Drops every window made so far; the next request makes each anew.
    public void ClearAllInstances()
    {
        HideAllSubWindows();
        Window mainWindow = GetMainWindow();
        if (mainWindow != null && !_toShow.Remove(mainWindow))
        {
            mainWindow.OnHide();
        }
        _mainWindowTemplateName = null;

        foreach (string templateName in new List<string>(_instances.Keys))
        {
            DestroyInstance(templateName);
        }
    }

    /// The game's window ("Game"), if it has been made.
    public GameUI GetGameUI()
    {
        Window window;
        _instances.TryGetValue("Game", out window);
        return window == null || window.Released ? null : window as GameUI;
    }

    private Window GetInstance(string templateName)
    {
        Window window;
        if (_instances.TryGetValue(templateName, out window) && window != null && !window.Released)
        {
            return window;
        }

        GameObject template = WindowTemplates.Find(candidate => candidate != null && candidate.name == templateName);
        if (template == null)
        {
            Log.LogError(LogCategory.None, "WindowMgr: no window template named {0}", templateName);
            return null;
        }

        GameObject go = (GameObject)Instantiate(template);
        go.name = templateName;
        window = go.GetComponent<Window>();
        Assert.Test(window != null, "window template " + templateName + " has no Window");
        _instances[templateName] = window;
        return window;
    }

    private void DestroyInstance(string templateName)
    {
        Window window;
        if (_instances.TryGetValue(templateName, out window) && window != null)
        {
            Destroy(window.gameObject);
        }
        _instances.Remove(templateName);
    }

    private void Show(Window window, GameObject go)
    {
        if (window != null)
        {
            window.SetGameInstance(Globals.GameInstance);
        }
        go.SetActive(true);
        SetRenderCameras(go);
        if (window != null)
        {
            _toShow.Add(window);
        }
    }

    private static bool IsGone(GameObject popup)
    {
        if (popup == null)
        {
            return true;
        }
        Window window = popup.GetComponent<Window>();
        return window != null && window.Released;
    }
}
