using System;
using System.IO;
using LanleVoHost;
using UnityEngine;

namespace LanleVo.Tests
{
	using Xunit;
	using static EditorTests;
	using static OwnPlayerTests;
	using static ScreensTests;
	using Assert = Xunit.Assert;

	// The end of a world: its map promoted to live as a timed game, in a service of the test's own (so that the shared
	// service's worlds on the map stay as the other tests play them).
	[Collection("Engine")]
	public class TimedWorldTests : IDisposable
	{
		private readonly OnlineTests.ServiceFixture _shared;
		private readonly OnlineTests.ServiceFixture _own = new OnlineTests.ServiceFixture(Path.Combine(Path.GetTempPath(), "playerio-test-" + Guid.NewGuid().ToString("N")));

		public TimedWorldTests(OnlineTests.ServiceFixture fixture)
		{
			_shared = fixture;
			ShareGuest(_shared.Data, _own.Data);
			Environment.SetEnvironmentVariable("PLAYERIO_URL", _own.Service.Url);
		}

		public void Dispose()
		{
			SceneBuilder.Quit();
			PlayerPrefs.SetString("LastLoginEmail", string.Empty);
			ShareGuest(_own.Data, _shared.Data);
			Environment.SetEnvironmentVariable("PLAYERIO_URL", _shared.Service.Url);
			_own.Dispose();
			Directory.Delete(_own.Data, true);
		}

		// The client's guest (its name kept in the PlayerPrefs) is a user of both services, so that either finds it.
		private static void ShareGuest(string from, string to)
		{
			string user = Path.Combine("bigdb", "Users", "simple" + PlayerPrefs.GetString("GuestName") + ".json");
			if (!File.Exists(Path.Combine(from, user)) || File.Exists(Path.Combine(to, user)))
				return;
			Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(to, user)));
			File.Copy(Path.Combine(from, user), Path.Combine(to, user));
		}

		// The map a new player's first world is on, made a timed game of seconds in the map-desc menu's Basics (the length's
		// text taken back and typed anew), committed and promoted to live: the world ends in defeat; the royal report then
		// gives the prince the world's rewards. Another required map is left for the prince (map_glade), so the report
		// continues instead of offering to leave: the prince leaves the world and is launched into the next required one.
		[Fact]
		public void WorldOfATimedLiveMapEndsInDefeatAndItsRewardsAreGiven()
		{
			CommitMapAs("map_meadow", false);
			ClickUntil("Edit", "gui: [ ] Timed Game");
			ClickUntil("[ ] Timed Game", "gui: [x] Timed Game");
			TypeAfter("GameLength:", 1, new string('\b', 10) + "00:00:15");
			Do("click gui Commit");
			Until("| Committed map_meadow");
			Do("click gui Done", "frames 1", "click gui [ ] Live has latest");
			Until("| Promoted map_meadow to Live");

			StartAsNewPlayer();
			Until("Name: Prince ");
			Do("press MainMenu/Princes/NewGamePanelPrefab(Clone)/ActionButton");
			Until("window Game (GameUI)");
			// The client's copy of the world (GAMEINIT) lasts as long as the server's, made from the map.
			Assert.Equal(TimeSpan.FromSeconds(15), Globals.GameInstance.Game.GameDescription.GameLength);
			string gameID = Globals.GameInstance.Game.GameDescription.GameID;
			Until("window Defeat");
			Assert.Contains("text Defeat/Subtitle: time ran out to defeat Random Henchman", Program.Screen());
			Do("press Defeat/DoneButton");
			// Its button shows once the prince has its XP and the player its loot.
			Until("button RoyalReport/ContinueButton: Continue");
			Assert.Contains("text RoyalReport/ScrollList/ListItemPrefab(Clone)/LeftText: No loot this time!", Program.Screen());
			Do("press RoyalReport/ContinueButton");
			// The next required world is on the first required map the prince has not earned: after a defeat, the meadow again.
			Until(() => Globals.GameInstance != null && Globals.GameInstance.Game != null && Globals.GameInstance.Game.GameDescription.GameID != gameID);
			Until("window Game (GameUI)");
			Assert.Equal("map_meadow", Globals.GameInstance.Game.MapDesc.Key);
			Assert.Contains(Globals.ConnectionMgr.PlayerDescription.PrinceDescriptions[0].GameHistory, game => game.GameId == gameID);
		}
	}
}
