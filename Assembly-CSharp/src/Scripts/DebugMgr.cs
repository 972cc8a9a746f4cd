/*
 * Holds debug flags that persist in PlayerPrefs and draws an on-screen text box of diagnostics.
 * Awake loads each named flag into _settings, using a default when nothing was saved. Set and
 * ToggleSetting write changes back at once, and IsSet is the read path that Update and every
 * DrawInfo branch consult. Update keeps a rolling average of frame time for the FPS readout and
 * applies a fixed capture frame rate when asked. OnGUI switches to debugSkin; DrawInfo then
 * appends one section per enabled flag to DebugStr, reading live game state through
 * Globals.GameInstance, and draws the result in a box at the top-left corner.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;
using KeyValuePDict = System.Collections.Generic.Dictionary<string, int>;

public class DebugMgr : MonoBehaviour {
    /// <summary>
    /// Length of the ring buffer of frame times; the FPS figure is the inverse of their mean.
    /// </summary>
    private const int NUM_FRAME_SAMPLES = 10;

	public GameInputMgr InputMgr;
	public GUISkin debugSkin;

	/// <summary>
	/// Ring buffer of per-frame time differences, written at _frameSampleIndex, which wraps to zero
	/// after the last slot.
	/// </summary>
	private readonly float[] _frameSamples = new float[NUM_FRAME_SAMPLES];
	/// <summary>
	/// Maps flag name to value; the names double as PlayerPrefs keys, stored as 1 or 0.
	/// </summary>
	private readonly Dictionary<string, bool> _settings = new Dictionary<string, bool>();

	/// <summary>
	/// Text placed before every debug section; when it is empty and no flag adds anything, no box
	/// is drawn.
	/// </summary>
	public string DebugStr = string.Empty;

	private bool _useObserverString;
	private string _forcedObserverString = string.Empty;
	private string _forcedPopSeg = string.Empty;

	private float _currFPS;
	private int _frameSampleIndex;
	private float _lastTime;

	/// <summary>
	/// Resolved from the running process rather than a separate library; only called when the
	/// ShowMem flag is set.
	/// </summary>
	[System.Runtime.InteropServices.DllImport("__Internal")]
	private static extern long mono_gc_get_used_size();
	[System.Runtime.InteropServices.DllImport("__Internal")]
	private static extern long mono_gc_get_heap_size();

	#region Properties

	/// <summary>
	/// Like the two properties below, the setter writes to PlayerPrefs only when the value actually
	/// changes.
	/// </summary>
	public string ForcedObserverString {
		get { return _forcedObserverString; } set {
			if (_forcedObserverString != value) {
				_forcedObserverString = value;
				PlayerPrefs.SetString("ForcedObserverString", _forcedObserverString);
			}
		}
	}

	public bool UseObserverString {
		get { return _useObserverString; } set {
			if (_useObserverString != value) {
				_useObserverString = value;
				PlayerPrefs.SetInt("UseObserverString", _useObserverString ? 1 : 0);
			}
		}
	}

	public string ForcedPopSeg {
		get { return _forcedPopSeg; } set {
			if (_forcedPopSeg != value) {
				_forcedPopSeg = value;
				PlayerPrefs.SetString("ForcedPopSeg", _forcedPopSeg);
			}
		}
	}

	#endregion

	#region Settings management

	/// <summary>
	/// Reads through the dictionary indexer, so a name that was never loaded or Set throws
	/// KeyNotFoundException, unlike IsSet.
	/// </summary>
	public void ToggleSetting(string setting) { Set(setting, !_settings[setting]); }

	/// <summary>
	/// Unknown names count as false; ShowCameraSpeed and ShowMem are not loaded in Awake, so they
	/// stay false until something calls Set for them.
	/// </summary>
	public bool IsSet(string setting) { return _settings.ContainsKey(setting) && _settings[setting]; }

	/// <summary>
	/// Stores the flag and persists it at once; a new name is added, so it then appears in
	/// GetSettings.
	/// </summary>
	public void Set(string setting, bool value) {
		_settings[setting] = value;
		PlayerPrefs.SetInt(setting, _settings[setting] ? 1 : 0);
	}

	/// <summary>
	/// Returns a snapshot of the flag names so callers can iterate while flags change; order
	/// follows the dictionary's enumeration.
	/// </summary>
	public string[] GetSettings() {
		var settingsCopy = new string[_settings.Count];
		_settings.Keys.CopyTo(settingsCopy, 0);
		return settingsCopy;
	}

	/// <summary>
	/// A saved 1 means true and any other saved number means false; the default applies only when
	/// the key was never saved.
	/// </summary>
	private void LoadSetting(string name, bool defaultValue) {
		_settings[name] = PlayerPrefs.GetInt(name, defaultValue ? 1 : 0) == 1;
	}

	#endregion

	#region Unity methods

	[UsedImplicitly] private void Awake() {
        Log.LogInfo(LogCategory.Startup, "DebugMgr Started");

		LoadSetting("EnableGlobalChat", false);
		LoadSetting("EnableWorldObjectsAudio", false);
		LoadSetting("ShowFPS", false);
		LoadSetting("ShowCycleCounter", false);
		LoadSetting("ShowMouseWorldLoc", false);
		LoadSetting("ShowMovementConnections", false);
		LoadSetting("ShowTOData", false);
		LoadSetting("ShowPAQueue", false);
		LoadSetting("UseLocalServer", false);
		LoadSetting("UseSpecificIP", false);
		LoadSetting("UseCaptureFramerate", false);
		LoadSetting("ObserverMode", false);
		// Defaults to true when Application.srcValue contains "standalone"; a saved value still
		// overrides it.
		LoadSetting("Standalone", Application.srcValue.Contains("standalone"));
		LoadSetting("WhiteTerrain", false);
		LoadSetting("TiltShift", true);
		LoadSetting("ShowTutEvents", false);
		LoadSetting("SkipTutorialRequirement", false);
		LoadSetting("ShowRequiredResources", false);
		LoadSetting("ShowHarvestableCounts", false);
		LoadSetting("ShowShrinesAndTotems", false);
		LoadSetting("ResetHints", false);

		// These assignments go through the property setters, so a value that differs from the
		// field default is written back; with no saved ForcedPopSeg and a srcValue containing
		// "/custom/", "QA" is assigned and then persisted.
		UseObserverString = PlayerPrefs.GetInt("UseObserverString", 0) == 1;
		ForcedObserverString = PlayerPrefs.GetString("ForcedObserverString", string.Empty);
		ForcedPopSeg = PlayerPrefs.GetString("ForcedPopSeg", Application.srcValue.Contains("/custom/") ? "QA" : string.Empty);
	}

	[UsedImplicitly] private void Update() {
		// Reapplied every frame so toggling the flag takes effect on the next frame; 60 fixes game
		// time steps at 1/60 s, and 0 restores real time.
		Time.captureFramerate = IsSet("UseCaptureFramerate") ? 60 : 0;

		var thisTime = Time.time;
		// Seeds the previous time on the first call, so the first sample is zero rather than the
		// whole time since startup.
		if (_lastTime == 0f) _lastTime = thisTime;
		var timeDiff = thisTime - _lastTime;

		// The post-increment writes the current slot and then advances; the check below wraps
		// index 10 back to 0.
		_frameSamples[_frameSampleIndex++] = timeDiff;
		_lastTime = thisTime;
		if (_frameSampleIndex == NUM_FRAME_SAMPLES) _frameSampleIndex = 0;

		// Averages the ten samples and inverts the mean: ten samples of 0.02 s sum to 0.2, average
		// 0.02, and give 50 FPS.
		_currFPS = 0;
		foreach(var frameSample in _frameSamples)
			_currFPS += frameSample;
		_currFPS /= NUM_FRAME_SAMPLES;
		_currFPS = 1/_currFPS;
	}

	public float GetFPS() { return _currFPS; }

    /// <summary>
    /// Concatenates sections in a fixed order, each guarded by its flag and by checks that the
    /// objects it reads exist.
    /// </summary>
    private void DrawInfo() {
		var drawStr = DebugStr;
		if (IsSet("ShowFPS")) drawStr += string.Format("{0}\n", _currFPS.ToString("f1"));

        // The second GameInstance test uses the type's implicit bool conversion on top of the
        // reference check, and IsReady must be true before the world is walked.
        if (IsSet("ShowRequiredResources") && Globals.GameInstance != null && Globals.GameInstance && Globals.GameInstance.IsReady)
        {
			var cfg = Globals.GameInstance.Game.Config;
        	var towers = new Dictionary<string, int>();
			var altars = new Dictionary<string, int>();

			foreach (var wo in Globals.GameInstance.Game.WorldObjectsMgr.AllWorldObjects)
			{
				var tower = wo as WOIceTower;
				var altar = wo as WOAltar;
				if (tower == null && altar == null) continue;

                // In the else branch altar is known to be non-null, because objects matching
                // neither type were skipped above.
                if (tower != null)
            	{
					var good = tower.DesiredGood;
            		var pkg = cfg.GoodDescMgr.LookupGoodsDescPackage(good);
					// Every tower's call receives the same towers dictionary, which is then listed
					// line by line under the Towers heading.
					pkg.GetResourcesRequired(cfg, towers, 1);
				} else {
					foreach (var block in altar.Offerings)
					{
						var good = block.GoodKey;
						var pkg = cfg.GoodDescMgr.LookupGoodsDescPackage(good);
						pkg.GetResourcesRequired(cfg, altars, 1);
					}
				}
			}

			drawStr += "Towers:\n";
			foreach (var towerCount in towers)
			{
				drawStr += string.Format(" {0}: {1}\n", towerCount.Key, towerCount.Value);
			}

			drawStr += "Altars:\n";
			foreach (var towerCount in altars)
			{
				drawStr += string.Format(" {0}: {1}\n", towerCount.Key, towerCount.Value);
			}
		}

		// Counts harvestables per descriptor key: three objects sharing key K produce the line "
		// K: 3".
		if (IsSet("ShowHarvestableCounts") && Globals.GameInstance != null && Globals.GameInstance && Globals.GameInstance.IsReady)
        {
        	var towers = new Dictionary<string, int>();

			foreach (var wo in Globals.GameInstance.Game.WorldObjectsMgr.AllWorldObjects)
			{
				var h = wo as WOHarvestable;

				if (h != null)
            	{
					var key = h.WODesc.Key;
					if (!towers.ContainsKey(key)) towers[key] = 1;
					else towers[key]++;
				}
			}

			drawStr += "Harvestables:\n";
			foreach (var towerCount in towers)
			{
				drawStr += string.Format(" {0}: {1}\n", towerCount.Key, towerCount.Value);
			}
		}

		// Counts totems and altars by display name; altars are listed under the Shrines heading.
		if (IsSet("ShowShrinesAndTotems") && Globals.GameInstance != null && Globals.GameInstance && Globals.GameInstance.IsReady)
        {
        	var towers = new Dictionary<string, int>();
			var shrines = new Dictionary<string, int>();

			foreach (var wo in Globals.GameInstance.Game.WorldObjectsMgr.AllWorldObjects)
			{
				var tower = wo as WOTotem;
				var altar = wo as WOAltar;
				if (tower == null && altar == null) continue;

				var key = wo.WODesc.DisplayName;
				var dict = tower != null ? towers : shrines;

				if (!dict.ContainsKey(key)) dict[key] = 1;
				else dict[key]++;
			}

			drawStr += "Totems:\n";
			foreach (var towerCount in towers)
			{
				drawStr += string.Format(" {0}: {1}\n", towerCount.Key, towerCount.Value);
			}

			drawStr += "Shrines:\n";
			foreach (var towerCount in shrines)
			{
				drawStr += string.Format(" {0}: {1}\n", towerCount.Key, towerCount.Value);
			}
		}

		// Unlike the sections above, this only null-checks GameInstance; the Paused and
		// InfiniteDay markers become empty strings when off.
		if (IsSet("ShowCycleCounter") && Globals.GameInstance != null) {
			drawStr += string.Format("Cycle: {0} ({1} {2} {3})", Globals.GameInstance.Game.CurrCycleIncrementAcrossPhases.ToString(CultureInfo.InvariantCulture), Globals.GameInstance.GameProcessing.ProcessingPhase, Globals.GameInstance.Game.Paused ? "Paused" : string.Empty, Globals.GameInstance.Game.InfiniteDay ? "InfiniteDay" : string.Empty);
			drawStr += "\n";
		}

		if (IsSet("ShowMouseWorldLoc")) {
			drawStr += "Mouse Loc: ";
			if (InputMgr == null || InputMgr.CurrWorldLoc == null) drawStr += "<none>";
			else drawStr += InputMgr.CurrWorldLoc;
			drawStr += "\n";
		}

		if (IsSet("ShowTOData")) {
			drawStr += "TO Data: ";
			if (InputMgr == null || InputMgr.CurrWorldLoc == null) drawStr += "<none>";
			else {
				if (Globals.GameInstance == null || Globals.GameInstance.Game == null || Globals.GameInstance.Game.World == null) drawStr += "<none>";
				else {
					var altar = Globals.GameInstance.Game.World.GetTerrainObject(InputMgr.CurrWorldLoc) as WOAltar;
					if (altar == null) {
						drawStr += "<none>";
					} else {
						drawStr += altar.AltarState.ToString();
					}
				}
			}
			drawStr += "\n";
		}

		if (IsSet("ShowCameraSpeed")) {
			drawStr += "Camera speed: ";
			if (Globals.GameInstance != null) drawStr += Globals.GameInstance.MasterRenderMgr.CameraController.ObservedVelocity.magnitude;
			else drawStr += "<none>";
			drawStr += "\n";
		}

		if (IsSet("ShowMem")) {
			drawStr += string.Format("Mem used: {0}", mono_gc_get_used_size());
			drawStr += "\n";
			drawStr += string.Format("Mem total: {0}", mono_gc_get_heap_size());
			drawStr += "\n";
		}

		if (IsSet("ShowPAQueue") && Globals.GameInstance != null && Globals.GameInstance.PlayerActionQueueMgr != null) {
			drawStr += Globals.GameInstance.PlayerActionQueueMgr.GetDebugString();
		}

		if (IsSet("ShowTutEvents") && Globals.GameInstance != null && Globals.GameInstance.ActiveTutorialMgr != null) {
			drawStr += Globals.GameInstance.ActiveTutorialMgr.GetDebugString();
		}

		// Trailing newlines are trimmed so the box that CalcSize measures has no blank bottom
		// line.
		if (string.IsNullOrEmpty(drawStr)) return;
		drawStr = drawStr.TrimEnd('\n');
		var content = new GUIContent(drawStr);
		// The box is sized to its content with the current skin's box style and anchored at the
		// top-left corner.
		var size = GUI.skin.box.CalcSize(content);
		GUI.Box(new Rect(0, 0, size.x, size.y), content);
	}

    private void DrawLog() {
	}

    public void OnGUI() {
        // Setting the skin before drawing makes CalcSize and GUI.Box in DrawInfo use debugSkin's
        // box style.
        GUI.skin = debugSkin;

        DrawInfo();
        DrawLog();
	}
    #endregion
}
