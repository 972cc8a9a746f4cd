using UnityEngine;
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using LanleVo.Simulation;

/// <summary>
/// This class is to be used to serialize a mapping between a
/// hint-prompt's key and the prefab to be used for that hint.
/// </summary>
[Serializable]
public class HintPromptPrefabEntry
{
    [UsedImplicitly]
    public string Key;

    [UsedImplicitly]
    public GameObject Prefab;
}

/// <summary>
/// Overview:
/// 1. Every user has a status in the database for each hint (e.g. active, inactive, completed)
/// 2. At certain times, hint events are checked (e.g. user tries to place a road not facing a home?)
/// 3. If a hint event occurs, it checks in the database to determine whether the user has active
///     (or completed) the hint. If not, a prompt comes up.
/// </summary>
public class HintMgr : MonoBehaviour
{
	private const float DelayTimeBetweenHints = 10f;

    /// <summary>
    /// Properties that need to be set by the prefab's inspector
    /// </summary>
    [UsedImplicitly]
    public GameInstance GameInstance;

    [UsedImplicitly]
    public GameObject ThoughtBubblePrefab;

    [UsedImplicitly]
    public CameraController CameraController;

    [UsedImplicitly]
    public List<HintPromptPrefabEntry> HintPromptPrefabs;

    [UsedImplicitly]
	public Shader HighlightShader;

    private GameUI _gameUI;
    private HintPrompt _currHintPrompt;
    private HintEvent _currHintEvent;
    private List<HintEvent> _hintEvents;
    private int _hintProcessingIndex;
    private List<HintGoal> _hintGoals;
    private readonly List<HintGoal> _achievedGoals = new List<HintGoal>();
	private float _lastHideTime;
	private bool _prevGoalCompleted;

	public bool IsActive { get; private set; }
	public HintGoal CurrentGoal { get; private set; }

	public void SetActive(bool onoff)
	{
		if(IsActive != onoff)
		{
			IsActive = onoff;
		    foreach (HintEvent hintEvent in _hintEvents)
		    {
			    hintEvent.Clear();  // clear things like "first move done in this map" and such
		    }
		}
	}

	public List<HintEvent> Events { get { return _hintEvents; } }

	// The completed goal of that class (e.g. "HintGoalPlaceFireTower"), or null while it isn't completed.
	public HintGoal HasAchievedGoalByGoalId(string goalId)
	{
		return _achievedGoals.Find(goal => goal.GetType().Name == goalId);
	}

