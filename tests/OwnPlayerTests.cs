using System;
using System.Linq;
using LanleVoHost;
using UnityEngine;

namespace LanleVo.Tests
{
	using Xunit;
	using static ScreensTests;
	using Assert = Xunit.Assert;

	// Online tests with a player of the test's own (so that the shared guest's princes stay free for the other tests).
	public abstract class OwnPlayerTests : IDisposable
	{
		protected OwnPlayerTests(OnlineTests.ServiceFixture fixture)
		{
			Service = fixture;
			Environment.SetEnvironmentVariable("PLAYERIO_URL", fixture.Url);
		}

		protected OnlineTests.ServiceFixture Service { get; }

		// The client goes back to its guest, as logging out does, so that the next start is a guest's again.
		public void Dispose()
		{
			bool? guest = null;
			Globals.ConnectionMgr.BecomeGuest((success, message) => guest = success);
			Until(() => guest != null);
			SceneBuilder.Quit();
			Assert.True(guest);
		}

		// Starts online and signs up a new player.
		internal static void StartAsNewPlayer()
		{
			SceneBuilder.Quit();
			PlayerPrefs.SetString("LastLoginEmail", string.Empty);
			Program.Start(false);
			Until(() => Globals.ConnectionMgr.PlayerDescription != null);
			bool? registered = null;
			Globals.ConnectionMgr.Register(Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.org", "secret", (success, message) => registered = success);
			Until("Logged in as ");
			Assert.True(registered);
		}

		// The player leaves its world for the lobby ("Return to lobby?"), where the prince's panel shows the world it is in;
		// leaving logs no error (the world's pieces run until the frame's end).
		internal static void LeaveTheWorldForTheLobby()
		{
			Globals.GameInstance.ReturnToMainMenu(leaving => { });
			Until("Caption: Return to lobby?");
			int errors = Log.LogEntries.Count(entry => entry.LogType <= Log.LogType.Error);
			Do("press TwoButtonMessageBoxPrefab(Clone)/Back");
			Until("InGamePanelPrefab(Clone)");
			Assert.Equal(errors, Log.LogEntries.Count(entry => entry.LogType <= Log.LogType.Error));
		}

		// Golden goods of the player's, popped (as a treasure opened in a world leaves them) or not yet, stored as the game
		// stores them; each stored one is counted.
		internal static void StoreGoldenGoods(string dropID, int count, string goodKey, bool popped, Action stored)
		{
			ConnectionMgr connectionMgr = Globals.ConnectionMgr;
			for (int index = 0; index < count; index++)
			{
				PlayerGoldenGoodReward good = new PlayerGoldenGoodReward(dropID, index, goodKey, DateTime.UtcNow);
				if (popped)
					good.SetPopped();
				connectionMgr.Client.BigDB.LoadOrCreate("GoldenGoodRewards", good.DbKey, obj =>
				{
					good.SaveToDb(obj, connectionMgr.PlayerDescription.PlayerID);
					obj.Save(true, () => stored(), null);
				}, null);
			}
		}
	}
}
