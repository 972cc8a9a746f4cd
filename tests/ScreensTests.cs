using System;
using LanleVoHost;
using UnityEngine;

namespace LanleVo.Tests
{
	using Xunit;
	using Assert = Xunit.Assert;

	// The in-world screens as the player reaches them: a Standalone world launched from the main menu, then the
	// Game window's and the nav panel's controls pressed by their paths.
	[Collection("Engine")]
	public class ScreensTests : IDisposable
	{
		public ScreensTests(OnlineTests.ServiceFixture fixture)
		{
			Environment.SetEnvironmentVariable("PLAYERIO_URL", fixture.Url);
		}

		public void Dispose()
		{
			SceneBuilder.Quit();
		}

		// Shared with the other in-world tests (using static).
		internal static void StartWorld(bool standalone = true)
		{
			// A test before may have left its objects in the engine (StandaloneTests runs the game without the scene).
			SceneBuilder.Quit();
			PlayerPrefs.SetString("LastLoginEmail", string.Empty);
			Program.Start(standalone);
			Until("Name: Prince ");
			Do("press MainMenu/Princes/NewGamePanelPrefab(Clone)/ActionButton");
			Until("window Game (GameUI)");
		}

		// Runs frames until the screen shows the text.
		internal static void Until(string text)
		{
			Until(() => Program.Screen().Contains(text));
		}

		internal static void Until(Func<bool> done)
		{
			for (int frame = 0; frame < 900 && !done(); frame++)
				Program.Frames(1);
			Assert.True(done(), Program.Screen());
		}

		// Whether the game's camera looks at the place (within two tiles).
		internal static Func<bool> CameraOn(LanleVo.Simulation.WorldLoc place)
		{
			return () =>
			{
				LanleVo.Simulation.WorldLoc center = Globals.GameInstance.CameraController.ScreenCenter();
				return Math.Abs(center.X - place.X) < 2 && Math.Abs(center.Y - place.Y) < 2;
			};
		}

		internal static void Do(params string[] commands)
		{
			foreach (string command in commands)
				Assert.True(Program.Run(command));
		}

		// The options in a world turn the sound off, and their copy puts the world's observer link on the clipboard.
		[Fact]
		public void OptionsTabTurnsSoundOffInAWorld()
		{
			StartWorld();
			Do("press Globals/NavPanel/NavPanelTab/Options");
			Until("text OptionsWin/SoundText: Sound: On");
			Do("press OptionsWin/SoundCheckbox", "frames 2");
			Assert.Contains("text OptionsWin/SoundText: Sound: Off", Program.Screen());
			Do("press OptionsWin/CopyGameButton");
			Until("text MessageBoxPrefab(Clone)/Caption: Observer link created");
			Assert.Contains("clipboard: http://observe.example/index.html?observe=" + Globals.GameInstance.Game.GameDescription.GameID + "&player=1&x=", Program.Screen());
			Do("press MessageBoxPrefab(Clone)/Back", "press OptionsWin/OKButton", "frames 2");
			Assert.DoesNotContain("window OptionsWin", Program.Screen());
		}

		[Fact]
		public void AchievementsOpenAndClose()
		{
			StartWorld();
			Do("press Globals/NavPanel/AchievementsButton");
			Until("window Achievements (AchievementPanel)");
			Do("press Achievements/DoneButton", "frames 2");
			Assert.DoesNotContain("window Achievements", Program.Screen());
		}

		// The home tab asks whether to leave the world; its exit goes back to the lobby.
		[Fact]
		public void HomeTabLeavesTheWorldForTheLobby()
		{
			StartWorld();
			Do("press Globals/NavPanel/NavPanelTab/Home");
			Until("window ExitGameWin (ExitGameWin)");
			Do("press ExitGameWin/ExitButton");
			Until("Return to lobby?");
			Do("press TwoButtonMessageBoxPrefab(Clone)/Back");
			Until("window MainMenu (MainMenu)");
			Assert.DoesNotContain("window ExitGameWin", Program.Screen());
		}

