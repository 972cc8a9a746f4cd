using System;
using System.Collections.Generic;
using LanleVoHost;
using PlayerIOClient;

namespace LanleVo.Tests
{
	using Xunit;
	using static ScreensTests;
	using Assert = Xunit.Assert;

	// Online, two registered players: the inviter plays its world in the engine; the invitee's side goes through the scene's
	// ConnectionMgr logged in as the invitee meanwhile (the inviter's world keeps its own room connection), as its new-game
	// list, its answer and its join would.
	[Collection("Engine")]
	public class InviteTests : OwnPlayerTests
	{
		public InviteTests(OnlineTests.ServiceFixture fixture) : base(fixture)
		{
		}

		// The inviter types the name into the popup of the empty seat's invite prompt.
		private static void Invite(string name)
		{
			Do("press InvitePromptPrefab(Clone)/InviteByNameButton");
			Until("field InviteEntryPopupPrefab(Clone)/Entry");
			Do("type InviteEntryPopupPrefab(Clone)/Entry " + name, "press InviteEntryPopupPrefab(Clone)/Submit");
		}

		// The invite in the invitee's new-game list, for its first prince.
		private static GameDescription InviteListed(string gameID)
		{
			GameDescription[] found = null;
			Globals.ConnectionMgr.FindGames(Globals.ConnectionMgr.PlayerDescription.PrinceDescriptions[0], (games, error) => found = games);
			Until(() => found != null);
			GameDescription invite = Array.Find(found, game => game.IsInvite());
			Assert.Equal(gameID, invite.GameID);
			return invite;
		}

		// An unknown name is refused; the invitee's name leaves the seat's invite pending, until it is cancelled. Invited again,
		// the invitee's list shows the invite: declined, the inviter is told and the seat is free; accepted, the invitee's
		// prince joins the inviter's world at that seat, in the inviter's game too.
		[Fact]
		public void InviteeDeclinesThenJoinsTheInvitersWorldAtTheInvitedSeat()
		{
			StartAsNewPlayer();
			string invitee = Globals.ConnectionMgr.PlayerDescription.Email;
			string inviter = Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.org";
			Globals.ConnectionMgr.Register(inviter, "secret", (success, message) => { });
			Until("Logged in as " + inviter);
			Do("press MainMenu/Princes/NewGamePanelPrefab(Clone)/ActionButton");
			Until("prompt InvitePromptPrefab(Clone) (EmptyThronePrompt)");
			string gameID = Globals.GameInstance.Game.GameDescription.GameID;

			Invite("nobody" + inviter);
			Until("Body: We could not find a player with the name nobody" + inviter + ".");
			Do("press MessageBoxPrefab(Clone)/Back");
			Invite(invitee);
			Until("text InvitePendingFromMePromptPrefab(Clone)/NameLabel: " + invitee);
			Assert.DoesNotContain("window MessageBoxPrefab(Clone)", Program.Screen());
			Do("press InvitePendingFromMePromptPrefab(Clone)/CancelInviteButton");
			Until("prompt InvitePromptPrefab(Clone)");
			Invite(invitee);
			Until("prompt InvitePendingFromMePromptPrefab(Clone)");

			bool? loggedIn = null;
			Globals.ConnectionMgr.Login(invitee, "secret", (success, message) => loggedIn = success);
			Until(() => loggedIn == true);
			GameDescription listed = InviteListed(gameID);
			Assert.Equal(inviter, listed.InvitedBy);
			Globals.ConnectionMgr.RespondToInvite(listed.InviteID, false);
			Until("Body: " + invitee + " decided to decline your invitation.");
			Until("prompt InvitePromptPrefab(Clone)");
			Do("press MessageBoxPrefab(Clone)/Back");

			Invite(invitee);
			Until("prompt InvitePendingFromMePromptPrefab(Clone)");
			int seat = Array.FindIndex(Globals.GameInstance.Game.Players, player => !string.IsNullOrEmpty(player.Invitation));
			PrinceDescription prince = Globals.ConnectionMgr.PlayerDescription.PrinceDescriptions[0];
			Globals.ConnectionMgr.RespondToInvite(InviteListed(gameID).InviteID, true);
			// The invitee joins the world as ConnectionMgr.LaunchGame does (its prince's record, then the room and its ADDPLAYER),
			// without a GameInstance of its own, which would take the inviter's place in the engine.
			PrinceDescription joined = null;
			PrinceDescription.JoinGameForPrince(Globals.ConnectionMgr.Client.BigDB, prince.PrinceID, gameID, (joining, error) => joined = joining);
			Until(() => joined != null);
			PlayerIOClient.Connection connection = null;
			Globals.ConnectionMgr.Client.Multiplayer.CreateJoinRoom(gameID, ConnectionMgr.GameRoomType, true, null,
				new Dictionary<string, string> { { "PrinceID", prince.PrinceID } }, joinedRoom => connection = joinedRoom, null);
			Until(() => connection != null);
			SRSAddPlayer addPlayer = new SRSAddPlayer(Globals.ConnectionMgr.PlayerDescription, prince.PrinceID);
			Message message = Message.Create(addPlayer.type);
			addPlayer.copyToMessage(message);
			connection.Send(message);
			Until(() => Globals.GameInstance.Game.Players[seat].PrinceID == prince.PrinceID);
			Until(() => !Program.Screen().Contains("prompt InvitePendingFromMePromptPrefab(Clone)"));
			connection.Disconnect();
		}
	}
}
