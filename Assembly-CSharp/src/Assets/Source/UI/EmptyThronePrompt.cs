/*
 * A popup anchored to a UI object that offers two ways to invite someone, by name or by email.
 * Setup must run first: it stores the anchor and the click callback and shifts the prompt by an
 * offset. Each button handler sends a guest to the registration sub-window and stops there. For a
 * registered player it invokes the stored callback with the matching invitation type.
 */
using System;
using UnityEngine;

public class EmptyThronePrompt : MonoBehaviour
{
    public GameObject AnchorObject { get; private set; }

    public PackedSprite DownArrow;
    public BTButton InviteByEmailButton;
    public BTButton InviteByNameButton;
    public GameObject DownAnchor;

    /// <summary>
    /// Set by Setup; while it is still null, clicks from registered players do nothing.
    /// </summary>
    private Action<InvitationType> _onClick;

    public enum InvitationType
    {
        BY_NAME,
        BY_EMAIL,
    }

    
    public void Setup(GameObject uiGameObject, Vector3 offset, Action<InvitationType> onClick)
    {
        AnchorObject = uiGameObject;
        _onClick = onClick;

        // The offset is added to the current local position, so calling Setup twice shifts the
        // prompt twice.
        transform.localPosition += offset;
    }

    private void OnInviteByEmailClicked()
    {
        var player = Globals.ConnectionMgr.PlayerDescription;
        if (player.IsGuest)
        {
            // Guests cannot invite: the registration window opens instead, with its subtitle set
            // when the window is a RegistrationPanel.
            var registration = Globals.WindowMgr.ShowSubWindow("Register") as RegistrationPanel;
            if (registration != null)
            {
                registration.Subtitle.Text = "to invite a friend";
            }
            return;
        }

        if (_onClick != null)
        {
            _onClick(InvitationType.BY_EMAIL);
        }
    }

    private void OnInviteByNameClicked()
    {
        var player = Globals.ConnectionMgr.PlayerDescription;
        if (player.IsGuest)
        {
            var registration = Globals.WindowMgr.ShowSubWindow("Register") as RegistrationPanel;
            if (registration != null)
            {
                registration.Subtitle.Text = "to invite a friend";
            }
            return;
        }

        if (_onClick != null)
        {
            _onClick(InvitationType.BY_NAME);
        }
    }
    
    /// <summary>
    /// Sets the layer on root and then on every descendant, depth first, by recursing over the
    /// direct children that the Transform enumerates.
    /// </summary>
    private static void MoveToLayer(Transform root, int layer)
    {
        root.gameObject.layer = layer;
        foreach (Transform child in root)
        {
            MoveToLayer(child, layer);
        }
    }
}