    /// <summary>
    /// Initializes the list of tutorial events at the start of the game
    /// </summary>
    private void InitHints(HintDescMgr hintDescMgr)
    {
        IsActive = true;

        _hintEvents = new List<HintEvent>();
        _hintEvents.Add(new HintEventHomeNotFacingRoad(hintDescMgr));
        _hintEvents.Add(new HintEventHomeWithoutRoad(hintDescMgr));
        _hintEvents.Add(new HintEventRoadUsage(hintDescMgr));
        _hintEvents.Add(new HintEventHouseUsage(hintDescMgr));
        _hintEvents.Add(new HintEventShopUsage(hintDescMgr));
        _hintEvents.Add(new HintEventShopCraftedItem(hintDescMgr));
        _hintEvents.Add(new HintEventShopSetRecipe(hintDescMgr));
        _hintEvents.Add(new HintEventTowerUsage(hintDescMgr));
        _hintEvents.Add(new HintEventTowerVote(hintDescMgr));
        _hintEvents.Add(new HintEventChat(hintDescMgr));
        _hintEvents.Add(new HintEventUnseenChat(hintDescMgr));
        _hintEvents.Add(new HintEventShopNotFilled(hintDescMgr));
        _hintEvents.Add(new HintEventLowTowerUtilization(hintDescMgr));
        _hintEvents.Add(new HintEventAntAtDeadEnd(hintDescMgr));
        _hintEvents.Add(new HintEventOutOfGold(hintDescMgr));
        _hintEvents.Add(new HintEventOutOfGold2(hintDescMgr));
        _hintEvents.Add(new HintEventClickOutsideCreep(hintDescMgr));
        _hintEvents.Add(new HintEventClickNeighborLand(hintDescMgr));
        _hintEvents.Add(new HintEventIncreaseIncome(hintDescMgr));
        _hintEvents.Add(new HintEventIceTowerTerritory(hintDescMgr));
        _hintEvents.Add(new HintEventIceTowerDelivery(hintDescMgr));

		foreach(HintEvent hintEvent in _hintEvents)
		{
		    hintEvent.SetDependentHint(_hintEvents);
		}

        _hintGoals = new List<HintGoal>();
        _hintGoals.Add(new HintGoalPlaceRoad(hintDescMgr));
        _hintGoals.Add(new HintGoalPlaceHouse(hintDescMgr));
        _hintGoals.Add(new HintGoalDeliverGood(hintDescMgr));
        _hintGoals.Add(new HintGoalCreateLoop(hintDescMgr));
        _hintGoals.Add(new HintGoalReachIncome(hintDescMgr));
        _hintGoals.Add(new HintGoalReachIncome2(hintDescMgr));
        _hintGoals.Add(new HintGoalPlaceFireTower(hintDescMgr));
        _hintGoals.Add(new HintGoalPlaceShop(hintDescMgr));
        _hintGoals.Add(new HintGoalDeliverCraft(hintDescMgr));
        _hintGoals.Add(new HintGoalReachIncome3(hintDescMgr));
        _hintGoals.Add(new HintGoalSetRecipe(hintDescMgr));
        _hintGoals.Add(new HintGoalCraftGood(hintDescMgr));
        _hintGoals.Add(new HintGoalPlaceFireTower2(hintDescMgr));
        _hintGoals.Add(new HintGoalFireTowerGold(hintDescMgr));
        _hintGoals.Add(new HintGoalPlaceFireTower3(hintDescMgr));
        _hintGoals.Add(new HintGoalIceTowerTerritory(hintDescMgr));
        _hintGoals.Add(new HintGoalDeliverIceTower(hintDescMgr));
        _hintGoals.Add(new HintGoalDeliverIceTower2(hintDescMgr));
        _hintGoals.Add(new HintGoalDefeatBoss(hintDescMgr));
    }

    /// <summary>
    /// Shows the prompt for the given hint event and tracks that it was shown.
    /// </summary>
    /// <param name="hintEvent">Hint to be shown.</param>
    private void ShowHint(HintEvent hintEvent)
    {
        Assert.Test(hintEvent != null);

        if (_currHintEvent != null)
        {
            return;
        }

        if (hintEvent.HintDesc.Priority <= 5 && Time.time < _lastHideTime + DelayTimeBetweenHints)
        {
            return;
        }

        var anchor = hintEvent.GetAnchorObject(this.GameInstance, _gameUI);
        if (anchor == null)
        {
            return;
        }

        var matchingEntry =
            HintPromptPrefabs.Find(
                entry => entry.Key == hintEvent.HintDesc.DisplayStyle);
        if (matchingEntry == null)
        {
            return;
        }

        var spawnedPrompt = Instantiate(matchingEntry.Prefab) as GameObject;
        if ( spawnedPrompt == null)
        {
            return;
        }

        _currHintEvent = hintEvent;
        _currHintPrompt = spawnedPrompt.GetComponent<HintPrompt>();
        if (_currHintPrompt == null)
        {
            Destroy(spawnedPrompt);
            return;
        }

		if(string.IsNullOrEmpty(hintEvent.HintDesc.HelpURL))
		{
		    _currHintPrompt.Setup(hintEvent.LargeText,
                                 hintEvent.SmallText,
                                 hintEvent.OKText,
                                 hintEvent.HintDesc.HintPromptAnchor,
                                 anchor,
                                 hintEvent.ResetByClick,
                                 null);
		}
		else	// they get a click for help button
		{
		    _currHintPrompt.Setup(hintEvent.LargeText,
                                 hintEvent.SmallText,
                                 "(Click for help)",
                                 hintEvent.HintDesc.HintPromptAnchor,
                                 anchor,
                                 hintEvent.ClickForHelp,    // important, don't reset event yet
                                 hintEvent.ResetByClick);
			_currHintPrompt.OKText.Color = new Color(0f, 0.640625f, 0.95703125f);
		}

		// send 'shown' information to kontagent
		KontagentApi.Instance.TrackCustomEvent(hintEvent.HintDesc.Key, new KontagentApi.CustomEventParams() { subtype1 = "hint", subtype2 = "shown"},string.Empty);

        // set camera to look at our tutorial
        WorldObjectProxy woProxy = anchor.GetComponent<WorldObjectProxy>();
        if (woProxy != null && woProxy.WorldObject != null)
        {
            Globals.GameInstance.CameraController.FocusOnWorldObject(woProxy.WorldObject, true);
        }
    }

