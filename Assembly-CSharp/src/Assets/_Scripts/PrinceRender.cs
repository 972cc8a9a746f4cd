/*
 * Shows the prince figure for a player's palace, or an invitation prompt for an empty seat, by
 * polling game state in Update. On the first frame that has a world object, it keeps either the
 * tutorial sprite or the normal sprite and destroys the other. Each frame it then decides whether
 * the seat counts as occupied. An occupied seat shows the prince, plays a random animation when
 * the player's cycle score rises, and follows the palace fade. An unoccupied seat shows an invite
 * or pending-invite prompt, rebuilt only when the prompt state changes; the prompt's buttons queue
 * invite or cancel actions for the local player.
 */
using JetBrains.Annotations;
using LanleVo.Simulation;
using System;
using UnityEngine;

public class PrinceRender : MonoBehaviour
{
    [UsedImplicitly] public WorldObjectProxy WorldObjectProxy;
    [UsedImplicitly] public PackedSprite PrinceSprite;
    [UsedImplicitly] public PackedSprite TutorialPrinceSprite;
    [UsedImplicitly] public WOPrefabColor PalaceColor;
    public GameObject InvitePromptPrefab;
    public GameObject InvitePendingPromptPrefab;
    public GameObject InvitePendingFromMePromptPrefab;

    /// <summary>
    /// Minimum number of seconds between two score-triggered random animations.
    /// </summary>
    [UsedImplicitly] public float AnimationCheckTiming = 5.0f;

    /// <summary>
    /// The state of the last prompt built. It starts as Uninitialized, which differs from all three
    /// display states, so the first evaluation that picks a state counts as a change.
    /// </summary>
    private enum InvitePromptState
    {
        Uninitialized,
        ShowingInvite,
        ShowingPending,
        ShowingNone,
    }

    private int _lastScore = 0;
    private float _lastAnimationTime;
    private GameObject _invitePrompt;
    private InvitePromptState _inviteState;
    private bool _lastFade = false;
    private PackedSprite _activePrinceSprite;
    
    [UsedImplicitly]
    void Awake()
    {
        // Starting the timer at creation means no score animation plays during the first
        // AnimationCheckTiming seconds.
        _lastAnimationTime = Time.time;
    }

