using System;
using System.Collections.Generic;
using LanleVo.Simulation;
using LanleVoHost;
using UnityEngine;

namespace LanleVo.Tests
{
	using Xunit;
	using static ScreensTests;
	using Assert = Xunit.Assert;

	// The jobs of a player in a world: a Standalone world launched from the main menu as the player does, then the
	// Game window's controls, the mouse at world points and the keys, through the host's commands.
	[Collection("Engine")]
	public class PlayTests : IDisposable
	{
		public PlayTests(OnlineTests.ServiceFixture fixture)
		{
		}

		public void Dispose()
		{
			SceneBuilder.Quit();
		}

		private static void StartWorld()
		{
			// A test before may have left its client running.
			if (GameObject.Find("Globals") != null)
				SceneBuilder.Quit();
			Program.Start(true);
			Until("NewGamePanelPrefab(Clone)/Name: Prince ");
			Do("press MainMenu/Princes/NewGamePanelPrefab(Clone)/ActionButton");
			Until("radio Game/ResourcePanel/ResourceEntryPrefab(Clone): wo_house [False]");
			Until(() => Globals.GameInstance.IntroCompleted);
			// The camera glides onto the palace.
			Do("frames 60");
		}

		// The HUD shows the player's gold, income and rank, and the resources to place; the transfer station (the fifth)
		// picked by the Standalone player, a guest, asks it to register.
		[Fact]
		public void GameWindowShowsGoldIncomeAndResources()
		{
			StartWorld();
			string screen = Program.Screen();
			Assert.Contains("text Game/CurrencyPanel/GoldLabel: 200,000", screen);
			Assert.Contains("text Game/ScoreArea/Label: Current Haul (", screen);
			Assert.Contains("text Game/ScoreArea/Bar/Text: 0", screen);
			Assert.Contains("radio Game/ResourcePanel/ResourceEntryPrefab(Clone): wo_road [False]", screen);
			Do("press Game/ResourcePanel/ResourceEntryPrefab(Clone) 5");
			Until("text TwoButtonMessageBoxPrefab(Clone)/Caption: you must register");
		}

		// A house placed with a left click, turned by a left click on it, picked up (its price given back) by a right click.
		[Fact]
		public void HouseIsPlacedTurnedAndPickedUpWithTheMouse()
		{
			StartWorld();
			Do("press Game/ResourcePanel/ResourceEntryPrefab(Clone)", "click world free");
			Until("GoldLabel: 199,950");
			LanleVo.Simulation.WorldObject house = Globals.GameInstance.Game.WorldObjectsMgr.AllWorldObjects.Find(wo => wo.WODesc.Key == "wo_house");
			string at = (house.Loc.X + 0.5f) + " " + (house.Loc.Y + 0.5f);
			Do("click world " + at);
			Until("wo_house at " + house.Loc.X + "," + house.Loc.Y + " turned ");
			Do("rightclick world " + at);
			Until("GoldLabel: 200,000");
			Until(() => !Program.Screen().Contains(" wo_house at "));
		}

		// The mouse resting on the player's palace shows its tooltip.
		[Fact]
		public void PalaceShowsItsTooltip()
		{
			StartWorld();
			LanleVo.Simulation.WorldLoc palace = Globals.GameInstance.LocalPlayer.GetBaseLoc(Globals.GameInstance.Game);
			Do("mouse world " + (palace.X + 0.5f) + " " + (palace.Y + 0.5f));
			Until("text tooltip/SpriteText: Your castle.  Contributing 0 coins per lanlevo.");
		}

		// Shift+Alt+0 looks at the world's corner; Space brings the camera back on the player's palace (the HUD's offsets shift it a little).
		[Fact]
		public void SpaceFocusesTheCameraOnThePalace()
		{
			StartWorld();
			LanleVo.Simulation.WorldLoc palace = Globals.GameInstance.LocalPlayer.GetBaseLoc(Globals.GameInstance.Game);
			Func<bool> onPalace = CameraOn(palace);
			Assert.True(onPalace(), Program.Screen());
			Do("key LeftShift+LeftAlt+Alpha0");
			Until(() => !onPalace());
			Do("key Space");
			Until(onPalace);
		}

		// Shift+Alt+D opens the debug settings (the Standalone player is an admin); a setting ticked there shows on the overlay.
		[Fact]
		public void DebugSettingsOpenAndTheOverlayShowsATickedSetting()
		{
			StartWorld();
			Do("key LeftShift+LeftAlt+D");
			Until("gui: [x] Standalone");
			Assert.Contains("gui: [ ] ShowCycleCounter", Program.Screen());
			Globals.DebugMgr.Set("ShowCycleCounter", true);
			Until("gui: Cycle: ");
			Globals.DebugMgr.Set("ShowCycleCounter", false);
		}

		// An admin's cheat keys: Shift+Alt+M gives gold through the server; F2, Shift+Alt+P and Shift+Alt+V capture.
		[Fact]
		public void CheatKeyGivesGoldAndCaptureKeysCapture()
		{
			StartWorld();
			Assert.True(Globals.CheatsEnabled);
			Do("key LeftShift+LeftAlt+M");
			Until("GoldLabel: 300,000");
			MovieCaptureGUI capture = GameObject.Find("UI/Clear Camera").GetComponent<MovieCaptureGUI>();
			bool shown = capture._showUI;
			Do("key F2");
			Assert.NotEqual(shown, capture._showUI);
			Application.ExternalRequests.Clear();
			Do("key LeftShift+LeftAlt+P", "key LeftShift+LeftAlt+V");
			Assert.Contains(Application.ExternalRequests, request => request.StartsWith("CaptureScreenshot: ScreenCapture"));
			Assert.NotNull(GameObject.Find("VideoCapture"));
		}

		// The server does a client's action for the client's own seat only: sent in one message, the player's gold is set and
		// the other palace's seat keeps its own.
		[Fact]
		public void ActionForAnotherSeatIsRefused()
		{
			StartWorld();
			Player other = Globals.GameInstance.Game.GetPlayerByIndex(2);
			int otherGold = other.CurrencySetPlayer.GetGold();
			PlayerActionTutorialCommand own = new PlayerActionTutorialCommand(Globals.GameInstance.LocalPlayer, CommandType.SetGold);
			own.AddParam("1234");
			PlayerActionTutorialCommand foreign = new PlayerActionTutorialCommand(other, CommandType.SetGold);
			foreign.AddParam("7");
			Globals.GameInstance.SendServerRequest(new SRSPlayerAction(new List<PlayerAction> { foreign, own }));
			Until("GoldLabel: 1,234");
			Assert.Equal(otherGold, other.CurrencySetPlayer.GetGold());
		}
	}
}