    /// <summary>
    /// Hides the hint view.
    /// </summary>
    private void HideHint(HintEvent hintEvent, bool setDelayTime)
    {
        Assert.Test(hintEvent != null);

		if (hintEvent != _currHintEvent)
		{
			return;
		}

        if (_currHintPrompt != null)
        {
            Destroy(_currHintPrompt.gameObject);
            _currHintPrompt = null;
        }

        _currHintEvent.Reset(HintEvent.ResetType.Hide);
        _currHintEvent = null;

        if (setDelayTime)
        {
            _lastHideTime = Time.time;
        }
    }

    /// <summary>
    /// Spawns a thought bubble attached to the given object.
    /// </summary>
    private void SpawnThoughtBubble(GameObject parent, String text, String okText, float duration, float heightOffset, bool makeModal, Action<TutorialBubble> completed)
    {
        Assert.Test(ThoughtBubblePrefab != null);

        var bubbleObj = Instantiate(ThoughtBubblePrefab, Vector3.zero, Quaternion.identity) as GameObject;
        if (bubbleObj == null)
        {
            return;
        }

        bubbleObj.name = "ThoughtBubble";
        bubbleObj.transform.parent = this.transform;

        var bubble = bubbleObj.GetComponent<TutorialBubble>();
        Assert.Test(bubble != null);
        bubble.Setup(transform, parent, text, okText, duration, heightOffset, makeModal, completed);
    }

    /// <summary>
    /// Ensures that everything the Update method needs to run efficiently is set up.
    /// Note that this calls find operations, which should be called only when needed.
    /// </summary>
    private bool EnsureSetup()
    {
        if (GameInstance == null)
        {
            return false;
        }

        if (GameInstance.IsObserver)
        {
            return false;
        }

        if (GameInstance.Game == null || !GameInstance.Game.WorldObjectsMgr.IsReady)
        {
            return false;
        }

		if (GameInstance.LocalPlayer == null)
		{
		    return false;
		}

        if (_hintEvents == null)
        {
            InitHints(GameInstance.Game.Config.HintDescMgr);
			SetActive(GameInstance.Game.MapDesc.ShowHints);
			
			if(Globals.DebugMgr.IsSet("ResetHints"))
			{
			    foreach (HintEvent hintEvent in _hintEvents)
		        {
			        Globals.ConnectionMgr.SetPlayerOptionTutorialState(hintEvent.Key, 0);	// debug reset hints
			    }
				foreach(HintGoal goals in _hintGoals)
				{
				    Globals.ConnectionMgr.SetPlayerOptionTutorialState(goals.Key+GameInstance.Game.MapDesc.Key, 0);	// debug reset hints
				}
			}
        }

        if (_gameUI == null)
        {
            GameObject gameUIObj = GameObject.FindGameObjectWithTag("GameUI");
            if (gameUIObj == null)
            {
                return false;
            }

            _gameUI = gameUIObj.GetComponent<GameUI>();

            if (_gameUI == null)
            {
                return false;
            }
        }

		if(GameInstance.LocalPlayer.IsMentor)
		{
		    SetActive(false);
		}

        return true;
    }

