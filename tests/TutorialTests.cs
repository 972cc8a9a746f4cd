using System;
using LanleVoHost;

namespace LanleVo.Tests
{
	using Xunit;
	using Assert = Xunit.Assert;

	// The tutorial, the hints and the goals as the player meets them: the client started Standalone as the host starts
	// it, the tutorial launched from its panel on the main menu and played by clicks on the world.
	[Collection("Engine")]
	public class TutorialTests : IDisposable
	{
		public void Dispose()
		{
			SceneBuilder.Quit();
		}

		// Runs frames until the screen shows the text.
		private static void Until(string text)
		{
			for (int frame = 0; frame < 600 && !Program.Screen().Contains(text); frame++)
				Program.Frames(1);
			Assert.Contains(text, Program.Screen());
		}

		private static void LaunchTutorial()
		{
			Program.Start(true);
			Until("Name: Prince ");
			Assert.True(Program.Run("press MainMenu/Princes/TutorialPanelPrefab(Clone)/ActionButton"));
			Until("LargeText: Welcome to your kingdom!");
		}

		// The tutorial's panel starts a world of its own, with no server, that the tutorial's script runs in.
		[Fact]
		public void TutorialPanelLaunchesTheTutorial()
		{
			LaunchTutorial();
			Assert.Contains("window Game (GameUI)", Program.Screen());
			Assert.True(Globals.GameInstance.IsTutorial);
			Assert.True(Globals.GameInstance.Game.IsTutorial);
			Assert.Equal("TutorialMgr", Globals.GameInstance.ActiveTutorialMgr.name);
		}

		// The script's prompt goes on a click; it waits until a house is placed, ends its section (kept in the player's
		// tutorial state) and, finished, goes back to the main menu.
		[Fact]
		public void TutorialScriptRunsToTheMainMenu()
		{
			LaunchTutorial();
			Assert.Contains("BigText: The basics", Program.Screen());
			Assert.True(Program.Run("click world 12 12"));
			Until("BigText: Build a house");
			Assert.Equal(0, Globals.ConnectionMgr.GetPlayerOptionTutorialState("TutorialSection_Basics"));
			Assert.True(Program.Run("press Game/ResourcePanel/ResourceEntryPrefab(Clone)"));
			Assert.True(Program.Run("click world free"));
			Until("window MainMenu");
			Assert.Equal(1, Globals.ConnectionMgr.GetPlayerOptionTutorialState("TutorialSection_Basics"));
		}
	}
}
