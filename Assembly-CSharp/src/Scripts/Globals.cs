/*
 * Acts as a static locator for manager components under the scene object named "Globals"; each is
 * found by child name on first use and cached in a static field. Every accessor calls SetupMgrs
 * when its field is null, and SetupMgrs fills every field that is still null in one pass, so the
 * first access to any manager resolves them all. GameInstance and CheatsEnabled are plain static
 * properties set by other code.
 */
using JetBrains.Annotations;
using UnityEngine;

[UsedImplicitly]
public class Globals : MonoBehaviour {
	/// <summary>
	/// Has no lazy getter, so it stays null until some other accessor has run SetupMgrs.
	/// </summary>
	public static CursorMgr CursorMgr { get; private set; }

	public static bool CheatsEnabled { get; set; }

	private static GameObject _globalsGO;
	private static DebugMgr _debugMgr;
	private static AudioMgr _audioMgr;
	private static ConnectionMgr _connectionMgr;
	private static WindowMgr _windowMgr;
	private static MouseoverMgr _mouseoverMgr;
	private static BrowserBasedPrefs _browserBasedPrefs;
	private static NavPanel _navPanel;

	/// <summary>
	/// Can return null!
	/// </summary>
	public static GameInstance GameInstance { get; set; }

	/// <summary>
	/// Caches the scene lookup; GameObject.Find returns null when no active object has that name,
	/// and the next call searches again.
	/// </summary>
	private static GameObject GetGlobalsGO() {
		if (_globalsGO == null) _globalsGO = GameObject.Find("Globals");
		return _globalsGO;
	}

	private static void SetupMgrs() {
		// Runs on every SetupMgrs call, which happens whenever any accessor finds its field null.
		Log.Init();

        if (_debugMgr == null) {
			// transform.Find with a plain name searches direct children only; a missing child
			// makes the .gameObject access throw NullReferenceException.
			var go = GetGlobalsGO().transform.Find("DebugMgr").gameObject;
            _debugMgr = go.GetComponent<DebugMgr>();
        }

		if (_browserBasedPrefs == null)
		{
			var go = GetGlobalsGO().transform.Find("BrowserBasedPrefs").gameObject;
			Assert.Test(go != null, "go != null");
			_browserBasedPrefs = go.GetComponent<BrowserBasedPrefs>();
		}

        if (_connectionMgr == null) {
			var go = GetGlobalsGO().transform.Find("ConnectionMgr").gameObject;
            _connectionMgr = go.GetComponent<ConnectionMgr>();
        }

		if (_mouseoverMgr == null) {
			var go = GetGlobalsGO().transform.Find("MouseoverMgr").gameObject;
			_mouseoverMgr = go.GetComponent<MouseoverMgr>();
		}

		if (CursorMgr == null) {
			var go = GetGlobalsGO().transform.Find("CursorMgr").gameObject;
			CursorMgr = go.GetComponent<CursorMgr>();
		}

        if (_audioMgr == null) {
			var go = GetGlobalsGO().transform.Find("AudioMgr").gameObject;
            _audioMgr = go.GetComponent<AudioMgr>();
        }

        if (_windowMgr == null) {
			var go = GetGlobalsGO().transform.Find("WindowMgr").gameObject;
            _windowMgr = go.GetComponent<WindowMgr>();
        }

		if (_navPanel == null) {
			var go = GetGlobalsGO().transform.Find("NavPanel").gameObject;
			_navPanel = go.GetComponent<NavPanel>();
		}
	}

	/// <summary>
	/// If GetComponent finds no DebugMgr, the field stays null and every later access reruns the
	/// whole SetupMgrs pass.
	/// </summary>
	public static DebugMgr DebugMgr {
        get {
            if (_debugMgr == null) SetupMgrs();
            return _debugMgr;
        }
    }

	public static NavPanel NavPanel {
		get {
			if (_navPanel == null) SetupMgrs();
			return _navPanel;
		}
	}

    public static AudioMgr AudioMgr {
        get {
			if (_audioMgr == null) SetupMgrs();
            return _audioMgr;
        }
    }
    public static ConnectionMgr ConnectionMgr {
        get {
			if (_connectionMgr == null) SetupMgrs();
            return _connectionMgr;
        }
    }
    public static WindowMgr WindowMgr {
        get {
            if (_windowMgr == null) SetupMgrs();
            return _windowMgr;
        }
    }
    public static MouseoverMgr MouseoverMgr {
        get {
            if (_mouseoverMgr == null) SetupMgrs();
            return _mouseoverMgr;
        }
    }
    public static BrowserBasedPrefs BrowserBasedPrefs {
        get {
            if (_browserBasedPrefs == null) SetupMgrs();
            return _browserBasedPrefs;
        }
    }
}