    [UsedImplicitly]
    void Update()
    {
        if (WorldObjectProxy.GameInstance == null)
            return;

        if (WorldObjectProxy.WorldObject == null)
            return;


        Player player = null;
        // A negative PlayerIndex leaves player null, which keeps the prince hidden and creates no
        // prompt below.
        if (WorldObjectProxy.WorldObject.PlayerIndex >= 0)
        {
            player = WorldObjectProxy.GameInstance.Game.GetPlayerByIndex(WorldObjectProxy.WorldObject.PlayerIndex);
            Assert.Test(player != null);
        }

        if (_invitePrompt != null)
        {
            _invitePrompt.SetActive(WorldObjectProxy.GameInstance.IntroCompleted);
        }

        // Once we have synchronized...
        if (_activePrinceSprite == null)
        {
            // Pick our skin at the time of our creation so we capture our world object name
            if (WorldObjectProxy.WorldObject.IsTutorialObject || WorldObjectProxy.GameInstance.Game.IsTutorial || (player != null && player.IsMentor))
            {
                _activePrinceSprite = TutorialPrinceSprite;
                // The unused sprite is hidden, destroyed and its field nulled. Because
                // _activePrinceSprite then stays set, this choice is made once per instance.
                PrinceSprite.Hide(true);
                Destroy(PrinceSprite.gameObject);
                PrinceSprite = null;
            }
            else
            {
                _activePrinceSprite = PrinceSprite;
                TutorialPrinceSprite.Hide(true);
                Destroy(TutorialPrinceSprite.gameObject);
                TutorialPrinceSprite = null;
            }

            Assert.Test(_activePrinceSprite != null, "_activePrinceSprite != null");
        }

        bool active = false;
        bool inviteChanged = false;
        // True when any player in the game is a mentor. While it is true, an unoccupied seat keeps
        // whatever prompt state it already has.
        bool userIsMentor = Array.Exists(WorldObjectProxy.GameInstance.Game.Players, p => p.IsMentor);

        if (player != null)
        {
            // The seat counts as occupied for an active human, for any player that is neither a
            // joinable human nor a mentor, or for a human in a tutorial game.
            if (player.IsActiveHuman ||
                ((!player.IsJoinableHuman && !player.IsMentor) || (player.IsHuman && WorldObjectProxy.GameInstance.Game.IsTutorial)))
            {
                active = true;

                var score = player.CycleScore;
                // The score is recorded every frame, even during the cooldown, so a rise within
                // AnimationCheckTiming of the last animation triggers nothing later unless the
                // score rises again. For example, with 5 seconds: an animation plays at 10, a rise
                // at 12 is ignored, and an unchanged score at 16 plays nothing.
                if (Time.time >= _lastAnimationTime + AnimationCheckTiming)
                {
                    if (score > _lastScore)
                    {
                        // Random.Range with integer bounds excludes the upper bound, so any
                        // animation index from 0 to Length - 1 can play.
                        _activePrinceSprite.PlayAnim(UnityEngine.Random.Range(0, _activePrinceSprite.animations.Length));
                        _lastAnimationTime = Time.time;
                    }
                }
                _lastScore = score;

                if (_inviteState != InvitePromptState.ShowingNone)
                {
                    inviteChanged = true;
                    _inviteState = InvitePromptState.ShowingNone;
                }
            }
            else if (!string.IsNullOrEmpty(player.Invitation) && !userIsMentor && _inviteState != InvitePromptState.ShowingPending)
            {
                inviteChanged = true;
                _inviteState = InvitePromptState.ShowingPending;
            }
            else if (string.IsNullOrEmpty(player.Invitation) && !userIsMentor && _inviteState != InvitePromptState.ShowingInvite)
            {
                inviteChanged = true;
                _inviteState = InvitePromptState.ShowingInvite;
            }

            // Prompts are destroyed and rebuilt only on a state change, so an existing prompt and
            // its callbacks persist between frames.
            if (inviteChanged)
            {
                switch (_inviteState)
                {
                    case InvitePromptState.ShowingNone:
                        if (_invitePrompt != null)
                            Destroy(_invitePrompt);
                        _invitePrompt = null;
                        break;
                    case InvitePromptState.ShowingInvite:
                        if (_invitePrompt != null)
                            Destroy(_invitePrompt);

                        _invitePrompt = Instantiate(InvitePromptPrefab, transform.position, Quaternion.identity) as GameObject;
                        _invitePrompt.transform.parent = transform;
                        EmptyThronePrompt prompt = _invitePrompt.GetComponent<EmptyThronePrompt>();
                        // The callbacks capture this frame's player, so an action queued later,
                        // when the button is used, targets that player's index.
                        prompt.Setup(gameObject, new Vector3(0, 194, 0), inviteType => 
                        {
                            switch (inviteType)
                            {
                                case EmptyThronePrompt.InvitationType.BY_EMAIL:
                                    PopupManager.ShowInviteEntryPopup("email", email =>
                                   {
                                       Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(new PlayerActionInviteToGame(Globals.GameInstance.LocalPlayer, string.Empty, email, player.PlayerIndex));
                                   }, () =>
                                   {
                                       // Do nothing
                                   });
                                    break;
                                case EmptyThronePrompt.InvitationType.BY_NAME:
                                    PopupManager.ShowInviteEntryPopup("player name", name =>
                                {
                                    Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(new PlayerActionInviteToGame(Globals.GameInstance.LocalPlayer, name, string.Empty, player.PlayerIndex));
                                }, () =>
                                {
                                    // Do nothing
                                });
                                    break;
                            }
                        });

                        break;
                    case InvitePromptState.ShowingPending:

                        if (_invitePrompt != null)
                            Destroy(_invitePrompt);

                        // The pending prompt uses a different prefab when the invitation came from
                        // the local player's PrinceID.
                        _invitePrompt = Instantiate(player.InvitedBy == Globals.GameInstance.LocalPlayer.PrinceID ? InvitePendingFromMePromptPrefab : InvitePendingPromptPrefab, transform.position, Quaternion.identity) as GameObject;
                        _invitePrompt.transform.parent = transform;
                        InviteSentPrompt pendingPrompt = _invitePrompt.GetComponent<InviteSentPrompt>();
                        pendingPrompt.Setup(player.InvitedName, player.InviteExpires, gameObject, new Vector3(0, 194, 0), () =>
                        {
                            Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(new PlayerActionCancelInvite(Globals.GameInstance.LocalPlayer, player.PlayerIndex));
                        });
                        break;
                }
            }
        }

        // Without an occupying player, the sprite is hidden.
        _activePrinceSprite.Hide(!active);

        // Alpha changes only when FadeForVisibility flips, and the sprite's RGB is kept. Because
        // _lastFade starts false, nothing changes until the palace first fades, and a flip that
        // happens while the seat is unoccupied is applied once the seat is occupied again.
        if (active && PalaceColor != null && _lastFade != PalaceColor.FadeForVisibility)
        {
            _lastFade = PalaceColor.FadeForVisibility;
            var c = _activePrinceSprite.color;
            _activePrinceSprite.SetColor(new Color(c.r, c.g, c.b, _lastFade ? WOPrefabColor.MouseAlpha : PalaceColor.Alpha));
        }

        if (_invitePrompt != null)
        {
            // This final assignment overrides the one at the top of Update and also covers a
            // prompt created this frame. Observers never see the prompt.
            _invitePrompt.SetActive(WorldObjectProxy.GameInstance.IntroCompleted && !WorldObjectProxy.GameInstance.IsObserver);
        }
    }
}
