/*
 * Shows a window of tips kept as serializable TipEntry data. SetToKey finds the first entry with
 * the given key, sets the current index one before it and the stop index at the last entry of its
 * sequence, and picks Next or OK. OnShow and the Next button advance one entry, wrapping to the
 * start, and switch to OK when the stop index is reached; each shown key goes to the optional
 * next-key callback. OK steps the index back, runs its callback and releases the window; OnHide
 * resets the buttons, stop index and callbacks. The show-again toggle is saved in browser prefs.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

[Serializable]
public class TipEntry
{
    [UsedImplicitly] public string Key;
    [UsedImplicitly] public string AnimKey;
    [UsedImplicitly] public int AnimFrame;
    [UsedImplicitly] public string Caption;
    [UsedImplicitly] public string Description;
    /// <summary>
    /// Count of consecutive entries, starting with this one, that form one sequence ending at the
    /// OK button.
    /// </summary>
    [UsedImplicitly] public int NumInSequence;
}

[UsedImplicitly]
public class WelcomeAndTips : WindowWithOverlay
{
    [UsedImplicitly] public UIPanel UIPanel;
	[UsedImplicitly] public BTButton OKButton;
	[UsedImplicitly] public BTButton NextButton;
	[UsedImplicitly] public SpriteText CaptionText;
	[UsedImplicitly] public SpriteText DescriptionText;
	[UsedImplicitly] public PackedSprite ImageSprite;
	[UsedImplicitly] public UIStateToggleBtn ShowAgain;

	[UsedImplicitly] public List<TipEntry> TipEntries = new List<TipEntry>();

	/// <summary>
	/// Starting at -1 makes the first advance show entry 0 when SetToKey was never called.
	/// </summary>
	private int            _currEntryIndex = -1;
	private int            _currStopIndex  = -1;
	private Action<string> _nextKeyCallback;
    private Action         _okayClickedCallback;
	private Boolean	   _isFromTip;

	[UsedImplicitly] private void Start ()
	{
	    // Defaults to 0 when the pref has never been stored.
	    ShowAgain.SetState(Globals.BrowserBasedPrefs.GetInt(BrowserPref.ShowTipsAtStartup, 0));
		ShowAgain.SetValueChangedDelegate(OnToggle);
    }

    private void OnToggle(IUIObject sender)
    {
        Globals.BrowserBasedPrefs.SetInt(BrowserPref.ShowTipsAtStartup, ShowAgain.StateNum);
	}

	public void SetToKey(string key, Boolean isFromTip)
	{
		_isFromTip = isFromTip;
		if (_isFromTip)
		{
			ShowAgain.Hide(true);
		}
		else
		{
		    ShowAgain.Hide(false);
        }

		for (int i = 0; i < TipEntries.Count; i++)
		{
			if (TipEntries[i].Key == key)
			{
				// Example: a key at index 3 with NumInSequence 2 gives current 2 and stop 4;
				// OnShow moves to 3 with Next shown, then Next moves to 4, which equals the stop,
				// so OK appears. If no key matches, the indices stay unchanged and no event is
				// tracked.
				_currEntryIndex = i - 1;
				_currStopIndex = i + TipEntries[i].NumInSequence - 1;
				if (_currEntryIndex != _currStopIndex)
				{
					NextButton.Hide(false);
					OKButton.Hide(true);
				}
				else
				{
					NextButton.Hide(true);
					OKButton.Hide(false);
				}

				// kontagent data on showing tip
				KontagentApi.Instance.TrackCustomEvent(key,
					new KontagentApi.CustomEventParams	{ subtype1 = "tip" },
					string.Empty);

				break;
			}
		}
	}

    public void SetCallbacks(Action<string> nextKeyCallback, Action okayClickedCallback)
    {
        _nextKeyCallback = nextKeyCallback;
        _okayClickedCallback = okayClickedCallback;
    }

	private void SetNextEntry()
	{
		_currEntryIndex++;

		// Wraps to the first entry; with the stop index at -1 after OnHide no entry matches it, so
		// Next stays visible.
		if(_currEntryIndex >= TipEntries.Count)
		{
			_currEntryIndex = 0;
		}

		TipEntry tip = TipEntries[_currEntryIndex];

		CaptionText.Text = tip.Caption;
		DescriptionText.Text = tip.Description;
		ImageSprite.PlayAnim(tip.AnimKey, tip.AnimFrame);
		// Playing and then pausing leaves the sprite fixed on the chosen frame.
		ImageSprite.PauseAnim();

		if (_currStopIndex == _currEntryIndex)
		{
			OKButton.Hide(false);
			NextButton.Hide(true);
		}

		if (_nextKeyCallback != null)
		{
			// The callback receives the key of the entry just displayed.
			_nextKeyCallback(tip.Key);
		}
	}

	public override void OnShow()
	{
		base.OnShow();
		SetNextEntry();
        UIPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
    }

	public override void OnHide()
	{
		base.OnHide();
		NextButton.Hide(false);
		OKButton.Hide(false);
		// OnHide leaves the current index unchanged, so the next show continues from it unless
		// SetToKey is called first.
		_currStopIndex = -1;
		OKButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);   // set this here instead of in the FOSTW button callback for a smoother animation

        // Null out callbacks
        _nextKeyCallback = null;
        _okayClickedCallback = null;
    }

	[UsedImplicitly] public void OnNextButtonClicked()
	{
		SetNextEntry();
	}

	[UsedImplicitly] public void OnOKButtonClicked()
	{
        // With the index stepped back, the next OnShow advances onto the same entry and shows it
        // again.
        _currEntryIndex--;  // Hack for now for repeatable ordering.

		if (_okayClickedCallback != null)
		{
			_okayClickedCallback();
		}

        Release();
    }
}
