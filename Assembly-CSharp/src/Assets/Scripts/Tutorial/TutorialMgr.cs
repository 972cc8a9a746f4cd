/*
 * Drives a tutorial by stepping through the events of a TutorialBundle one at a time, both from
 * Update each frame and from a day-cycle callback on the simulation. Nothing runs until VerifyInit
 * has found the game instance and GameUI, loaded from saved tutorial state which sections the
 * player has cleared, and marked the first uncleared section available. Events call back into the
 * manager to show hint prompts, focus points and a static info panel, to end sections and to emit
 * analytics. CleanupForReset, SetSection and Restart tear that state down and move the current
 * index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

/// <summary>
/// Named focus point in the world, optionally tied to a world object. Entries live in
/// TutorialMgr.FocusLocs and are removed by key or by whole-number position.
/// </summary>
[Serializable]
public class TutorialMgrFocusLoc
{
	public TutorialMgrFocusLoc(String key, WorldLoc loc, WorldObject worldObject)
	{
		Key = key;
		Loc = loc.Clone();
		WorldObject = worldObject;
	}
	public String Key { get; private set; }
	public WorldLoc Loc { get; private set; }
	public WorldObject WorldObject { get; private set; }

}

[Serializable]
public class TutorialMgr : MonoBehaviour
{
	/// <summary>
	/// Prompt prefabs looked up by key. ShowPrompt expects entries keyed "standard" and "ant" for
	/// the two hint styles and asserts when one is missing.
	/// </summary>
	[UsedImplicitly] public List<HintPromptPrefabEntry> HintPromptPrefabs = new List<HintPromptPrefabEntry>();
	[UsedImplicitly] public GameObject TutorialStaticInfoDisplayPrefab;
	/// <summary>
	/// Created lazily by GetStaticInfoDisplay, hidden by ClearStaticInfo and destroyed by
	/// CleanupForReset.
	/// </summary>
	private TutorialStaticInfoDisplay _activeStaticInfoDisplay;
	public List<TutorialMgrFocusLoc> FocusLocs = new List<TutorialMgrFocusLoc>();

	public TutorialBundle TutorialBundle { get; private set; }
	/// <summary>
	/// Start and VerifyInit read TutorialBundle.Events, so the bundle is expected to be assigned
	/// before they run.
	/// </summary>
	public void SetTutorialBundle(TutorialBundle bundle)
	{
		TutorialBundle = bundle;
	}
	public bool ResetRequested { get; private set; }
	/// <summary>
	/// True only when this is the player's first visit and the debug flag TutorialSkipAutoAdvance
	/// is not set. It is computed once in VerifyInit.
	/// </summary>
	public bool ShouldAutoAdvance { get; private set; }

	/// <summary>
	/// Makes the first uncleared section marker in bundle order the only available one, and none if
	/// every marker is cleared. Clearing all flags first keeps an earlier choice from staying set.
	/// E.g. markers A (cleared), B, C leave only B available.
	/// </summary>
	private void SetNextAvailable()
	{
		foreach (TutorialEvent tutEvent in TutorialBundle.Events)
		{
			TutorialEventSectionMarker marker = tutEvent as TutorialEventSectionMarker;
			if (marker == null) continue;
			marker.IsAvailable = false;
		}

		foreach (TutorialEvent tutEvent in TutorialBundle.Events)
		{
			TutorialEventSectionMarker marker = tutEvent as TutorialEventSectionMarker;
			if (marker == null) continue;
			if (marker.IsCleared) continue;
			marker.IsAvailable = true;
			break;
		}
	}

	/// <summary>
	/// Set once VerifyInit succeeds, and Process does nothing until then.
	/// </summary>
	private bool _isReady;
	private GameInstance _gameInstance;
	private GameUI _gameUI;

	/// <summary>
	/// Index into TutorialBundle.Events of the event being run. It reaches Count after the last
	/// event, and Process turns that into a wrap back to the first enabled event.
	/// </summary>
	private int _currEventMark;

	/// <summary>
	/// Cleanup callbacks for prompts not owned by an event (autoClean false). ClearPrompts runs and
	/// empties them.
	/// </summary>
	private readonly List<Action> _promptCleanups = new List<Action>();
	public void ClearPrompts()
	{
		foreach (Action cb in _promptCleanups)
			cb();
		_promptCleanups.Clear();
	}

	private string _analyticsKey;
	private int _analyticsIndex;

	/// <summary>
	/// A new key restarts the numbering, so events are sent as key_0, key_1 and so on.
	/// </summary>
	public void SetAnaylticsKey(String key)
	{
		_analyticsKey = key;
		_analyticsIndex = 0;
	}

	/// <summary>
	/// Does nothing without a key. Otherwise it sends "&lt;key&gt;_&lt;index&gt;" tagged as a
	/// started tutorial section and bumps the index, e.g. key "basics" emits basics_0, then
	/// basics_1.
	/// </summary>
	public void EmitAnalyticsEvent()
	{
		if (String.IsNullOrEmpty(_analyticsKey)) return;
		KontagentApi.Instance.TrackCustomEvent(
			String.Format("{0}_{1}", _analyticsKey, _analyticsIndex),
			new KontagentApi.CustomEventParams()
			{
				subtype1 = "tutsection",
				subtype2 = "started",
				subtype3 = _analyticsKey,
			},
			String.Empty);
		_analyticsIndex++;
	}

	/// <summary>
	/// One-time setup retried from each Update. It returns false until a game instance with a local
	/// player and a GameUI-tagged object both exist. It then reads and writes the persisted
	/// first-visit flag and registers the day-cycle handler. It also drops null events, resets
	/// enabled events, loads each enabled marker's cleared state and picks the available section.
	/// </summary>
	private bool VerifyInit()
	{
		if (_isReady) return true;

		if (_gameInstance == null)
		{
			// A found instance is kept across failed attempts, so only the missing pieces are
			// searched for again.
			if (Globals.GameInstance == null || Globals.GameInstance.LocalPlayer == null) return false;
			_gameInstance = Globals.GameInstance;
		}

		if (_gameUI == null)
		{
			GameObject goGameUI = GameObject.FindGameObjectWithTag("GameUI");
			if (goGameUI != null) _gameUI = goGameUI.GetComponent<GameUI>();
			if (_gameUI == null) return false;
		}

		// Read before the flag is written below, so hasHadVisit reflects earlier visits and not
		// this one.
		bool hasHadVisit = Globals.ConnectionMgr.GetPlayerOptionTutorialState("TutorialHasBeenVisitedOnce") == 1;

		ShouldAutoAdvance = !Globals.DebugMgr.IsSet("TutorialSkipAutoAdvance") && !hasHadVisit;
		
		Globals.ConnectionMgr.SetPlayerOptionTutorialState("TutorialHasBeenVisitedOnce", 1);

		// The map start analytics events fire only for a player who had never visited before.
		if (!hasHadVisit)
		{
			KontagentApi.Instance.TrackCustomEvent(
				"map_start",
				new KontagentApi.CustomEventParams()
				{
					subtype1 = "map",
					subtype2 = "tutorial",
					subtype3 = "TutorialSection_Basics"
				},
				String.Empty);
			KontagentApi.Instance.TrackCustomEvent(
				"map_start_new_uncle_goals",
				new KontagentApi.CustomEventParams()
				{
					subtype1 = "map",
					subtype2 = "tutorial",
					subtype3 = "TutorialSection_Basics"
				},
				String.Empty);
		}

		// Registered only once, because _isReady keeps this block from running again.
		_gameInstance.Game.AddProcessedDayCycleHandler(OnDayCycledProcessed);
		// Null entries are removed before any loop touches the events, so the indexing in Process
		// and SetSection sees only real events.
		TutorialBundle.Events.RemoveAll(@event => @event == null);
		TutorialBundle.Events.ForEach(e =>
						{
							if (e.Enabled) e.Reset();
						});

		foreach (TutorialEvent tutEvent in TutorialBundle.Events)
		{
			if (!tutEvent.Enabled) continue;
			TutorialEventSectionMarker marker = tutEvent as TutorialEventSectionMarker;
			if (marker == null) continue;

			// A section counts as cleared when the saved value under "TutorialSection_" + key is
			// 1, the value SetSectionEnded writes.
			if (Globals.ConnectionMgr.GetPlayerOptionTutorialState("TutorialSection_" + marker.Key) == 1)
			{
				marker.IsCleared = true;
			}
			else
			{
				marker.IsCleared = false;
			}
		}

		SetNextAvailable();

		_isReady = true;
		return true;
	}

	/// <summary>
	/// Uses the same tag lookup as VerifyInit and retries it on each access while nothing has been
	/// found. It asserts instead of failing silently.
	/// </summary>
	public GameUI GameUI
	{
		get
		{
			if (_gameUI == null)
			{
				GameObject goGameUI = GameObject.FindGameObjectWithTag("GameUI");
				if (goGameUI != null) _gameUI = goGameUI.GetComponent<GameUI>();
			}
			Assert.Test(_gameUI != null, "_gameUI != null");
			return _gameUI;
		}
	}

	public void ClearFocusLocs()
	{
		FocusLocs.Clear();
	}

	public void AddFocusLoc(String key, WorldLoc loc, WorldObject wo)
	{
		FocusLocs.Add(new TutorialMgrFocusLoc(key, loc, wo));
	}

	public void RemoveFocusLoc(String key)
	{
		FocusLocs.RemoveAll(loc => loc.Key == key);
	}

	/// <summary>
	/// Compares X and Y after casting to Int32, so points truncating to the same whole numbers
	/// match, e.g. (3.7, 2.1) removes an entry at (3.2, 2.9). Entries with a null Loc are kept.
	/// </summary>
	public void RemoveFocusLoc(WorldLoc loc)
	{
		FocusLocs.RemoveAll(focusLoc => focusLoc.Loc != null && (Int32)focusLoc.Loc.X == (Int32)loc.X && (Int32)focusLoc.Loc.Y == (Int32)loc.Y);
	}

	/// <summary>
	/// Runs one step of the current event and reports whether that event finished, so callers loop
	/// until it returns false. The first time an event is reached it is flagged handled and given
	/// InternalBegin, Begin and BeginConditions, in that order. On every call, conditions are
	/// processed while unmet and Process runs while the event is incomplete. It returns false when
	/// not ready or right after wrapping.
	/// </summary>
	private bool Process()
	{
		if (!_isReady) return false;
		Assert.Test(_gameInstance != null);
		bool eventProcessed = false;

		// Wrap back to the first (enabled) event if we reach beyond the final one.
		if (_currEventMark >= TutorialBundle.Events.Count)
		{
			_currEventMark = 0;
			while (_currEventMark < TutorialBundle.Events.Count && !TutorialBundle.Events[_currEventMark].Enabled)
				_currEventMark++;

			// Returning false ends the caller's loop, so the restarted first event begins on the
			// next call.
			return false;
		}

		TutorialEvent currEvent = TutorialBundle.Events[_currEventMark];
		TutorialEvent baseEvent = currEvent;

		if (!baseEvent.ManagerHasHandled)
		{
		 	// Flagged before the begin hooks run, so they fire once per event however many times
		 	// Process is called.
		 	currEvent.SetManagerHasHandled();
			baseEvent.InternalBegin(_gameInstance, this);
			baseEvent.Begin(_gameInstance, this);
			baseEvent.BeginConditions(_gameInstance, this);
		}
		if (!baseEvent.HasMetConditions)
		{
			baseEvent.ProcessConditions(_gameInstance, this);
		}
		if (!baseEvent.HasCompleted)
		{
			baseEvent.Process(_gameInstance, this);
		}

		// All three flags must hold. E.g. a dialog step whose conditions are met still waits for
		// its callback to set HasCompleted.
		if (baseEvent.HasCompleted && baseEvent.HasMetConditions && baseEvent.HasCompletedMinTiming)
		{
			baseEvent.InternalEnd(_gameInstance, this);
			baseEvent.End(_gameInstance, this);
			baseEvent.EndConditions(_gameInstance, this);

			// Advance to the next (enabled) event.
			string sectionEndKey = null;
			// Skips disabled events and hidden sections. A section marker with ShowOutsideOfEditor
			// false sets sectionEndKey, and everything through the enabled TutorialEventSectionEnd
			// with that key is skipped. E.g. [hidden marker X, A, end X, B] lands on B. If nothing
			// qualifies, the mark stops at Count and the next call wraps.
			while (true)
			{
				_currEventMark++;
				if (_currEventMark >= TutorialBundle.Events.Count) break;

				bool foundEnabled = false;
				TutorialEvent evtCheck = TutorialBundle.Events[_currEventMark];
				if (evtCheck.Enabled)
				{
					if (sectionEndKey != null)
					{
						TutorialEventSectionEnd endSectionMarker = evtCheck as TutorialEventSectionEnd;
						if (endSectionMarker != null && endSectionMarker.Key == sectionEndKey)
						{
							sectionEndKey = null;
						}
					}
					else
					{
						TutorialEventSectionMarker sectionMarker = evtCheck as TutorialEventSectionMarker;
						if (sectionMarker == null || sectionMarker.ShowOutsideOfEditor)
						{
							foundEnabled = true;
						}
						else
						{
							sectionEndKey = sectionMarker.Key;
						}
					}
				}
				if (foundEnabled) break;
			}

			eventProcessed = true;
		}
		return eventProcessed;
	}

	/// <summary>
	/// Clears leftover prompts and commands, resets every event and starts again from index 0.
	/// Restart reuses this.
	/// </summary>
	[UsedImplicitly]
	private void Start()
	{
		CleanupForReset();
		TutorialBundle.Events.ForEach(@event => @event.Reset());
		_currEventMark = 0;
	}

	/// <summary>
	/// Clears prompts in every case. Once a game instance has been captured, it also clears the
	/// action filter and re-allows player actions. It then queues a PauseCycle command with
	/// "False", removes the click override and destroys the static info display. Before that, only
	/// the prompts are cleared.
	/// </summary>
	public void CleanupForReset()
	{
		ClearPrompts();
		if (_gameInstance == null) return;
		_gameInstance.PlayerActionQueueMgr.ClearPlayerActionFilter();
		_gameInstance.PlayerActionQueueMgr.SetAllowPlayerActions(true);
		PlayerActionTutorialCommand playerActionTc = new PlayerActionTutorialCommand(_gameInstance.LocalPlayer, CommandType.PauseCycle);
		playerActionTc.AddParam(false.ToString());
		_gameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(playerActionTc);

		_gameInstance.GameInputMgr.SetClickOverride(null);

		if (_activeStaticInfoDisplay != null)
		{
			Destroy(_activeStaticInfoDisplay.gameObject);
			_activeStaticInfoDisplay = null;
		}
	}

	public void Restart()
	{
		Start();
	}

	/// <summary>
	/// Runs after each processed day cycle. Each event that finishes asks the game to break out of
	/// its processing, and the loop continues while events keep finishing.
	/// </summary>
	private void OnDayCycledProcessed(LanleVo.Simulation.Game game)
	{
		while (_gameInstance != null && Process())
		{
			game.ForceBreakFromProcessing();
		}
	}

	/// <summary>
	/// Retries initialisation every frame, then runs as many events as can finish in this frame. An
	/// event that needs more time returns false and ends the loop.
	/// </summary>
	[UsedImplicitly] private void Update()
	{
		if (!VerifyInit()) return;
		while (Process()) { }
	}

	/// <summary>
	/// Picks the prefab key used by ShowPrompt: Standard uses "standard", Ant uses "ant".
	/// </summary>
	[Serializable]
	public enum HintStyle
	{
		Standard,
		Ant
	}

	/// <summary>
	/// World-position overload: builds an anchor object on the WorldUI layer at the location's
	/// screen point, with z lowered by 100. It passes destroyAnchor true, so the cleanup destroys
	/// that anchor.
	/// </summary>
	public HintPrompt ShowPrompt(TutorialEvent evt, HintStyle style, string largeText, string smallText, string okText, HintPromptAnchor anchorType, WorldLoc loc, Vector2 offset, int bounceDist, float bounceTiming, float bounceDelay, Action clicked, bool autoClean)
	{
		GameObject anchor = new GameObject("DynamicHintAnchor") {layer = LayerMask.NameToLayer("WorldUI")};
		Vector3 screenLoc = CameraController.WorldToGlobalScreen(loc);
		anchor.transform.position = new Vector3(screenLoc.x, screenLoc.y, screenLoc.z - 100);

		return ShowPrompt(evt, style, largeText, smallText, okText, anchorType, anchor, offset, bounceDist, bounceTiming, bounceDelay, clicked, true, autoClean);
	}

	/// <summary>
	/// Overload for an anchor the caller supplies. Its cleanup destroys the prompt object and
	/// leaves the anchor alone.
	/// </summary>
	public HintPrompt ShowPrompt(TutorialEvent evt, HintStyle style, string largeText, string smallText, string okText, HintPromptAnchor anchorType, GameObject anchor, Vector2 offset, int bounceDist, float bounceTiming, float bounceDelay, Action clicked, bool autoClean)
	{
		return ShowPrompt(evt, style, largeText, smallText, okText, anchorType, anchor, offset, bounceDist, bounceTiming, bounceDelay, clicked, false, autoClean);
	}
	/// <summary>
	/// Picks the prefab by style, instantiates it and registers a cleanup, either on the event
	/// (autoClean) or in _promptCleanups for ClearPrompts. The cleanup destroys the anchor when
	/// destroyAnchor is set, and the prompt object otherwise. The clicked callback is forwarded
	/// only when okText is non-empty, so prompts without an OK label never call it.
	/// </summary>
	private HintPrompt ShowPrompt(TutorialEvent evt, HintStyle style, string largeText, string smallText, string okText, HintPromptAnchor anchorType, GameObject anchor, Vector2 offset, int bounceDist, float bounceTiming, float bounceDelay, Action clicked, bool destroyAnchor, bool autoClean)
	{
		HintPromptPrefabEntry prefabEntry = null;
		switch (style)
		{
			case HintStyle.Standard:
				prefabEntry = HintPromptPrefabs.Find(entry => entry.Key == "standard");
				break;
			case HintStyle.Ant:
				prefabEntry = HintPromptPrefabs.Find(entry => entry.Key == "ant");
				break;
			default:
				throw new ArgumentOutOfRangeException("style");
		}
		Assert.Test(prefabEntry != null, "prefabEntry != null");

		GameObject go = Instantiate(prefabEntry.Prefab) as GameObject;
		Assert.Test(go != null, "go != null");
		HintPrompt hintPrompt = go.GetComponent<HintPrompt>();
		Assert.Test(hintPrompt != null, "hintPrompt != null");

		if (autoClean)
		{
			evt.AddCleanupAction(() => Destroy(destroyAnchor ? anchor : go));
		}
		else
		{
			_promptCleanups.Add(() => Destroy(destroyAnchor ? anchor : go));
		}
		hintPrompt.Setup(largeText, smallText, okText, anchorType, anchor, offset, bounceDist, bounceTiming, bounceDelay, false, () =>
		                                                                                                           		{
		                                                                                                           			if(!String.IsNullOrEmpty(okText))
		                                                                                                           				clicked();
															}, null);
		return hintPrompt;
	}

	/// <summary>
	/// When the component is disabled, restores mouseovers, runs pending prompt cleanups and hides
	/// the static info display.
	/// </summary>
	[UsedImplicitly] private void OnDisable()
	{
		Globals.MouseoverMgr.EnableMouseovers();
		ClearPrompts();
		ClearStaticInfo();
	}

	/// <summary>
	/// Finds the first marker with this key and marks it cleared. It then saves 1 under
	/// "TutorialSection_" + key, which VerifyInit reads back, and reports a section-end analytics
	/// event. An unknown key changes only the availability refresh.
	/// </summary>
	public void SetSectionEnded(String key)
	{
		TutorialEventSectionMarker marker = TutorialBundle.Events.Find(@event =>
						{
							TutorialEventSectionMarker m = @event as TutorialEventSectionMarker;
							if (m == null) return false;
							return m.Key == key;
						}) as TutorialEventSectionMarker;
		if (marker != null)
		{
			marker.MarkCleared();
			Globals.ConnectionMgr.SetPlayerOptionTutorialState("TutorialSection_" + marker.Key, 1);
			KontagentApi.Instance.TrackCustomEvent(
				"map_end",
				new KontagentApi.CustomEventParams()
				{
					subtype1 = "map",
					subtype2 = "tutorial",
					subtype3 = "TutorialSection_" + marker.Key
				},
				String.Empty);
		}
		SetNextAvailable();
	}

	/// <summary>
	/// Needs the game instance captured by VerifyInit, and sends the flag as "True" or "False".
	/// </summary>
	public void SetInfiniteDay(Boolean onoff)
	{
		PlayerActionTutorialCommand playerActionTc = new PlayerActionTutorialCommand(_gameInstance.LocalPlayer, CommandType.SetInfiniteDay);
		playerActionTc.AddParam(onoff.ToString());
		_gameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(playerActionTc);
	}

	/// <summary>
	/// Jumps to a section. Every event is reset and its handled flag cleared so the begin hooks run
	/// again, then the mark moves to the first marker with this key. If no marker matches, the mark
	/// ends at Count and the next Process wraps to the first enabled event.
	/// </summary>
	public void SetSection(String key)
	{
		CleanupForReset();
		TutorialBundle.Events.ForEach(@event =>
						{
							@event.Reset();
							@event.ClearManagerHasHandled();
						});
		_currEventMark = 0;
		foreach (TutorialEvent evt in TutorialBundle.Events)
		{
			TutorialEventSectionMarker marker = evt as TutorialEventSectionMarker;
			if (marker != null && marker.Key == key) break;
			_currEventMark++;
		}
		CleanupForReset();
	}

	/// <summary>
	/// Builds the display from its prefab on first use, parents it under this manager and reuses it
	/// until it is destroyed.
	/// </summary>
	private TutorialStaticInfoDisplay GetStaticInfoDisplay()
	{
		if (_activeStaticInfoDisplay == null)
		{
			GameObject go = Instantiate(TutorialStaticInfoDisplayPrefab) as GameObject;
			Assert.Test(go != null, "go != null");

			go.transform.parent = transform;

			_activeStaticInfoDisplay = go.GetComponent<TutorialStaticInfoDisplay>();
		}
		return _activeStaticInfoDisplay;
	}

	/// <summary>
	/// Does nothing when both texts are empty. Otherwise it replaces both texts and shows the
	/// display.
	/// </summary>
	public void SetStaticInfo(String bigText, String smallText)
	{
		if (String.IsNullOrEmpty(bigText) && String.IsNullOrEmpty(smallText)) return;
		TutorialStaticInfoDisplay info = GetStaticInfoDisplay();
		if (info == null) return;
		info.SetText(bigText, smallText);
		info.gameObject.SetActive(true);
	}

	/// <summary>
	/// Appends to the big text without changing whether the display is shown. An empty string is
	/// ignored.
	/// </summary>
	public void AddStaticInfo(String bigText)
	{
		if (String.IsNullOrEmpty(bigText)) return;
		TutorialStaticInfoDisplay info = GetStaticInfoDisplay();
		if (info == null) return;
		info.AddText(bigText);
	}

	/// <summary>
	/// Reuses the big text as currently displayed and replaces only the small line. SetText
	/// restarts the reveal of that big text.
	/// </summary>
	public void SetStaticInfoSmallText(String smallText)
	{
		if (String.IsNullOrEmpty(smallText)) return;
		TutorialStaticInfoDisplay info = GetStaticInfoDisplay();
		if (info == null) return;
		info.SetText(_activeStaticInfoDisplay.BigText.Text, smallText);
		info.gameObject.SetActive(true);
	}

	/// <summary>
	/// Hides the display instead of destroying it, so the next Set call reuses the same object.
	/// </summary>
	public void ClearStaticInfo()
	{
		if (_activeStaticInfoDisplay == null) return;
		_activeStaticInfoDisplay.gameObject.SetActive(false);
	}

	/// <summary>
	/// Lists the pending event with its conditions, any focus points and the analytics state. No
	/// event is listed when the mark is out of range, e.g. just after the last event.
	/// </summary>
	public String GetDebugString()
	{
		if (TutorialBundle == null)
		{
			return "No tutorial bundle";
		}

		String mainStr = String.Empty;

		mainStr = "[Pending Event Mark]\n";
		if (_currEventMark >= 0 && _currEventMark < TutorialBundle.Events.Count)
		{
			TutorialEvent currEvt = TutorialBundle.Events[_currEventMark];
			mainStr += String.Format("{0}: {1}\n", _currEventMark, currEvt.GetAutoDescription());
			mainStr += "  [Active Conditions]\n";
			foreach (TutorialCondition tutorialCondition in currEvt.Conditions)
			{
				mainStr += String.Format("  {0}\n", tutorialCondition.GetAutoDescription());
			}
		}

		if(FocusLocs.Count > 0)
		{
			mainStr += "[Focus Locs]\n";
			foreach(TutorialMgrFocusLoc focusLoc in FocusLocs)
			{
				mainStr += String.Format("{0} {1} {2}\n", focusLoc.Key, focusLoc.Loc, focusLoc.WorldObject == null ? "<no WO>" : focusLoc.WorldObject.WODesc.Key);
			}
		}

		mainStr += "[Analytics]\n";
		mainStr += String.Format("Curr Key: {0}\n", _analyticsKey);
		mainStr += String.Format("Curr Index: {0}\n", _analyticsIndex);
		return mainStr;
	}
}
