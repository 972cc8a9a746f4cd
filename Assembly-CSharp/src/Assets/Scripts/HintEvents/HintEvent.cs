/*
 * Base class for contextual hints: each subclass supplies a Key and a CheckValid test, and Process
 * is called each tick to decide whether to show the hint. Process clears the timer when a
 * dependency hint is still active, when the current goal or map is not allowed, or when CheckValid
 * fails. Otherwise the first valid tick starts the timer, and the hint becomes ready once the
 * current delay has passed. Reset and ClickForHelp count dismissals, which lengthen the delay and,
 * through the stored per-player tutorial counter, can deactivate the hint.
 */
using System.Collections.Generic;
using LanleVo.Simulation;
using UnityEngine;

public abstract class HintEvent
{
	public abstract string Key { get; }
	public HintDesc HintDesc { get; private set; }
	public bool IsActive { get; protected set; }
	public bool IsReady { get; private set; }
	
	private float _lastActivationTime;
	private int _numTimesResetByClickThisSession;
	private int _numTimesResetBySatisfiedThisSession;
	private HintEvent _dependentHint;
	protected HintMgr _hintMgr;

	public HintEvent(HintDescMgr hintDescMgr)
	{
		HintDesc = hintDescMgr.GetHintDesc(Key);
		if (HintDesc != null)
		{
			// With no matching description the hint starts inactive. With one, it starts active
			// when MaxTimesAlways is negative or the stored counter for this key is below it;
			// limit 3 with counter 2 is active.
			if (HintDesc.MaxTimesAlways < 0 || Globals.ConnectionMgr.GetPlayerOptionTutorialState(Key) < HintDesc.MaxTimesAlways)
			{
				IsActive = true;
			}
		}
	}

	public virtual string LargeText
	{
		get { return HintDesc.LargeText; }
	}

	public virtual string SmallText
	{
		get { return HintDesc.SmallText; }
	}

	public virtual string OKText
	{
		get { return HintDesc.OKText; }
	}

	public void SetActive(bool onoff)
	{
		IsActive = onoff;
	}

	public void Clear()
	{
		_lastActivationTime = 0f;
		IsReady = false;
	}

	/// <summary>
	/// Links this hint to the first hint whose Key equals the description's Dependency, and Process
	/// holds this hint back while that one is active. The link exists only after this call.
	/// </summary>
	public void SetDependentHint(List<HintEvent> hintEvents)
	{
		if (HintDesc == null)
		{
			return;
		}
		if (HintDesc.Dependency == null)
		{
			return;
		}

		foreach (var hintEvent in hintEvents)
		{
			if (hintEvent.Key == HintDesc.Dependency)
			{
				_dependentHint = hintEvent;
				break;
			}
		}
	}

	private float GetCurrentTiming()
	{
		// After any satisfied reset the delay is fixed at Timing plus TimingAddition. Before that,
		// each click dismissal adds a quarter of Timing: Timing 8 after two clicks gives 8 + 2*8/4
		// = 12.
		if (_numTimesResetBySatisfiedThisSession > 0)
		{
			return HintDesc.Timing + HintDesc.TimingAddition;
		}

		return HintDesc.Timing + _numTimesResetByClickThisSession * HintDesc.Timing / 4f;
	}

	public enum ResetType
	{
		Hide,
		Click,
		Satisfied
	}

	public virtual GameObject GetAnchorObject(GameInstance gameInstance, GameUI gameUI)
	{
		return null;
	}

	public virtual void Reset(ResetType resetType)
	{
		_lastActivationTime = 0f;

		if (resetType == ResetType.Satisfied)
		{
			_numTimesResetBySatisfiedThisSession++;
		}
		else if (resetType == ResetType.Click)
		{
			_numTimesResetByClickThisSession++;
		}

		// Hide only clears the timer. Click and satisfied resets also increment the stored counter
		// for this key and deactivate the hint once the returned count reaches a positive
		// MaxTimesSession.
		if (resetType != ResetType.Hide)
		{
			var thisSessionCount = Globals.ConnectionMgr.IncrementPlayerOptionTutorialState(Key);

			if ((HintDesc.MaxTimesSession > 0 && thisSessionCount >= HintDesc.MaxTimesSession) ||
				(HintDesc.MaxTimesSession > 0 && thisSessionCount >= HintDesc.MaxTimesSession))
			{					
				IsActive = false;
			}
		}
	}

	public void ClickForHelp()
	{
		// With a help page configured, the click opens that page and logs an analytics event
		// without resetting the hint; without one, it counts as a click dismissal.
		if (!string.IsNullOrEmpty(HintDesc.HelpURL))
		{
			var gameUI = Globals.WindowMgr.GetMainWindow() as GameUI;
			Assert.Test(gameUI != null, "gameUI != null");
			gameUI.OpenHelpPage(HintDesc.HelpURL);
			KontagentApi.Instance.TrackCustomEvent(HintDesc.Key, new KontagentApi.CustomEventParams() { subtype1 = "help", subtype2 = "shown" });	
		}
		else
		{
			Reset(ResetType.Click);
		}
	}

	public void ResetByClick()
	{
		Reset(ResetType.Click);
	}

	public bool Process(GameInstance gameInstance, GameUI gameUI, HintMgr hintMgr, float currTime)
	{
		// Kept so subclasses can reach the manager outside Process.
		_hintMgr = hintMgr;

		if (_dependentHint != null && _dependentHint.IsActive)
		{
			_lastActivationTime = 0f;
			IsReady = false;
			return false;
		}

		if (HintDesc.AllowedGoals.Count > 0)
		{
			if(hintMgr.CurrentGoal == null || !HintDesc.AllowedGoals.Contains(hintMgr.CurrentGoal.Key))
			{
				_lastActivationTime = 0f;
				IsReady = false;
				return false;
			}
		}

		if (!string.IsNullOrEmpty(HintDesc.MapKeys) &&
			!HintDesc.MapKeys.Contains(gameInstance.Game.GameDescription.MapShortDesc.Key))
		{
			_lastActivationTime = 0f;
			IsReady = false;
			return false;
		}

		var valid = CheckValid(gameInstance, gameUI);
		if (!valid)
		{
			_lastActivationTime = 0f;
			IsReady = false;
			return false;
		}

		// Zero means the timer has not started, so the first valid tick records its start time;
		// each rejecting branch above sets it back to zero.
		if (_lastActivationTime <= 0f)
		{
			_lastActivationTime = currTime;
		}

		var timing = GetCurrentTiming();
		// A timer started at 10 with a delay of 5 is ready from time 15 on, and stays ready as
		// long as every check keeps passing.
		if (currTime >= _lastActivationTime + timing)
		{
			IsReady = true;
			return true;
		}

		IsReady = false;
		return false;
	}

	protected static bool IsPlayerControlledObject(WorldObject wo, GameInstance gameInstance)
	{
		// Only non-tutorial objects of the local player with a non-negative ObjectID count as
		// player controlled.
		return wo.PlayerIndex == gameInstance.LocalPlayer.PlayerIndex && wo.ObjectID >= 0 && !wo.IsTutorialObject;
	}

	protected abstract bool CheckValid(GameInstance gameInstance, GameUI gameUI);
}
