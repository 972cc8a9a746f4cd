using System;
using System.Globalization;
using System.IO;
using LanleVo.Simulation;
using LanleVoHost;
using Xunit;

namespace LanleVo.Tests
{
	using static ScreensTests;
	// Assembly-CSharp has an Assert of its own in the global namespace.
	using Assert = Xunit.Assert;

	// The client started as the host starts it (the same scene) runs until the main menu shows the player's princes.
	[Collection("Engine")]
	public class HostTests
	{
		private readonly OnlineTests.ServiceFixture _service;

		public HostTests(OnlineTests.ServiceFixture fixture)
		{
			_service = fixture;
		}

		private static bool PrincesShown()
		{
			return Program.Screen().Contains("NewGamePanelPrefab(Clone)/Name: Prince ");
		}

		private static void StartUntilMainMenu(bool standalone)
		{
			Program.Start(standalone);
			try
			{
				for (int frame = 0; frame < 600 && !PrincesShown(); frame++)
					Program.Frames(1);
				Assert.True(PrincesShown(), Program.Screen());
			}
			finally
			{
				SceneBuilder.Quit();
			}
		}

		[Fact]
		public void StandaloneShowsMainMenu()
		{
			StartUntilMainMenu(true);
		}

		private static void RunUntil(Func<bool> done)
		{
			for (int frame = 0; frame < 900 && !done(); frame++)
				Program.Frames(1);
			Assert.True(done(), Program.Screen());
		}

		// The world's ant house of the local player, if it stands.
		private static WorldObject House(Game game)
		{
			return game.WorldObjectsMgr.AllWorldObjects.Find(wo => wo.WODesc.Key == "wo_house" && !wo.IsGhost && wo.PlayerIndex == Globals.GameInstance.LocalPlayer.PlayerIndex);
		}

		// Whether a road stands in the world (one picked up stays, dying, a moment).
		private static bool Road(Game game)
		{
			return game.WorldObjectsMgr.AllWorldObjects.Exists(wo => wo.WODesc.Key == "wo_road");
		}

		// As host/scripts/standalone-build.txt does: the first prince's new world, and the ant house (the resources panel's first)
		// clicked onto the free tile nearest the palace.
		private static void PlaceAHouseInANewWorld()
		{
			RunUntil(PrincesShown);
			Program.Run("press MainMenu/Princes/NewGamePanelPrefab(Clone)/ActionButton");
			RunUntil(() => Program.Screen().Contains("radio Game/ResourcePanel/ResourceEntryPrefab(Clone): wo_house [False]"));
			Program.Run("press Game/ResourcePanel/ResourceEntryPrefab(Clone)");
			Program.Run("click world free");
		}

		// As host/scripts/standalone-build.txt does: a new world launched from the main menu shows the Game window; a
		// building picked on its resources panel and clicked onto the world stands in the client's world and its server's.
		[Fact]
		public void StandaloneWorldTakesABuildingPlacedFromTheGameWindow()
		{
			Program.Start(true);
			try
			{
				PlaceAHouseInANewWorld();
				Game server = null;
				RunUntil(() =>
				{
					Globals.GameInstance.Connection.SaveForStandalone("HostTestWorld");
					server = LanleVoGameServer.LoadGame(File.ReadAllBytes(Path.Combine("Saves", "HostTestWorld.sav")));
					return House(server) != null;
				});
				Assert.Equal(House(server).Loc, House(Globals.GameInstance.Game).Loc);
			}
			finally
			{
				SceneBuilder.Quit();
			}
		}

		// The world left for the lobby is saved as "SaveGame"; the next prince's panel (Princess, prince 0's seat in the
		// game "SaveGame") opens it with the building placed.
		[Fact]
		public void StandaloneWorldLeftIsResumedByTheNextPrince()
		{
			Program.Start(true);
			try
			{
				PlaceAHouseInANewWorld();
				// The client sends its actions to the server at most 0.75 s (game time) after they are made.
				Program.Run("frames 30");
				WorldLoc house = House(Globals.GameInstance.Game).Loc;
				OwnPlayerTests.LeaveTheWorldForTheLobby();
				Program.Run("press MainMenu/Princes/InGamePanelPrefab(Clone)/ActionButton");
				RunUntil(() => Program.Screen().Contains("window Game (GameUI)"));
				Assert.Equal(house, House(Globals.GameInstance.Game).Loc);
			}
			finally
			{
				SceneBuilder.Quit();
			}
		}

