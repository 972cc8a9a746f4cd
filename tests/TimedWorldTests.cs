using System;
using System.IO;
using LanleVoHost;
using LanleVo.Simulation;
using UnityEngine;

namespace LanleVo.Tests
{
	using Xunit;
	using static EditorTests;
	using static OwnPlayerTests;
	using static ScreensTests;
	using Assert = Xunit.Assert;

	// The end of a world, on a map promoted to live (made a timed game, or given a fort(ress) the player can beat), and a
	// sign post's message in such a world, in a service of the test's own (so that the shared service's worlds on the map
	// stay as the other tests play them).
	[Collection("Engine")]
	public class TimedWorldTests : IDisposable
	{
		private readonly OnlineTests.ServiceFixture _shared;
		private readonly OnlineTests.ServiceFixture _own = new OnlineTests.ServiceFixture(Path.Combine(Path.GetTempPath(), "playerio-test-" + Guid.NewGuid().ToString("N")));

		public TimedWorldTests(OnlineTests.ServiceFixture fixture)
		{
			_shared = fixture;
			ShareGuest(_shared.Data, _own.Data);
			Environment.SetEnvironmentVariable("PLAYERIO_URL", _own.Url);
		}

		public void Dispose()
		{
			SceneBuilder.Quit();
			PlayerPrefs.SetString("LastLoginEmail", string.Empty);
			ShareGuest(_own.Data, _shared.Data);
			Environment.SetEnvironmentVariable("PLAYERIO_URL", _shared.Url);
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

		// In the in-world editor's Placement mode, in the palace's reach: an ant's house at the place, a road from it between
		// two of the harvestables (so that the ant takes that good first, whatever the world grows) to an ice totem that wants
		// the good, linked to the fort(ress) at the tag; the Placement mode is selected again.
		private static void PlaceFedTotem(string harvestable, string good, int x, int y, string fortTag)
		{
			Place(harvestable, x + 1, y - 1);
			Place(harvestable, x + 1, y + 1);
			Place("Ice Totem", x + 4, y + 1);
			Place("Ant House", x, y);
			for (int road = x + 1; road <= x + 4; road++)
				Place("Road", road, y);
			Do("click gui Selection", "frames 1", "click world " + (x + 4.5f) + " " + (y + 1.5f));
			TypeAfter("Required Good:", 1, good);
			TypeAfter("Loc Tag: ", 1, string.Empty);
			Do("click gui " + fortTag, "frames 1");
			ClickUntil("Placement", "gui: Selected: ");
		}

		// The map a new player's first world is on, made a timed game of the length in the map-desc menu's Basics (the
		// length's text taken back and typed anew), committed and promoted to live.
		private static void PromoteTimedMeadow(string length)
		{
			CommitMapAs("map_meadow", false);
			ClickUntil("Edit", "gui: [ ] Timed Game");
			ClickUntil("[ ] Timed Game", "gui: [x] Timed Game");
			TypeAfter("GameLength:", 1, new string('\b', 10) + length);
			Do("click gui Commit");
			Until("| Committed map_meadow");
			Do("click gui Done", "frames 1", "click gui [ ] Live has latest");
			Until("| Promoted map_meadow to Live");
		}

		// A new player's world on the timed map ends in defeat; the royal report then gives the prince the world's rewards.
		// Another required map is left for the prince (map_glade), so the report continues instead of offering to leave: the
		// prince leaves the world and is launched into the next required one.
		[Fact]
		public void WorldOfATimedLiveMapEndsInDefeatAndItsRewardsAreGiven()
		{
			PromoteTimedMeadow("00:00:15");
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

		// The player leaves its world on the timed map for the lobby before the world's end and comes back after it: the
		// Defeat window shows, and its Done leads on to the royal report. The room's server takes the Done with no client's
		// world beside it too, as it does in the host's service, a process of its own: the world as saved at its end.
		[Fact]
		public void TimedWorldThatEndedWhileItsPlayerWasAwayShowsItsRoyalReport()
		{
			PromoteTimedMeadow("00:00:20");
			StartAsNewPlayer();
			Until("Name: Prince ");
			Do("press MainMenu/Princes/NewGamePanelPrefab(Clone)/ActionButton");
			Until("window Game (GameUI)");
			GameDescription world = Globals.GameInstance.Game.GameDescription;
			LeaveTheWorldForTheLobby();
			Until(() => DateTime.UtcNow > world.StartTime + world.GameLength);
			Do("press MainMenu/Princes/InGamePanelPrefab(Clone)/ActionButton");
			Until("window Defeat");
			byte[] ended = null;
			Globals.ConnectionMgr.Client.BigDB.Load("GameSaves", world.GameID, save => ended = save.GetBytes("Binary"));
			Until(() => ended != null);
			Do("press Defeat/DoneButton");
			Until("button RoyalReport/ContinueButton: Continue");

			SceneBuilder.Quit();
			Globals.GameInstance = null;
			Game game = LanleVoGameServer.LoadGame(ended);
			Player player = Array.Find(game.Players, p => p.IsActiveHuman);
			PlayerActionPlayerEventProcessed done = new PlayerActionPlayerEventProcessed(player, player.GetNextPlayerEvent());
			done.MarkAsAuthorized(player);
			done.DoAction(game, false);
			Assert.IsType<PlayerEventXpReward>(player.GetNextPlayerEvent());
		}

		// The hills (a map played after the required ones), edited in the in-world editor (its world saved with the map):
		// beside the palace, an ice totem that wants water, linked to the boss's fortress, and an ant's house with a road
		// between two ponds (so that the ant takes water first, whatever the world grows) to the totem; saved and promoted
		// to live. In a player's world on it the ant carries water to the totem, which defeats the fortress: the Victory
		// window opens, its Watch (on a map not required) replays the world's end, then goes on to the royal report as Done does.
		[Fact]
		public void FortressIsDefeatedWhenTheAntsFeedItsTotem()
		{
			CommitMapAs("map_hills", true);
			LaunchMapWorldAsOwner();
			ClearAllHarvestables();
			// On the screen's side away from the editor's menu.
			ClickUntil("Placement", "gui: Selected: ");
			PlaceFedTotem("Pond", "good_water", 13, 18, "Boss_0");
			SaveAndPromoteToLive("map_hills");

			StartHillsWorldAsNewPlayer();
			Until("window Victory");
			Assert.Contains("text Victory/Subtitle: you defeated Random Henchman", Program.Screen());
			Do("press Victory/WatchButton");
			Until(() => Globals.GameInstance.GameProcessing.IsReplay());
			// The world, saved with its rewards as it ended, gives them: the report's Continue (no required map is left to go
			// on to) leads back to the main menu once the world is left.
			Until("button RoyalReport/ContinueButton: Exit Game");
			Do("press RoyalReport/ContinueButton");
			Until("Caption: leave forever?");
			Do("press TwoButtonMessageBoxPrefab(Clone)/Back");
			Until("window MainMenu (MainMenu)");
		}

		// As the Victory's map, with a miniboss given to the boss and the map's world made anew (the editor's Regen): two
		// totems beside the palace, one fed water and one wood as the Victory's, linked to the miniboss's ice fort by the
		// tag of its location. In the player's world the ants feed both, which defeats the fort: its loot's notice opens, and
		// its Done gives the player the gold.
		[Fact]
		public void MinibossFortIsDefeatedWhenTheAntsFeedItsTotems()
		{
			CommitMapAs("map_meadow", true);
			LaunchMapWorldAsOwner();
			RegenWithAMiniboss();
			// The Regen's world is a new game, which no editor owns yet.
			TakeOwnership();
			ClearAllHarvestables();
			// The tag the Regen gave the fort's location (MapTagManager.AddAutoTaggedLoc).
			WorldLoc fort = Globals.GameInstance.Game.WorldObjectsMgr.AllWorldObjects.Find(wo => wo is WOIceFort).Loc;
			string fortTag = "Loc_" + fort.X + "_" + fort.Y;
			ClickUntil("Placement", "gui: Selected: ");
			PlaceFedTotem("Pond", "good_water", 13, 18, fortTag);
			PlaceFedTotem("Tree", "good_wood", 13, 7, fortTag);
			SaveAndPromoteToLive("map_meadow");

			StartAsNewPlayer();
			Until("Name: Prince ");
			Do("press MainMenu/Princes/NewGamePanelPrefab(Clone)/ActionButton");
			Until("Caption: Snowman defeated!");
			Do("press MessageBoxPrefab(Clone)/Back");
			// The snowman's loot is its gold (Config.xml): the notice shows no other.
			Until("text BossLootNotice/SlotTitle0: 50 Gold");
			int gold = Globals.GameInstance.LocalPlayer.CurrencySetPlayer.ActualGold;
			Do("press BossLootNotice/DoneButton");
			Until(() => Globals.GameInstance.LocalPlayer.GetNextPlayerEvent() == null);
			Assert.DoesNotContain("window BossLootNotice", Program.Screen());
			// Its gold reaches the player (the server's goal-rewarded hook).
			Until(() => Globals.GameInstance.LocalPlayer.CurrencySetPlayer.ActualGold == gold + 50);
		}

		// A message given to a sign post in the in-world editor's Selection mode (shown on mouseover, the type a message
		// first has), saved and promoted to live: in a player's world on the map it shows over the sign post while the mouse
		// is on it, and goes when the mouse leaves.
		[Fact]
		public void SignPostMessageShowsOnMouseover()
		{
			CommitMapAs("map_meadow", true);
			LaunchMapWorldAsOwner();
			ClearAllHarvestables();
			ClickUntil("Placement", "gui: Selected: ");
			Place("Sign Post", 17, 10);
			Do("click gui Selection", "frames 1", "click world 17.5 10.5");
			ClickUntil("[ ] Use Dialogs", "gui: [x] ShowOnMouseover");
			ClickUntil("Add", "gui: New Message");
			TypeAfter("New Message", 0, new string('\b', 11) + "Ferry to the east.");
			SaveAndPromoteToLive("map_meadow");

			StartAsNewPlayer();
			Until("Name: Prince ");
			Do("press MainMenu/Princes/NewGamePanelPrefab(Clone)/ActionButton");
			Until("window Game (GameUI)");
			// The camera comes on the palace, which the sign post is beside, before the mouse goes on the sign post.
			Until(CameraOn(Globals.GameInstance.LocalPlayer.GetBaseLoc(Globals.GameInstance.Game)));
			Assert.Contains("wo_signpost at 17,10", Program.Screen());
			Assert.DoesNotContain("Ferry to the east.", Program.Screen());
			Do("mouse world 17.5 10.5");
			Until("text DialogPrefab(Clone)/DialogGO/DialogText: Ferry to the east.");
			Do("mouse world 24.5 14.5", "frames 1");
			Assert.DoesNotContain("Ferry to the east.", Program.Screen());
		}
	}
}
