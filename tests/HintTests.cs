using System;
using LanleVoHost;
using UnityEngine;

namespace LanleVo.Tests
{
	using Xunit;
	using Assert = Xunit.Assert;

	// The hints and goals of a world whose map shows hints (Config.xml's map_meadow), as the player meets them: the
	// client started Standalone as the host starts it, a world launched from the main menu and built on by clicks.
	[Collection("Engine")]
	public class HintTests : IDisposable
	{
		public void Dispose()
		{
			SceneBuilder.Quit();
		}

		private static void Until(string text)
		{
			for (int frame = 0; frame < 600 && !Program.Screen().Contains(text); frame++)
				Program.Frames(1);
			Assert.Contains(text, Program.Screen());
		}

		// The goal panel shows the config's first goal, and a hint of the config (its display style the default) its prompt
		// over the resource entry it is about; roads placed from the resources panel complete the goal (kept in the player's
		// tutorial state) and the panel moves on to the next goal.
		[Fact]
		public void GoalPanelShowsTheGoalsAsTheyAreMet()
		{
			Program.Start(true);
			Until("Name: Prince ");
			Assert.True(Program.Run("press MainMenu/Princes/NewGamePanelPrefab(Clone)/ActionButton"));
			Until("text Game/HintGoalDisplay/GoalText: Place 5 roads");
			Assert.True(Globals.GameInstance.HintMgr.IsActive);
			Until("text HintPromptPrefab(Clone)/LargeText: ");
			Assert.Matches(@"text Game/ResourcePanel/ResourceEntryPrefab\(Clone\)/HintPromptPrefab\(Clone\)/LargeText: (Ant houses|Roads|Shops|Fire towers)\n", Program.Screen());
			ResourceButton road = Array.Find(GameObject.Find("Game/ResourcePanel").GetComponentsInChildren<ResourceButton>(false), entry => entry.resource == "wo_road");
			for (int placed = 0; placed < 5; placed++)
			{
				UIManager.instance.Press(road.GetComponent<UIRadioBtn>());
				Assert.True(Program.Run("click world free"));
				Program.Frames(5);
			}
			Until("text Game/HintGoalDisplay/GoalText: Place 2 ant houses");
			Assert.Equal(1, Globals.ConnectionMgr.GetPlayerOptionTutorialState("PlaceRoadmap_meadow"));
		}
	}
}
