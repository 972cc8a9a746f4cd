/*
 * A popup anchored to a UI object that shows an invited name, a live countdown to the invite's
 * expiry and a cancel button. Setup stores the anchor, name, expiry and cancel callback, shifts
 * the prompt by an offset, and points the button at OnCancel by method name. Each frame Update
 * refreshes the label whenever the minutes part of the remaining time changes.
 */
using System;
using UnityEngine;

public class InviteSentPrompt : MonoBehaviour
{
    public GameObject AnchorObject { get; private set; }

    public SpriteText NameLabel;
    public SpriteText RemainingTimeLabel;
    public PackedSprite DownArrow;
    public BTButton CancelInviteButton;
    public GameObject DownAnchor;

    /// <summary>
    /// While this stays at DateTime.MinValue, as before Setup, Update leaves the label alone.
    /// </summary>
    private DateTime _expires;
    private int _cachedMinutes;
    private Action _cancelInvite;


    public void Setup(string name, DateTime expires, GameObject uiGameObject, Vector3 offset, Action cancelAction)
    {
        AnchorObject = uiGameObject;

        NameLabel.Text = name;
        _expires = expires;
        UpdateRemainingTime(true);

        transform.localPosition += offset;

        _cancelInvite = cancelAction;
        if (CancelInviteButton != null)
        {
            CancelInviteButton.scriptWithMethodToInvoke = this;
            // The button is pointed at OnCancel by name, so that method's name must stay in step
            // with this string.
            CancelInviteButton.methodToInvoke = "OnCancel";
        }
    }


    private void Update()
    {
        if (_expires != DateTime.MinValue)
        {
            UpdateRemainingTime(false);
        }
    }


    
    private void OnCancel()
    {
        if (_cancelInvite != null)
        {
            _cancelInvite();
        }
    }


    /// <summary>
    /// Compares span.Minutes, the minutes component rather than total minutes, so the label changes
    /// once per minute. For example, 2 days, 3 hours and 5 minutes shows "(expires in 2:03:05)",
    /// while 3 hours and 5 minutes shows "(expires in 03:05)". Negative spans show the expired
    /// text.
    /// </summary>
    private void UpdateRemainingTime(bool forceUpdate)
    {
        var span = _expires - DateTime.UtcNow;
        if (span.Minutes != _cachedMinutes || forceUpdate)
        {
            _cachedMinutes = span.Minutes;
            if (span < TimeSpan.Zero)
            {
                RemainingTimeLabel.Text = "(invite expired)";
            }
            else if (span.Days != 0)
            {
                RemainingTimeLabel.Text = string.Format("(expires in {0:D1}:{1:D2}:{2:D2})", span.Days, span.Hours, span.Minutes);
            }
            else
            {
                RemainingTimeLabel.Text = string.Format("(expires in {0:D2}:{1:D2})", span.Hours, span.Minutes);
            }
        }
    }
}
