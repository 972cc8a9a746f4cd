/*
 * Provides the base for every action that a player or the server applies to a Game, plus a factory
 * that rebuilds a concrete action from its type. An action is built in one of two ways: from a
 * Player, which captures the player's index and a Clone of its currency set, or with no arguments
 * so that Load can fill it. Save writes the base fields first and Load reads them back in the same
 * order, and each subclass then appends its own fields after them. Subclasses override CanDoAction
 * and DoAction, and several DoAction overrides assert IsServerAuthorized, which only
 * MarkAsAuthorized or Load can set. ProcessCurrencyUpdate pushes the attached currency onto the
 * owning player, and ProcessApprovedByServer fires a one-shot callback.
 */
using System;
using System.Collections.Generic;

namespace LanleVo.Simulation
{
    public abstract class PlayerAction
    {
        // SERVER-DEFINED FIELDS
        public int ActionID { get; set; }
        /// <summary>
        /// The setter is private, so only MarkAsAuthorized and Load change this flag. Subclass
        /// DoAction overrides that assert it therefore depend on one of those two running first.
        /// </summary>
        public bool IsServerAuthorized { get; private set; }

        /// <summary>
        /// Holds a one-shot callback that SetOnApprovedByServedr stores and ProcessApprovedByServer
        /// consumes. A null value means no callback is pending.
        /// </summary>
        private Action m_onReturnedFromServer;

        /// <summary>
        /// Each subclass returns the type that CreatePlayerAction maps back to that same class, so
        /// rebuilding an action from its type depends on the two agreeing.
        /// </summary>
        public abstract PlayerActionType ActionType { get; }

        public abstract PlayerActionProcessingFlag PlayerActionProcessingFlags { get; }

        /// <summary>
        /// A null player gives an action with no owner. A real player gives an action tied to its
        /// index, carrying that player's currency as it was at construction.
        /// </summary>
        protected PlayerAction( Player player )
        {
            // default to live when constructed
            MapDescMode = MapDescMode.Live;

            if ( player == null )
            {
                // A negative index marks an action with no owning player. ProcessCurrencyUpdate
                // returns early for it, and CurrencySet stays null here.
                PlayerIndex = -1;
            }
            else
            {
                PlayerIndex = player.PlayerIndex;
                // Captures the player's currency at construction time through Clone, so Save can
                // send it along with the action.
                CurrencySet = player.CurrencySetPlayer.Clone();
            }
        }

        /// <summary>
        /// CreatePlayerAction uses this constructor before Load runs. Until Load fills them,
        /// PlayerIndex stays 0 and CurrencySet stays null.
        /// </summary>
        protected PlayerAction()
        {
            // default to live when constructed
            MapDescMode = MapDescMode.Live;
        }

        /// <summary>
        ///     Runs, once, the callback set to be triggered after this player action
        ///     has been accepted by the server.
        /// </summary>
        public void ProcessApprovedByServer()
        {
            if ( m_onReturnedFromServer != null )
            {
                // The field is cleared before the callback is invoked. A second call, or a
                // re-entrant one from inside the callback, therefore finds nothing to run. A
                // callback that registers a new one during the call keeps it for the next
                // approval.
                var temp = m_onReturnedFromServer;
                m_onReturnedFromServer = null;
                temp();
            }
        }

        public void SetOnApprovedByServedr( Action onReturnedFromServer )
        {
            // Replaces any callback already pending; passing null cancels it.
            m_onReturnedFromServer = onReturnedFromServer;
        }

        public virtual void BuildDebugDictionary( Dictionary<string, string> dictionary )
        {
            // Assigning through the indexer overwrites existing keys. Overrides can therefore call
            // base and then add or replace entries without duplicate-key errors.
            dictionary[ "ActionType" ] = ActionType.ToString();
            dictionary[ "PlayerIndex" ] = PlayerIndex.ToString();
            dictionary[ "ActionID" ] = ActionID.ToString();
            dictionary[ "IsServerAuthorized" ] = IsServerAuthorized.ToString();
        }

        public virtual void Save( Serializer serializer )
        {
            // The write order here must match Load exactly: index, ID, authorization, a presence
            // flag, then the currency set when present. Subclasses call base first, so their own
            // fields always follow these.
            serializer.Add( PlayerIndex );
            serializer.Add( ActionID );
            serializer.Add( IsServerAuthorized );
            // The presence flag tells Load whether currency data follows. Without it, the reader
            // could not tell currency data apart from the next subclass field.
            if ( CurrencySet != null )
            {
                serializer.Add( true );
                CurrencySet.Save( serializer );
            }
            else
            {
                serializer.Add( false );
            }
        }

