
/*
 * Server-issued record of how an invited player slot answered an invitation. The constructor takes
 * that slot's index. CanDoAction rejects the action when the slot's Invitation string is null or
 * empty, and the flags relay it from server to clients. DoAction acts only on a decline: it
 * empties the slot's Invitation and, on a client whose local player sent the invitation, shows a
 * message naming the invitee. An acceptance changes nothing here.
 */
namespace LanleVo.Simulation
{
    public class PlayerActionInviteResponse : PlayerAction
    {
        /// <summary>
        /// Index into game.Players of the invited slot, not of the player issuing the action.
        /// </summary>
        private int _inviteIndex;
        private bool _response;

        public PlayerActionInviteResponse(int playerIndex, bool response)
            : base(null)
        {
            _inviteIndex = playerIndex;
            _response = response;
        }

        public PlayerActionInviteResponse()
        {
        }

        public override bool CanDoAction(Game game)
        {
            Player player = game.GetPlayerByIndex(_inviteIndex);

            // Null and empty both count as no invitation.
            if (string.IsNullOrEmpty(player.Invitation))
            {
                this.FailureReason = "No invitation present.";
                return false;
            }

            return true;
        }

        public override PlayerActionProcessingFlag PlayerActionProcessingFlags
        {
            get
            {
                return PlayerActionProcessingFlag.ServerRelayToClients | PlayerActionProcessingFlag.ServerInitiatedOnly;
            }
        }

        public override void Save(Serializer serializer)
        {
            base.Save(serializer);
            serializer.Add(_inviteIndex);
            serializer.Add(_response);
        }

        public override void Load(Serializer serializer)
        {
            base.Load(serializer);
            _inviteIndex = serializer.GetInt();
            _response = serializer.GetBoolean();
        }

        public override PlayerActionType ActionType
        {
            get
            {
                return PlayerActionType.InviteResponse;
            }
        }

        public override void DoAction(Game game, bool isRollback)
        {
            base.DoAction(game, isRollback);
			Assert.Test(this.IsServerAuthorized);

            // Clearing Invitation to an empty string means a later response for the same slot
            // fails CanDoAction until a new invitation is set.
            if(!_response)
            {
                //If declining, we need to clear the invitation.
                game.Players[_inviteIndex].Invitation = string.Empty;
                
                // The inviter is told, once: not by the score updater's copy of the game, nor by the server's.
                if(!game.IsScoreUpdater && !game.IsServer && game.Players[_inviteIndex].InvitedBy == Globals.GameInstance.LocalPlayer.PrinceID)
    				PopupManager.ShowMessageBox("invitation declined", game.Players[_inviteIndex].InvitedName + " decided to decline your invitation.", delegate() { }, PopupPriority.High, "ok");
            }
        }
    }
}