    [UsedImplicitly]
    private void Update()
    {
        if (!EnsureSetup())
        {
            return;
        }

		if(!IsActive || Globals.WindowMgr.ShowingSubWindow() || Globals.GameInstance.PlayerActionQueueMgr.PendingPlayerAction != null)
		{
		    if(_currHintEvent != null)
			{
			    HideHint(_currHintEvent, false);
				_currHintEvent = null;
		    }
			return;
		}

        float timestamp = Time.time;

        if (_currHintEvent != null)  // we already have a hint up, update it
        {
            if (!_currHintEvent.Process(GameInstance, _gameUI, this, timestamp))  // no longer applies?
            {
                HideHint(_currHintEvent, true);     // hide it (and start the timer)
            }
			else if(_currHintPrompt != null && _currHintPrompt.AnchorObject != _currHintEvent.GetAnchorObject(GameInstance, _gameUI))  // object switched to another? switch hints
			{
			    HintEvent currHintEvent = _currHintEvent;
			    HideHint(_currHintEvent, false);
				if(currHintEvent.Process(GameInstance, _gameUI, this, timestamp))
				{
				    ShowHint(currHintEvent);
				}
			}
        }

        int numCheckedPerFrame = 1;
        for (int i = 0; i < numCheckedPerFrame; i++)  // see if any new ones need to pop up
        {
            if (_hintEvents.Count > 0)
            {
                if (_hintEvents[_hintProcessingIndex].IsActive)
                {
                    if (_hintEvents[_hintProcessingIndex].Process(GameInstance, _gameUI, this, timestamp))  // true if we want to show this one now
                    {
						ShowHint(_hintEvents[_hintProcessingIndex]);
                    }
                    else
                    {
						HideHint(_hintEvents[_hintProcessingIndex], true);
                    }
                }

                _hintProcessingIndex++;
                if (_hintProcessingIndex >= _hintEvents.Count)
                {
                    _hintProcessingIndex = 0;
                }
            }
        }

		if(_currHintEvent != null)  // don't want to show this one because something more important?
        {
			HintEvent highestPriorityEvent = _currHintEvent;
            foreach (HintEvent hintEvent in _hintEvents)    // find the highest priority up
            {
				if(!hintEvent.IsReady)
				    continue;

				if(hintEvent.HintDesc.Priority > highestPriorityEvent.HintDesc.Priority)
				{
				    highestPriorityEvent = hintEvent;
				}
            }
			if(highestPriorityEvent != _currHintEvent)
			{
				HideHint(_currHintEvent, false);
			    ShowHint(highestPriorityEvent);
			}
        }

        if (_hintGoals.Count > 0)   // is there a goal up that needs processing
        {
			if (_gameUI != null && Globals.WindowMgr.GetMainWindow() is GameUI) // if we're on the game screen
			{
			    String mapKey = GameInstance.Game.GameDescription.MapShortDesc.Key;
			    bool bActive = _hintGoals[0].IsActive && (string.IsNullOrEmpty(_hintGoals[0].HintGoalDesc.MapKeys) || _hintGoals[0].HintGoalDesc.MapKeys.Contains(mapKey));
			    if( Globals.ConnectionMgr.GetPlayerOptionTutorialState( _hintGoals[0].Key+mapKey ) > 0 || !bActive )  // if the database shows it's completed already, remove it
				{
				    if (bActive) _achievedGoals.Add(_hintGoals[0]);	// completed in an earlier game
				    _hintGoals.RemoveAt(0);
					CurrentGoal = null;
				}
				else
				{
        			_gameUI.SetUIVisibility(GameUI.GameUIType.GoalPanel, string.Empty, true);  // make sure the goal panel is active

					HintGoalDisplay goalDisplay = _gameUI.GetUIGameObject(GameUI.GameUIType.GoalPanel).GetComponent<HintGoalDisplay>();
				    if (goalDisplay.gameObject.activeSelf && goalDisplay.gameObject.activeInHierarchy && GameInstance.IntroCompleted)	// don't process hints until after the intro window is done
				    {
					    CurrentGoal = _hintGoals[0];
					    if (goalDisplay.ShowGoal(_hintGoals[0], GameInstance, _gameUI))
					    {
						    // send 'shown' information to kontagent
							if(_prevGoalCompleted)  // the first can be missleading because it goes to the next if the player has already done the action
							{
							    _prevGoalCompleted = false;
						        KontagentApi.Instance.TrackCustomEvent(CurrentGoal.Key, new KontagentApi.CustomEventParams() { subtype1 = "goal", subtype2 = "shown", subtype3 = GameInstance.Game.GameDescription.MapShortDesc.Key, value = 1}, string.Empty);		        
						    }

					    	if(_hintGoals[0].Process(GameInstance, _gameUI))   // true if they completed it
							{
								Globals.ConnectionMgr.IncrementPlayerOptionTutorialState( _hintGoals[0].Key+mapKey );     // never show this hint again
							    _achievedGoals.Add(_hintGoals[0]);
							    _hintGoals.RemoveAt(0);
							    KontagentApi.Instance.TrackCustomEvent(CurrentGoal.Key, new KontagentApi.CustomEventParams() { subtype1 = "goal", subtype2 = "complete", subtype3 = GameInstance.Game.GameDescription.MapShortDesc.Key, value=1},string.Empty);		        
							    _prevGoalCompleted = true; // for kontagent logging
							    CurrentGoal = null;
						    }
						}
					}
				}
			}
		}
		else	// no hint goals, should take the goal panel down if it's still up
		{
			if (_gameUI != null && Globals.WindowMgr.GetMainWindow() is GameUI) // if we're on the game screen
			{
			    HintGoalDisplay goalDisplay = _gameUI.GetUIGameObject(GameUI.GameUIType.GoalPanel).GetComponent<HintGoalDisplay>();
				if (goalDisplay.gameObject.activeSelf && goalDisplay.gameObject.activeInHierarchy)
				{
				    goalDisplay.HideGoal();
				}
			}
		}

		if(GameInstance.Game.GameIsOver)	// track the incompleted goals in Kontagent, no need for it to be real-time
		{
		    String mapKey = GameInstance.Game.GameDescription.MapShortDesc.Key;
		    foreach (HintGoal goal in _hintGoals)
		    {
			    if(!goal.IsActive)
				    continue;

			    bool bActive = string.IsNullOrEmpty(goal.HintGoalDesc.MapKeys) || goal.HintGoalDesc.MapKeys.Contains(mapKey);
			    if(!bActive)
				    continue;

				// track shown event if the player got this goal at the very end, otherwise its already been shown
				if(!object.ReferenceEquals(goal,CurrentGoal) || _prevGoalCompleted)
				{
		            KontagentApi.Instance.TrackCustomEvent(goal.Key, new KontagentApi.CustomEventParams() { subtype1 = "goal", subtype2 = "shown", subtype3 = mapKey, value=2},string.Empty);		        
				}
				// track that they haven't completed it
		        KontagentApi.Instance.TrackCustomEvent(goal.Key, new KontagentApi.CustomEventParams() { subtype1 = "goal", subtype2 = "complete", subtype3 = mapKey, value=2},string.Empty);		        
			}
			_hintGoals.Clear();
		}
    }
}
