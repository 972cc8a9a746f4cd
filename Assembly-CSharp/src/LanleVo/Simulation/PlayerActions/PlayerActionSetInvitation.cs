/*
 * A server-initiated action that copies invitation details onto the player in a given slot and
 * relays them to clients. The slot is kept in its own field because the base is built with no
 * player. When the local client is the inviter, DoAction also reports the sent invite through the
 * tracking API.
 */
using System;

namespace LanleVo.Simulation
{
	public class PlayerActionSetInvitation : PlayerAction
	{
		private int _inviteIndex;
		private string _invitationID;
		private string _invitedBy;
		private string _invitedName;
		private DateTime _inviteExpires;

		/// <summary>
		/// playerIndex names the slot that receives the invitation and is stored as _inviteIndex.
		/// </summary>
		public PlayerActionSetInvitation(int playerIndex, string invitationID, string invitedBy, string invitedName, DateTime inviteExpires)
			: base(null)
        {
			_inviteIndex = playerIndex;
			_invitationID = invitationID;
			_invitedBy = invitedBy;
			_inviteExpires = inviteExpires;
			_invitedName = invitedName;
		}

        public PlayerActionSetInvitation()
        {
            
        }

        public override bool CanDoAction(Game game)
        {
            return true;
        }

		public override PlayerActionProcessingFlag PlayerActionProcessingFlags
		{
            get { return PlayerActionProcessingFlag.ServerRelayToClients | PlayerActionProcessingFlag.ServerInitiatedOnly; }
		}

		public override void Save(Serializer serializer)
		{
			base.Save(serializer);
			serializer.Add(_inviteIndex);
			serializer.Add(_invitationID);
			serializer.Add(_invitedBy);
			// The expiry is stored as ticks. Load rebuilds it with Utc kind, whatever kind the
			// original value had.
			serializer.Add(_inviteExpires.Ticks);
			serializer.Add(_invitedName);
		}

		public override void Load(Serializer serializer)
		{
			base.Load(serializer);
			_inviteIndex = serializer.GetInt();
			_invitationID = serializer.GetString();
			_invitedBy = serializer.GetString();
			_inviteExpires = new DateTime(serializer.GetLong(), DateTimeKind.Utc);
			_invitedName = serializer.GetString();
		}

		public override PlayerActionType ActionType
		{
			get { return PlayerActionType.SetInvitation; }
		}

		public override void DoAction(Game game, bool isRollback)
		{
			base.DoAction(game, isRollback);

			Assert.Test(IsServerAuthorized);

			// _inviteIndex indexes Players directly, and CanDoAction accepts every action, so the
			// index has to be in range when the action is built.
			game.Players[_inviteIndex].Invitation = _invitationID;
			game.Players[_inviteIndex].InvitedBy = _invitedBy;
			game.Players[_inviteIndex].InvitedName = _invitedName;
			game.Players[_inviteIndex].InviteExpires = _inviteExpires;

			// local player is the one that invited (told once: not by the score updater's copy, nor by the server)
			if (!game.IsScoreUpdater && !game.IsServer && _invitedBy == Globals.GameInstance.LocalPlayer.PrinceID)
			{
				// subtype2 is "email" when the invited name is exactly "A Friend", and
				// "display_name" for any other name.
				var inviteParams = (new KontagentApi.InviteSentParams { subtype1 = "invite", subtype2 = _invitedName == "A Friend" ? "email" : "display_name" });
				KontagentApi.Instance.TrackInviteSent(HelperFunctions.ConvertTo16DigitHexString(_invitationID), inviteParams);
            }
		}
	}
}
