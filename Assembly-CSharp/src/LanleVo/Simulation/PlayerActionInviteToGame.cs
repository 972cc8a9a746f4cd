/*
 * Client-to-server request in which a player invites someone into this open game, by display name
 * or by e-mail, into a given player slot. It is flagged ClientToServer, and DoAction asserts
 * server authorization, so the effect happens on the server. There it marks the inviting player as
 * having been playing. It then raises the game's invite event with the inviter's PrinceID, the
 * target and the slot index. A display name takes precedence over an e-mail; when both are null or
 * empty, no event is raised.
 */
using System;

namespace LanleVo.Simulation
{
    /// <summary>
    /// Represents the vessel for one player inviting another to this open game.
    /// </summary>
    public class PlayerActionInviteToGame : PlayerAction
    {
        private string _invitedDisplayName;
        private string _invitedEmail;
        private int _invitedPlayerIndex;

        public PlayerActionInviteToGame()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PlayerActionInviteToGame"/> class.
        /// </summary>
        /// <param name="player">Player.</param>
        /// <param name="invitedDisplayName">Invited display name.</param>
        /// <param name="invitedEmail">Invited e-mail</param>
        /// <param name="invitedPlayerIndex">Player Index.</param>
        public PlayerActionInviteToGame(Player player, string invitedDisplayName, string invitedEmail, int invitedPlayerIndex)
            : base(player)
        {
            _invitedDisplayName = invitedDisplayName;
            _invitedEmail = invitedEmail;
            _invitedPlayerIndex = invitedPlayerIndex;
        }

        /// <summary>
        /// Fields are written as name, e-mail, slot index; Load must read them in that order.
        /// </summary>
        public override void Save(Serializer serializer)
        {
            base.Save(serializer);
            serializer.Add(_invitedDisplayName);
            serializer.Add(_invitedEmail);
            serializer.Add(_invitedPlayerIndex);
        }

        public override void Load(Serializer serializer)
        {
            base.Load(serializer);
            _invitedDisplayName = serializer.GetString();
            _invitedEmail = serializer.GetString();
            _invitedPlayerIndex = serializer.GetInt();
        }

        public override PlayerActionType ActionType
        {
            get { return PlayerActionType.InviteToGame; }
        }

        public override PlayerActionProcessingFlag PlayerActionProcessingFlags
        {
            get
            {
                return PlayerActionProcessingFlag.ClientToServer;
            }
        }

        public override void DoAction(Game game, bool isRollback)
        {
            base.DoAction(game, isRollback);
            Assert.Test(this.IsServerAuthorized, "IsServerAuthorized");

            Player player = game.GetPlayerByIndex(PlayerIndex);

            Assert.Test(player != null, "player != null");

            // HasBeenPlaying is set before the checks below, so even a request with neither a name
            // nor an e-mail marks the inviter.
            player.HasBeenPlaying = true;
            // A non-empty name takes this branch even if an e-mail is also set; the e-mail branch
            // runs only when the name is null or empty.
            if (!string.IsNullOrEmpty(_invitedDisplayName))
                game.TriggerOnGameInvite(player.PrinceID, _invitedDisplayName, _invitedPlayerIndex);
            else if(!string.IsNullOrEmpty(_invitedEmail))
                game.TriggerOnGameInviteByEmail(player.PrinceID, _invitedEmail, _invitedPlayerIndex);
        }
    }
}
