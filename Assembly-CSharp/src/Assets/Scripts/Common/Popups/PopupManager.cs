/*
 * Creates popups from prefabs and hands them to the window manager's queue. Each static method
 * finds the single scene instance and forwards to a private method, which instantiates the prefab,
 * configures its popup component and queues it at the given priority. Most of them return the new
 * object so the caller can keep it. The invite, script and network waiting popups are queued at
 * high priority no matter what, and the cached instance is cleared when the application quits.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

public class PopupManager : MonoBehaviour
{
    public Camera UICamera;
    public GameObject SingleEditboxPopupPrefab;
    public GameObject TextPopupPrefab;
    public GameObject NoButtonMessageBoxPrefab;
    public GameObject MessageBoxPrefab;
    public GameObject TwoButtonMessageBoxPrefab;
    public GameObject ThreeButtonMessageBoxPrefab;
    public GameObject NetworkWaitingPrefab;
    public GameObject JavascriptPopupPrefab;
    public GameObject InviteEntryPopupPrefab;

    /// <summary>
    /// Cached scene instance, filled on first access by Instance.
    /// </summary>
    private static PopupManager _instance;
    /// <summary>
    /// Finds the manager in the scene on first use and caches it. The assert fails if the scene has
    /// none.
    /// </summary>
    private static PopupManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(PopupManager)) as PopupManager;
            }
            Assert.Test((_instance != null));
            return _instance;
        }
    }
    
    [UsedImplicitly]
    public void OnApplicationQuit()
    {
        // Drops the cached reference so a later lookup searches the scene again instead of reusing
        // the old one.
        _instance = null;
    }
    
    /// <summary>
    /// Neither this method nor ShowTextPopup returns the created object, so the caller cannot close
    /// it directly.
    /// </summary>
    public static void ShowSingleEditboxPopup(string initialValue, Action<string> callback, PopupPriority priority)
    {
        Instance.ShowSingleEditboxPopupInternal(initialValue, callback, priority);
    }
    public static void ShowTextPopup(string caption, string text, Action callback, PopupPriority priority)
    {
        Instance.ShowTextPopupInternal(caption, text, callback, priority);
    }
    /// <summary>
    /// Overload without an offset: it passes Vector3.zero, and the button reads "ok" unless other
    /// text is given.
    /// </summary>
    public static GameObject ShowMessageBox(string caption, string text, Action callback, PopupPriority priority, string buttonText = "ok")
    {
        return Instance.ShowMessageBoxInternal(caption, text, callback, priority, buttonText, Vector3.zero);
    }
    /// <summary>
    /// Shows a no-button box at high priority with an empty callback. On the OS X web player the
    /// text asks for a browser restart, elsewhere for a refresh.
    /// </summary>
    public static void ShowNewVersionPopup()
    {
        if (Application.platform == RuntimePlatform.OSXWebPlayer)
        {
            var text = "";
            text += "There is a new version of LanleVo available. ";
            text += "There is currently a problem with LanleVo and OSX which requires you to " +
                    "RESTART your browser (rather than refresh) to complete the upgrade. Our apologies.";
            text += " Don't worry, your game has been saved.";
            PopupManager.ShowNoButtonMessageBox("new version available", text, () =>
                    {
                    }, PopupPriority.High);
        }
        else
        {
            var text = "";
            text += "There is a new version of LanleVo available. ";
            text += "You must REFRESH your browser to complete the upgrade.";
            text += " Don't worry, your game has been saved.";
            PopupManager.ShowNoButtonMessageBox("new version available", text, () =>
                    {
                    }, PopupPriority.High);
        }

    }
    /// <summary>
    /// Uses its own prefab and passes an empty string as the button text; MessageBox writes that
    /// text only when its Back button exists.
    /// </summary>
    public static GameObject ShowNoButtonMessageBox(string caption, string text, Action callback, PopupPriority priority)
    {
        return Instance.ShowNoButtonMessageBoxInternal(caption, text, callback, priority, Vector3.zero);
    }
    /// <summary>
    /// The offset reaches MessageBox.SetScreenOffset, which applies it on the popup's first Update.
    /// </summary>
    public static GameObject ShowMessageBox(string caption, string text, Action callback, PopupPriority priority, Vector3 screenOffset, string buttonText = "ok")
    {
        return Instance.ShowMessageBoxInternal(caption, text, callback, priority, buttonText, screenOffset);
    }
    public static GameObject ShowInviteEntryPopup(string entryLabel, Action<string> submit, Action cancel)
    {
        return Instance.ShowInviteEntryPopupInternal(entryLabel, submit, cancel);
    }
    public static GameObject ShowJavascriptPopup()
    {
        return Instance.ShowJavascriptPopupInternal();
    }
    public static GameObject ShowNetworkWaiting()
    {
        return Instance.ShowNetworkWaitingInternal();
    }
    /// <summary>
    /// This overload binds the cancel button but stores no cancel callback, so cancel only closes
    /// the box.
    /// </summary>
    public static GameObject ShowTwoButtonMessageBox(string caption, string text, Action callback, PopupPriority priority, string buttonText = "ok")
    {
        return Instance.ShowTwoButtonMessageBoxInternal(caption, text, callback, priority, buttonText);
    }
    public static GameObject ShowTwoButtonMessageBox(string caption, string text, Action callback, Action cancel, PopupPriority priority, string buttonText = "ok", string cancelButtonText = "cancel")
    {
        return Instance.ShowTwoButtonMessageBoxInternal(caption, text, callback, cancel, priority, buttonText, cancelButtonText);
    }
    public static GameObject ShowThreeButtonMessageBox(string caption, string text, Action callback, Action cancel, Action decline, PopupPriority priority, string buttonText = "ok", string cancelButtonText = "cancel", string declineButtonText = "decline")
    {
        return Instance.ShowThreeButtonMessageBoxInternal(caption, text, callback, cancel, decline, priority, buttonText, cancelButtonText, declineButtonText);
    }

    private void ShowSingleEditboxPopupInternal(string initialValue, Action<string> callback, PopupPriority priority)
    {
        // If the clone is null, nothing is queued and the call ends quietly.
        GameObject popupInstance = (GameObject) GameObject.Instantiate(SingleEditboxPopupPrefab);
        if (popupInstance == null)
        {
            return;
        }
        SingleEditboxPopup popup = popupInstance.GetComponent<SingleEditboxPopup>();
        popup.SetText(initialValue);
        popup.SetCallback(callback);
        Globals.WindowMgr.QueuePopup(popupInstance, priority);
    }

    private void ShowTextPopupInternal(string caption, string text, Action callback, PopupPriority priority)
    {
        GameObject popupInstance = (GameObject) GameObject.Instantiate(TextPopupPrefab);
        if (popupInstance == null)
        {
            return;
        }
        TextPopup popup = popupInstance.GetComponent<TextPopup>();
        popup.SetText(caption, text);
        popup.SetCallback(callback);
        Globals.WindowMgr.QueuePopup(popupInstance, priority);
    }

    /// <summary>
    /// The order matters: text is set first so the autosize background is prepared, then buttons
    /// are bound, and the offset is stored before the popup is queued.
    /// </summary>
    private GameObject ShowMessageBoxInternal(string caption, string text, Action callback, PopupPriority priority, string buttonText, Vector3 screenOffset)
    {
        GameObject popupInstance = (GameObject) GameObject.Instantiate(MessageBoxPrefab);
        if (popupInstance == null)
        {
            // A null result tells the caller that no popup was created or queued.
            return null;
        }
        MessageBox popup = popupInstance.GetComponent<MessageBox>();
        popup.SetText(caption, text, buttonText);
        popup.SetCallback(callback);
        popup.SetScreenOffset(screenOffset);
        Globals.WindowMgr.QueuePopup(popupInstance, priority);

        return popupInstance;
    }

    private GameObject ShowInviteEntryPopupInternal(string entryLabel, Action<string> submit, Action cancel)
    {
        GameObject popupInstance = (GameObject)GameObject.Instantiate(InviteEntryPopupPrefab);
        if (popupInstance == null)
        {
            return null;
        }
        var popup = popupInstance.GetComponent<InviteEntryPopup>();
        // Setup binds the callbacks before the popup enters the queue.
        popup.Setup(entryLabel, submit, cancel);
        Globals.WindowMgr.QueuePopup(popupInstance, PopupPriority.High);
        return popupInstance;
    }

    private GameObject ShowNoButtonMessageBoxInternal(string caption, string text, Action callback, PopupPriority priority, Vector3 screenOffset)
    {
        GameObject popupInstance = (GameObject) GameObject.Instantiate(NoButtonMessageBoxPrefab);
        if (popupInstance == null)
        {
            return null;
        }
        MessageBox popup = popupInstance.GetComponent<MessageBox>();
        popup.SetText(caption, text, string.Empty);
        popup.SetCallback(callback);
        popup.SetScreenOffset(screenOffset);
        Globals.WindowMgr.QueuePopup(popupInstance, priority);

        return popupInstance;
    }

    private GameObject ShowJavascriptPopupInternal()
    {
        // The script popup is queued with no configuration.
        GameObject popupInstance = (GameObject)GameObject.Instantiate(JavascriptPopupPrefab);
        if (popupInstance == null)
        {
            return null;
        }
        Globals.WindowMgr.QueuePopup(popupInstance, PopupPriority.High);

        return popupInstance;
    }

    private GameObject ShowNetworkWaitingInternal()
    {
        GameObject popupInstance = (GameObject)GameObject.Instantiate(NetworkWaitingPrefab);
        if (popupInstance == null)
        {
            return null;
        }
        Globals.WindowMgr.QueuePopup(popupInstance, PopupPriority.High);

        return popupInstance;
    }

    /// <summary>
    /// Same prefab as the overload below, configured without a cancel callback or cancel label.
    /// </summary>
    private GameObject ShowTwoButtonMessageBoxInternal(string caption, string text, Action callback, PopupPriority priority, string buttonText)
    {
        GameObject popupInstance = (GameObject) GameObject.Instantiate(TwoButtonMessageBoxPrefab);
        if (popupInstance == null)
        {
            return null;
        }
        MessageBox popup = popupInstance.GetComponent<MessageBox>();
        popup.SetText(caption, text, buttonText);
        popup.SetCallback(callback);
        Globals.WindowMgr.QueuePopup(popupInstance, priority);

        return popupInstance;
    }

    /// <summary>
    /// SetCallback binds Cancel first, then SetCancelCallbackAndText stores the cancel action and
    /// sets its label.
    /// </summary>
    private GameObject ShowTwoButtonMessageBoxInternal(string caption, string text, Action callback, Action cancel, PopupPriority priority, string buttonText, string cancelText)
    {
        GameObject popupInstance = (GameObject) GameObject.Instantiate(TwoButtonMessageBoxPrefab);
        if (popupInstance == null)
        {
            return null;
        }
        MessageBox popup = popupInstance.GetComponent<MessageBox>();
        popup.SetText(caption, text, buttonText);
        popup.SetCallback(callback);
        popup.SetCancelCallbackAndText(cancelText, cancel);
        Globals.WindowMgr.QueuePopup(popupInstance, priority);

        return popupInstance;
    }
    /// <summary>
    /// Confirm, cancel and decline each get a callback and a label; in the public overload the
    /// labels default to "ok", "cancel" and "decline".
    /// </summary>
    private GameObject ShowThreeButtonMessageBoxInternal(string caption, string text, Action callback, Action cancel, Action decline, PopupPriority priority, string buttonText, string cancelText, string declineText)
    {
        GameObject popupInstance = (GameObject)GameObject.Instantiate(ThreeButtonMessageBoxPrefab);
        if (popupInstance == null)
        {
            return null;
        }
        MessageBox popup = popupInstance.GetComponent<MessageBox>();
        popup.SetText(caption, text, buttonText);
        popup.SetCallback(callback);
        popup.SetCancelCallbackAndText(cancelText, cancel);
        popup.SetDeclineCallbackAndText(declineText, decline);
        Globals.WindowMgr.QueuePopup(popupInstance, priority);

        return popupInstance;
    }

}
