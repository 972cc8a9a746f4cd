using System;
using LanleVoHost;

namespace LanleVo.Tests
{
	using Xunit;
	using static ScreensTests;
	using Assert = Xunit.Assert;

	// Online, with a player of the test's own (so that the shared guest's princes stay free for the other tests): a world
	// resumed from the prince's panel in the main menu, observed from its link, and the nav panel's Help tab reading the help
	// from the service.
	[Collection("Engine")]
	public class ResumeTests : OwnPlayerTests
	{
		public ResumeTests(OnlineTests.ServiceFixture fixture) : base(fixture)
		{
		}

		// Starts online, signs up a new player and launches a new world for its first prince from the main menu.
		private static void StartOnlineWorld()
		{
			StartAsNewPlayer();
			Until("Name: Prince ");
			Do("press MainMenu/Princes/NewGamePanelPrefab(Clone)/ActionButton");
			Until("window Game (GameUI)");
		}

		[Fact]
		public void WorldIsResumedFromThePrincesPanel()
		{
			StartOnlineWorld();
			string gameID = Globals.GameInstance.Game.GameDescription.GameID;
			LeaveTheWorldForTheLobby();
			Do("press MainMenu/Princes/InGamePanelPrefab(Clone)/ActionButton");
			Until("window Game (GameUI)");
			Assert.Equal(gameID, Globals.GameInstance.Game.GameDescription.GameID);
		}

		// The world's observer link (Ctrl+C in the world; the screen shows the clipboard), followed once the player has left
		// it as its page does: the client watches the world, as last saved, from an observer server, with no prince and none
		// of a player's buttons; its exit (Escape) leads back to the main menu.
		[Fact]
		public void WorldIsObservedFromItsLink()
		{
			StartOnlineWorld();
			string gameID = Globals.GameInstance.Game.GameDescription.GameID;
			string princeID = Globals.GameInstance.LocalPlayer.PrinceID;
			LanleVo.Simulation.WorldLoc palace = Globals.GameInstance.LocalPlayer.GetBaseLoc(Globals.GameInstance.Game);
			Func<bool> onPalace = CameraOn(palace);
			Until(onPalace);
			Assert.Contains("Game/VaultButton", Program.Screen());
			Do("key LeftControl+C");
			string link = Array.Find(Program.Screen().Split('\n'), line => line.StartsWith("clipboard: ")).Substring("clipboard: ".Length);
			Assert.StartsWith("http://observe.example/index.html?observe=" + gameID + "&player=1&x=", link);
			LeaveTheWorldForTheLobby();
			Do("observe " + link);
			Until("window Game (GameUI)");
			Assert.True(Globals.GameInstance.IsObserver);
			Assert.Equal(gameID, Globals.GameInstance.Game.GameDescription.GameID);
			// The observer watches the player under the player's own prince.
			Assert.Equal(princeID, Globals.GameInstance.LocalPlayer.PrinceID);
			Until(onPalace);
			Assert.DoesNotContain("Game/VaultButton", Program.Screen());
			Do("key Escape", "press ExitGameWin/ExitButton");
			Until("window MainMenu (MainMenu)");
		}

		[Fact]
		public void HelpTabShowsTheHelpContentsOnline()
		{
			StartOnlineWorld();
			Do("press Globals/NavPanel/NavPanelTab/Help");
			// The window shows one page item a frame.
			Until("text Game/HelpPrefab(Clone)/ScrollList/ParagraphPrototype(Clone)/Text: Pick a resource");
			Assert.Contains("text Game/HelpPrefab(Clone)/ScrollList/TitlePrototype(Clone)/Text: LanleVo Help", Program.Screen());
		}
	}
}