		[Fact]
		public void StoreOpensFromTheGameWindowAndCloses()
		{
			StartWorld();
			Do("press Game/StoreButton");
			Until("window Store (Store)");
			Do("press Store/DoneButton", "frames 2");
			Assert.DoesNotContain("window Store", Program.Screen());
		}

		[Fact]
		public void ChatLineTypedInTheChatWindowShowsInIt()
		{
			StartWorld();
			Do("press Globals/NavPanel/NavPanelTab/Chat");
			Until("text Game/GlobalChatPrefab(Clone)/ScrollList/ChatNamePrototype(Clone)/Text: Standalone:");
			Do("type Game/GlobalChatPrefab(Clone)/TextEntryArea Hello kingdom", "key Return");
			Until("text Game/GlobalChatPrefab(Clone)/ScrollList/ChatTextPrototype(Clone)/Text: Hello kingdom");
			// Its send button sends the line as Return does.
			Do("type Game/GlobalChatPrefab(Clone)/TextEntryArea Goodbye kingdom", "press Game/GlobalChatPrefab(Clone)/SendButton");
			Until("text Game/GlobalChatPrefab(Clone)/ScrollList/ChatTextPrototype(Clone)/Text: Goodbye kingdom");
		}

		[Fact]
		public void ChartTabShowsTheRoyalReportOfThePrince()
		{
			StartWorld();
			Do("press Globals/NavPanel/NavPanelTab/Chart");
			Until("text RoyalReport/PrinceLevelBar/Text: 0 of 100 xp");
			Assert.Contains("text RoyalReport/PrinceLevel: Level 1", Program.Screen());
			Do("press RoyalReport/HideButton", "frames 2");
			Assert.DoesNotContain("window RoyalReport", Program.Screen());
		}

		[Fact]
		public void CourtListsThePrincesRecipesWithTheirCrafters()
		{
			StartWorld();
			Do("press Game/RecipediaButton");
			Until("text Court/ScrollList/EntryPrefab(Clone)/DescLabel: Berry Juice (Level 0)");
			Assert.Contains("text Court/Title: Prince Standalone's Court", Program.Screen());
			Assert.Contains("text Court/ScrollList/EntryPrefab(Clone)/GoldValueLabel: 30 gold", Program.Screen());
			Do("press Court/HideButton", "frames 2");
			Assert.DoesNotContain("window Court", Program.Screen());
		}

		[Fact]
		public void VaultTabShowsThePrincesPlansAndSendsAGuestToRegisterForASlot()
		{
			StartWorld();
			Do("press Game/VaultButton");
			Until("toggle Court/UiParent/VaultPrefab(Clone)/PrinceInventory/Back2/BookPrototype(Clone): wo_blank_recipe_altar");
			Assert.Contains("text Court/UiParent/VaultPrefab(Clone)/PlayerName: Standalone", Program.Screen());
			Assert.Contains("button Court/UiParent/VaultPrefab(Clone)/ActionButton: Ship to World", Program.Screen());
			Do("press Court/UiParent/VaultPrefab(Clone)/PrinceInventory/BuySlotButton");
			Until("text Register/Subtitle: to buy additional inventory space");
		}

		// Standalone has no vault to overflow (VaultTests has loot mark a prince online); the court's own switch stands for
		// it, as its comment says.
		[Fact]
		public void ForcedVaultOverflowHoldsTheCourtOpenAfterTheIntro()
		{
			Court.FORCE_OVERFLOW_UI = true;
			try
			{
				StartWorld();
				Until("text Court/InventoryOverflowDirections: Train, ship items, or buy slots to free space before you play");
				Assert.Contains("text Court/MiddleButtonSpriteText: Sell / Discard Items", Program.Screen());
			}
			finally
			{
				Court.FORCE_OVERFLOW_UI = false;
			}
		}
	}
}
