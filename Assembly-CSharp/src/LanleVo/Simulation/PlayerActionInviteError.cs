
/*
 * Server-issued notice that an invitation could not be sent. It carries an invite name, an error
 * text and the PrinceID of the player it concerns. It is built without a player, always passes
 * CanDoAction, and is relayed to clients. DoAction asserts server authorization, then shows the
 * error in a message box only on the machine whose local player's PrinceID matches and which is
 * not the score updater. Save and Load handle the three strings in the same order.
 */
namespace LanleVo.Simulation
{
    public class PlayerActionInviteError : PlayerAction
    {
        private string _name;
        private string _error;
        private string _princeID;

        public PlayerActionInviteError(string inviteName, string inviteError, string princeID)
            : base(null)
        {
            _name = inviteName;
            _error = inviteError;
            _princeID = princeID;
        }

        public PlayerActionInviteError()
        {
        }

        public override bool CanDoAction(Game game)
        {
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
            serializer.Add(_name);
            serializer.Add(_error);
            serializer.Add(_princeID);
        }

        public override void Load(Serializer serializer)
        {
            base.Load(serializer);
            _name = serializer.GetString();
            _error = serializer.GetString();
            _princeID = serializer.GetString();
        }

        public override PlayerActionType ActionType
        {
            get
            {
                return PlayerActionType.InviteError;
            }
        }

        public override void DoAction(Game game, bool isRollback)
        {
            base.DoAction(game, isRollback);
			Assert.Test(this.IsServerAuthorized);

            // Shown once: not by the score updater's copy of the game.
            if (!game.IsScoreUpdater && _princeID == Globals.GameInstance.LocalPlayer.PrinceID)
            {
                // The empty delegate means dismissing the box triggers nothing further.
                PopupManager.ShowMessageBox("invitation not sent", _error, delegate() { }, PopupPriority.Normal, "ok");
            }
        }
    }
}