        public virtual void Load( Serializer serializer )
        {
            PlayerIndex = serializer.GetInt();
            ActionID = serializer.GetInt();
            IsServerAuthorized = serializer.GetBoolean();
            // When the flag is false, CurrencySet is left untouched, which means null for an
            // instance from the parameterless constructor.
            var haveCurrencySet = serializer.GetBoolean();
            if ( haveCurrencySet )
            {
                CurrencySet = new CurrencySetPlayer();
                CurrencySet.Load( serializer );
            }
        }

        public string FailureReason { get; protected set; }

        /// <summary>
        /// Both constructors default this to Live. Save and Load do not carry it, so a loaded
        /// action keeps Live unless it is set afterwards.
        /// </summary>
        public MapDescMode MapDescMode { get; set; }

        /// <summary>
        ///     Returns the currency update attached to this PlayerAction.
        /// </summary>
        public CurrencySetPlayer CurrencySet { get; protected set; }

        /// <summary>
        ///     Time at which the action was originated (based on Time.fixedTime)
        /// </summary>
        public float TimeStamp { get; set; }

        public int PlayerIndex { get; private set; }

        /// <summary>
        /// By default an action has no world object; subclasses tied to one override this.
        /// </summary>
        public virtual WorldObject WorldObject
        {
            get { return null; }
        }

        public virtual bool CanDoAction( Game game )
        {
            return true;
        }

        /// <summary>
        /// Does nothing by default. Overrides call base first and receive isRollback unchanged.
        /// </summary>
        public virtual void DoAction( Game game, bool isRollback )
        {
        }

        public virtual bool CanDoServerAction( Game game )
        {
            return true;
        }

        /// <summary>
        /// The default returns null rather than a list of follow-up actions.
        /// </summary>
        public virtual List< PlayerAction > DoServerAction( Game game, GameProcessingServer gameProcessing,
            ServerMessageDaemon server )
        {
            return null;
        }

        /// <summary>
        /// Undo is unsupported by default: the base fails an assertion, so only subclasses that
        /// override this can be undone.
        /// </summary>
        public virtual void UndoAction( Game game )
        {
            Assert.Test( false );
        }

        public virtual void FixupUsingServerAction( Game game, PlayerAction serverAction )
        {
        }

        public virtual void SendAnalyticEvents( Game game )
        {
        }

        /// <summary>
        /// Sets IsServerAuthorized. Save writes the flag and Load restores it, so it stays set
        /// after the action is serialized and rebuilt.
        /// </summary>
        public void MarkAsAuthorized( Player player )
        {
            IsServerAuthorized = true;
        }

        /// <summary>
        ///     IMPORTANT: This function is called by the client for every action it receives from
        ///     the server, so make sure it runs as fast as possible.
        /// </summary>
        public void ProcessCurrencyUpdate( Game game )
        {
            // The guards run cheapest first. A missing currency set, a negative owner index such
            // as the -1 from a null-player constructor, or an index with no matching player each
            // return without changing any state.
            if ( CurrencySet == null )
                return;

            if ( PlayerIndex < 0 )
                return; // server action

            var player = game.GetPlayerByIndex( PlayerIndex );
            if ( player == null )
                return;

            // Merges this action's currency into the player's set. ChangeCounter is then
            // incremented so that code tracking changes sees the player as modified.
            player.CurrencySetPlayer.Update( CurrencySet );
            player.ChangeCounter++;
        }

        public void CopyCurrencyFromPlayer( Player player )
        {
            // When the player or its currency set is null, the existing CurrencySet is kept.
            if ( player != null && player.CurrencySetPlayer != null )
            {
                CurrencySet = player.CurrencySetPlayer.Clone();
            }
        }

