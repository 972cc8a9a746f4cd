using System;
using System.Globalization;
using System.IO;
using LanleVo.Simulation;
using LanleVoHost;
using UnityEngine;

namespace LanleVo.Tests
{
	using Xunit;
	using static ScreensTests;
	using Assert = Xunit.Assert;

	// A recipe altar (a shop) in a Standalone world launched from the main menu: placed from the resources panel, its recipe
	// chosen in the court, changed again through the prompt the placed altar opens, and turned and picked up through it.
	[Collection("Engine")]
	public class AltarTests : IDisposable
	{
		public AltarTests(OnlineTests.ServiceFixture fixture)
		{
			Environment.SetEnvironmentVariable("PLAYERIO_URL", fixture.Url);
		}

		public void Dispose()
		{
			SceneBuilder.Quit();
		}

		// The local player's altar in the game, if it stands.
		private static WORecipeAltar Altar(Game game)
		{
			return game.WorldObjectsMgr.AllWorldObjects.Find(wo => wo is WORecipeAltar && !wo.IsGhost && wo.PlayerIndex == Globals.GameInstance.LocalPlayer.PlayerIndex) as WORecipeAltar;
		}

		private static void Start(bool standalone)
		{
			SceneBuilder.Quit();
			PlayerPrefs.SetString("LastLoginEmail", string.Empty);
			Program.Start(standalone);
			Until(() => Program.Screen().Contains("Name: Prince "));
		}

		// A blank altar clicked opens the court to pick its recipe; once set, a click opens the altar's prompt, whose change
		// recipe button shows the court again on the altar's crafter, ready to pick; its rotate and pickup buttons act on the altar.
		[Fact]
		public void PlacedAltarTakesItsRecipeFromTheCourtAndOpensItsPrompt()
		{
			Start(true);
			Do("press MainMenu/Princes/NewGamePanelPrefab(Clone)/ActionButton");
			Until(() => Program.Screen().Contains("radio Game/ResourcePanel/ResourceEntryPrefab(Clone): wo_blank_recipe_altar [False]"));
			Do("key Alpha3", "click world free");
			Until(() => Altar(Globals.GameInstance.Game) != null);
			WorldLoc loc = Altar(Globals.GameInstance.Game).Loc;
			string click = string.Format(CultureInfo.InvariantCulture, "click world {0} {1}", loc.X + 0.5f, loc.Y + 0.5f);
			Do(click);
			Until(() => Program.Screen().Contains("text Court/ScrollList/EntryPrefab(Clone)/DescLabel: Berry Juice (Level 0)"));
			Do("press Court/ScrollList/EntryPrefab(Clone)/SetRecipeButton");
			Game server = null;
			Until(() =>
			{
				Globals.GameInstance.Connection.SaveForStandalone("AltarTestWorld");
				server = LanleVoGameServer.LoadGame(File.ReadAllBytes(Path.Combine("Saves", "AltarTestWorld.sav")));
				return Altar(server).HasValidRecipe();
			});
			Assert.Equal("good_juice", Altar(server).GetOutputGoodKey());
			Assert.Contains(" making good_juice level 0", Program.Screen());
			Assert.DoesNotContain("window Court", Program.Screen());

			Do(click);
			Until(() => Program.Screen().Contains("button RecipeAltarPromptPrefab(Clone)/ChangeRecipeButton"));
			Do("press RecipeAltarPromptPrefab(Clone)/ChangeRecipeButton");
			Until(() => Program.Screen().Contains("text Court/TitleLabel: Mrs. Berry Juice"));
			Assert.Contains("button Court/SetRecipeButton", Program.Screen());
			Assert.DoesNotContain("prompt RecipeAltarPromptPrefab(Clone)", Program.Screen());
			// The court's list button goes back from the crafter's page to the list.
			Do("press Court/ListButton");
			Until(() => Program.Screen().Contains("text Court/ScrollList/EntryPrefab(Clone)/DescLabel: Berry Juice (Level 0)"));

			// The prompt's rotate button turns the altar; its pickup button takes it up, to be placed again.
			Do("press Court/HideButton", "frames 2", click);
			Until(() => Program.Screen().Contains("button RecipeAltarPromptPrefab(Clone)/RotateButton"));
			int rotation = Altar(Globals.GameInstance.Game).Rotation;
			Do("press RecipeAltarPromptPrefab(Clone)/RotateButton");
			Until(() => Altar(Globals.GameInstance.Game).Rotation != rotation);
			Do("press RecipeAltarPromptPrefab(Clone)/PickupButton");
			Until(() => Altar(Globals.GameInstance.Game) == null);
		}
	}
}
