using System;
using LanleVoHost;
using PlayerIOClient;
using UnityEngine;

namespace LanleVo.Tests
{
	using Xunit;
	using static ScreensTests;
	using Assert = Xunit.Assert;

	// A recipe trained in the court's Upgrades tab, online, by a player of the test's own whose stored data (kept by the
	// service) holds what the upgrade needs: a level-two prince with its skill point, and two golden planks popped.
	[Collection("Engine")]
	public class UpgradeTests : OwnPlayerTests
	{
		public UpgradeTests(OnlineTests.ServiceFixture fixture) : base(fixture)
		{
		}

		[Fact]
		public void PlankIsTrainedInTheUpgradesTab()
		{
			StartAsNewPlayer();
			ConnectionMgr connectionMgr = Globals.ConnectionMgr;
			BigDB bigDB = connectionMgr.Client.BigDB;
			string princeID = connectionMgr.PlayerDescription.PrinceDescriptions[0].PrinceID;
			int done = 0;
			PrinceDescription.SetAbsoluteXPForPrince(bigDB, connectionMgr.LibraryConfig, connectionMgr.Client.ErrorLog, princeID, 100,
				set => PrinceDescription.SetSkillPointsForPrince(bigDB, connectionMgr.LibraryConfig, connectionMgr.Client.ErrorLog, princeID, granted => done++));
			StoreGoldenGoods("UpgradeTest", 2, "good_plank", true, () => done++);
			Until(() => done == 3);
			connectionMgr.RefreshPlayerDescription();
			Until("LevelText: 2");
			Do("press MainMenu/Princes/NewGamePanelPrefab(Clone)/ActionButton");
			Until("BossName: Hills");
			Do("press SelectBoss/ScrollList/EntryPrototype(Clone)/Button");
			Until("window Game (GameUI)");
			Do("press Game/RecipediaButton");
			Until("window Court");
			Do("press Court/UpgradesButton");
			Until("text Court/ScrollList/EntryPrefab(Clone)/DescLabel: Plank (Level 0)");
			Do("press Court/ScrollList/EntryPrefab(Clone)/TrainButton");
			Until("Caption: Train Plank?");
			Do("press TwoButtonMessageBoxPrefab(Clone)/Back");
			Until("text Court/ScrollList/EntryPrefab(Clone)/DescLabel: Plank (Level 1)");
			Assert.DoesNotContain("EntryPrefab(Clone)/TrainButton", Program.Screen());
			// The service keeps the trained recipe with the skill point paid, and the golden planks are spent.
			PrinceDescription stored = null;
			PrinceDescription.LoadPrinceDesc(bigDB, princeID, (loaded, error) => stored = loaded);
			Until(() => stored != null && connectionMgr.PlayerGoldenGoodsRewardTable.CalculateNumberPopped("good_plank") == 0);
			Assert.Equal(1, stored.PrinceRecipeLevelInfo.GetCurrentGoodInfo(connectionMgr.LibraryConfig.GoodDescMgr, "good_plank").GoodLevel);
			Assert.Equal(1, stored.PrinceRecipeLevelInfo.GetSpentSkillPoints());
		}
	}
}