        /// <summary>
        /// Returns a blank instance built with the parameterless constructor, which Load is then
        /// expected to fill. A type with no case returns null. Some type names map to differently
        /// named classes, such as Pickup to PlayerActionPickupResource and DefeatMiniboss to
        /// PlayerActionMinibossDefeated.
        /// </summary>
        public static PlayerAction CreatePlayerAction( PlayerActionType type )
        {
            PlayerAction action = null;

            switch ( type )
            {
                case PlayerActionType.CycleCompleted:
                    action = new PlayerActionCycleCompleted();
                    break;

                case PlayerActionType.AddPlayer:
                    action = new PlayerActionAddPlayer();
                    break;
                case PlayerActionType.PlayerJoined:
                    action = new PlayerActionPlayerJoined();
                    break;
                case PlayerActionType.PlayerLeft:
                    action = new PlayerActionPlayerLeft();
                    break;
                case PlayerActionType.GoalRewarded:
                    action = new PlayerActionGoalRewarded();
                    break;
                case PlayerActionType.RequestGoalArbitrationResult:
                    action = new PlayerActionRequestGoalArbitrationResult();
                    break;

                case PlayerActionType.Pickup:
                    action = new PlayerActionPickupResource();
                    break;
                case PlayerActionType.Purchase:
                    action = new PlayerActionPurchase();
                    break;
                case PlayerActionType.Rotate:
                    action = new PlayerActionRotateResource();
                    break;
                case PlayerActionType.Place:
                    action = new PlayerActionPlaceResource();
                    break;
                case PlayerActionType.SetAltarRecipe:
                    action = new PlayerActionSetAltarRecipe();
                    break;

                case PlayerActionType.Cheat:
                    action = new PlayerActionCheat();
                    break;

                case PlayerActionType.Chat:
                    action = new PlayerActionChat();
                    break;

                case PlayerActionType.ChatSeen:
                    action = new PlayerActionChatSeen();
                    break;

                case PlayerActionType.GrantGold:
                    action = new PlayerActionGrantGold();
                    break;

                case PlayerActionType.PlayerEventProcessed:
                    action = new PlayerActionPlayerEventProcessed();
                    break;

                case PlayerActionType.RequestGoalArbitration:
                    action = new PlayerActionRequestGoalArbitration();
                    break;

                case PlayerActionType.GameEndProcessed:
                    action = new PlayerActionGameEndProcessed();
                    break;

                case PlayerActionType.TutorialCommand:
                    action = new PlayerActionTutorialCommand();
                    break;

                case PlayerActionType.SyncToPrince:
                    action = new PlayerActionSyncToPrince();
                    break;

                case PlayerActionType.UpdateResources:
                    action = new PlayerActionUpdateResources();
                    break;

                case PlayerActionType.CycleSync:
                    action = new PlayerActionCycleSync();
                    break;
                case PlayerActionType.CycleSyncRequest:
                    action = new PlayerActionCycleSyncRequest();
                    break;

                case PlayerActionType.AddPlayerEvent:
                    action = new PlayerActionAddPlayerEvent();
                    break;

                case PlayerActionType.UnlockMiniboss:
                    action = new PlayerActionUnlockMiniboss();
                    break;

                case PlayerActionType.DemolishVote:
                    action = new PlayerActionDemolishVote();
                    break;

                case PlayerActionType.Demolish:
                    action = new PlayerActionDemolish();
                    break;

                case PlayerActionType.KickPlayer:
                    action = new PlayerActionKickPlayer();
                    break;

                case PlayerActionType.InviteToGame:
                    action = new PlayerActionInviteToGame();
                    break;

                case PlayerActionType.InviteResponse:
                    action = new PlayerActionInviteResponse();
                    break;

                case PlayerActionType.SetInvitation:
                    action = new PlayerActionSetInvitation();
                    break;

                case PlayerActionType.CancelInvite:
                    action = new PlayerActionCancelInvite();
                    break;

                case PlayerActionType.InviteError:
                    action = new PlayerActionInviteError();
                    break;

                case PlayerActionType.ModGameLength:
                    action = new PlayerActionModGameLength();
                    break;

                case PlayerActionType.ModPlaceHarvestable:
                    action = new PlayerActionModPlaceHarvestable();
                    break;

                case PlayerActionType.AbandonGame:
                    action = new PlayerActionAbandonGame();
                    break;

                case PlayerActionType.EditSignPost:
                    action = new PlayerActionEditSignPost();
                    break;
                case PlayerActionType.SyncEditorOverrides:
                    action = new PlayerActionSyncEditorOverrides();
                    break;
                case PlayerActionType.PlaceCollectable:
                    action = new PlayerActionPlaceCollectable();
                    break;
                case PlayerActionType.PickupCollectable:
                    action = new PlayerActionPickupCollectable();
                    break;
                case PlayerActionType.EditCmdAck:
                    action = new PlayerActionEditCmdAck();
                    break;
                case PlayerActionType.Edit:
                    action = new PlayerActionEdit();
                    break;
                case PlayerActionType.DefeatMiniboss:
                    action = new PlayerActionMinibossDefeated();
                    break;
                case PlayerActionType.SyncMapDesc:
                    action = new PlayerActionSyncMapDesc();
                    break;
                case PlayerActionType.Snapshot:
                    action = new PlayerActionSnapshot();
                    break;
                case PlayerActionType.PickupFromSnapshot:
                    action = new PlayerActionPickupResourceFromSnapshot();
                    break;
                case PlayerActionType.PlaceFromSnapshot:
                    action = new PlayerActionPlaceResourceFromSnapshot();
                    break;
                case PlayerActionType.SetAltarRecipeFromSnapshot:
                    action = new PlayerActionSetAltarRecipeFromSnapshot();
                    break;
                case PlayerActionType.ClearHasUnseenChat:
                    action = new PlayerActionClearHasUnseenChat();
                    break;
            }

            return action;
        }
    }
}