		// The palace's prompt saves the layout (Save, then Recover and Clear offered); the house picked up (a right click) and a
		// road placed, Recover, its box confirmed, puts the house back and takes the road up, in the client's world and its
		// server's; Clear, confirmed, empties the snapshot and Save is offered again.
		[Fact]
		public void StandalonePalaceSnapshotRecoversTheLayoutSaved()
		{
			Program.Start(true);
			try
			{
				PlaceAHouseInANewWorld();
				RunUntil(() => House(Globals.GameInstance.Game) != null);
				WorldLoc house = House(Globals.GameInstance.Game).Loc;
				WorldLoc palace = Globals.GameInstance.Game.WorldObjectsMgr.AllWorldObjects.Find(wo => wo is WOSellStore && wo.PlayerIndex == Globals.GameInstance.LocalPlayer.PlayerIndex).Loc;
				string clickPalace = string.Format(CultureInfo.InvariantCulture, "click world {0} {1}", palace.X, palace.Y);
				Do(clickPalace);
				Until("button PalacePromptPrefab(Clone)/RecoverButton (disabled)");
				Do("press PalacePromptPrefab(Clone)/SaveButton");
				Until("button PalacePromptPrefab(Clone)/SaveButton (disabled)");
				Do("press PalacePromptPrefab(Clone)/CancelButton", string.Format(CultureInfo.InvariantCulture, "rightclick world {0} {1}", house.X + 0.5f, house.Y + 0.5f));
				Until(() => House(Globals.GameInstance.Game) == null);
				Do("key Alpha2", "click world free");
				Until(() => Road(Globals.GameInstance.Game));
				Do(clickPalace, "press PalacePromptPrefab(Clone)/RecoverButton");
				Until("Caption: Recover snapshot?");
				Do("press TwoButtonMessageBoxPrefab(Clone)/Back");
				Game server = null;
				Until(() =>
				{
					Globals.GameInstance.Connection.SaveForStandalone("HostTestWorld");
					server = LanleVoGameServer.LoadGame(File.ReadAllBytes(Path.Combine("Saves", "HostTestWorld.sav")));
					return House(server) != null && !Road(server) && House(Globals.GameInstance.Game) != null && !Road(Globals.GameInstance.Game);
				});
				Assert.Equal(house, House(server).Loc);
				Assert.Equal(house, House(Globals.GameInstance.Game).Loc);

				Do("press PalacePromptPrefab(Clone)/ClearButton");
				Until("Caption: Clear snapshot?");
				Do("press TwoButtonMessageBoxPrefab(Clone)/Back");
				Until("button PalacePromptPrefab(Clone)/ClearButton (disabled)");
			}
			finally
			{
				SceneBuilder.Quit();
			}
		}

		// With no save, the next prince's panel ends on the game's failure to make the world.
		[Fact]
		public void StandaloneNextPrinceWithoutASaveFails()
		{
			if (File.Exists(Path.Combine("Saves", "SaveGame.sav")))
				File.Delete(Path.Combine("Saves", "SaveGame.sav"));
			Program.Start(true);
			try
			{
				RunUntil(PrincesShown);
				Program.Run("press MainMenu/Princes/InGamePanelPrefab(Clone)/ActionButton");
				RunUntil(() => Program.Screen().Contains("The world could not be made."));
			}
			finally
			{
				SceneBuilder.Quit();
			}
		}

		// The princes' ids are made anew at each start: the world saved as the game quits is resumed after a restart in its
		// other seat (where roads are placed on the free tiles nearest its palace), and after the next restart, its seats all
		// taken, the join is refused with the server's answer.
		[Fact]
		public void StandaloneWorldWithItsSeatsTakenIsRefused()
		{
			try
			{
				for (int start = 0; start < 3; start++)
				{
					SceneBuilder.Quit();
					Program.Start(true);
					RunUntil(PrincesShown);
					Program.Run("press MainMenu/Princes/" + (start == 0 ? "NewGamePanelPrefab" : "InGamePanelPrefab") + "(Clone)/ActionButton");
					RunUntil(() => Program.Screen().Contains(start < 2 ? "window Game (GameUI)" : "Body: Could not join the world: GameIsFull"));
					if (start != 1)
						continue;
					// The other seat's palace is by the map's edge: the free tiles nearest it that roads take lie across the
					// edge too, and the host clicks them there; its print counts the world's cycles.
					RunUntil(CameraOn(Globals.GameInstance.LocalPlayer.GetBaseLoc(Globals.GameInstance.Game)));
					Program.Run("key Alpha2");
					for (int road = 1; road <= 5; road++)
					{
						Program.Run("click world free");
						RunUntil(() => Globals.GameInstance.Game.WorldObjectsMgr.AllWorldObjects.FindAll(wo => wo.WODesc.Key == "wo_road" && !wo.IsGhost).Count == road);
					}
					Assert.DoesNotContain(", cycle 0,", Program.Screen());
				}
			}
			finally
			{
				SceneBuilder.Quit();
			}
		}

		[Fact]
		public void OnlineShowsMainMenuAsGuest()
		{
			Environment.SetEnvironmentVariable("PLAYERIO_URL", _service.Url);
			StartUntilMainMenu(false);
		}
	}
}
