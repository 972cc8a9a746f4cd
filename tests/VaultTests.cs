using System;
using System.Linq;
using LanleVoHost;
using PlayerIOClient;
using UnityEngine;

namespace LanleVo.Tests
{
	using Xunit;
	using static ScreensTests;
	using Assert = Xunit.Assert;

	// Online, a registered player of the test's own with crowns the test credits: the vault and a golden good's chest in a world,
	// the market in the main menu.
	[Collection("Engine")]
	public class VaultTests : OwnPlayerTests
	{
		public VaultTests(OnlineTests.ServiceFixture fixture) : base(fixture)
		{
		}

		// Starts online and signs up a new player; the service sells the vault's items at the prices given, over the config's,
		// and the test credits the player's crowns.
		private void StartRegistered(int crowns, params object[] prices)
		{
			StartAsNewPlayer();
			ConnectionMgr connectionMgr = Globals.ConnectionMgr;
			for (int i = 0; i < prices.Length; i += 2)
				Service.SetPrice((string)prices[i], (int)prices[i + 1]);
			Service.Credit(connectionMgr.Client.ConnectUserId, crowns);
			connectionMgr.RefreshPlayerDescription();
			Until(() => connectionMgr.PlayerDescription.NumGems == crowns);
			Until("Name: Prince ");
		}

		private const string Vault = "Court/UiParent/VaultPrefab(Clone)/";

		// The court held open on the vault (the court's own switch stands for an overflowing vault, as in ScreensTests): a
		// plan sold, the other shipped to the world and placed there, and a prince's inventory slot bought with held crowns.
		[Fact]
		public void VaultItemsAreSoldShippedToTheWorldAndASlotIsBought()
		{
			Court.FORCE_OVERFLOW_UI = true;
			try
			{
				StartRegistered(1000, "wo_totem_smelting", 0, "wo_altar_kitchen", 0);
				bool? bought = null;
				Globals.ConnectionMgr.Client.PayVault.Buy(true, new[] { new BuyItemInfo("wo_totem_smelting"), new BuyItemInfo("wo_altar_kitchen") }, () => bought = true, error => bought = false);
				Until(() => bought != null);
				Assert.True(bought);
				Globals.ConnectionMgr.RefreshPlayerDescription();
				Do("press MainMenu/Princes/NewGamePanelPrefab(Clone)/ActionButton");
				Until("MiddleButtonSpriteText: Sell / Discard Items");
				Do("press Court/CraftersButton", "press " + Vault + "ScrollList/EntryPrefab(Clone)/Slot0/BookPrototype(Clone)", "press " + Vault + "ActionButton");
				Until("Body: Do you want to sell these items and receive 1 crown?");
				PlayerDescription beforeSale = Globals.ConnectionMgr.PlayerDescription;
				Do("press TwoButtonMessageBoxPrefab(Clone)/Back");
				// The sale ends with the player's description loaded again; the vault goes on from that one.
				Until(() => Globals.ConnectionMgr.PlayerDescription != beforeSale && !Program.Screen().Contains("wo_altar_kitchen"));

				// The court lets itself be hidden once a frame has seen its switch off.
				Court.FORCE_OVERFLOW_UI = false;
				PlayerDescription beforeVault = Globals.ConnectionMgr.PlayerDescription;
				Do("frames 2", "press Court/HideButton", "press Game/VaultButton");
				// The vault button loads the player's description again, and the vault starts over from the new one.
				Until(() => Globals.ConnectionMgr.PlayerDescription != beforeVault);
				Do("frames 1", "press " + Vault + "ScrollList/EntryPrefab(Clone)/Slot0/BookPrototype(Clone)", "press " + Vault + "ActionButton");
				Until("Caption: Are you sure?");
				Do("press TwoButtonMessageBoxPrefab(Clone)/Back");
				Until(() => Globals.ConnectionMgr.PlayerDescription.GetPrinceDescriptionByID(Globals.GameInstance.LocalPlayer.PrinceID).ResourcesInGame.Contains("wo_totem_smelting"));

				Do("press " + Vault + "PrinceInventory/BuySlotButton");
				Until("Caption: purchase more storage space?");
				Do("press TwoButtonMessageBoxPrefab(Clone)/Back");
				Until("Caption: purchase complete!");
				Until(() => Globals.ConnectionMgr.PlayerDescription.NumGems == 300);
				Assert.Equal(4, Globals.ConnectionMgr.PlayerDescription.GetPrinceDescriptionByID(Globals.GameInstance.LocalPlayer.PrinceID).InventorySlots);
				Do("press MessageBoxPrefab(Clone)/Back");

				// Placed from the resources panel (its seventh entry, key A): the world's server has the shipped plan too.
				Do("press Court/HideButton", "key A", "click world free");
				Until("GoldLabel: 199,940");
				Do("frames 60");
				Assert.Contains(" wo_totem_smelting at ", Program.Screen());
				Assert.Contains("GoldLabel: 199,940", Program.Screen());
			}
			finally
			{
				Court.FORCE_OVERFLOW_UI = false;
			}
		}

		// Loot gained for a world (the reward its server keeps for the prince at the world's end, stored here, as no world
		// ends online) while the vault is over its limit, thirteen popped golden goods in twelve slots (the loot itself comes
		// as a treasure, counted once popped): entering the world again holds the court open on the vault.
		[Fact]
		public void LootGainedOverTheVaultLimitHoldsTheCourtOpenInTheWorld()
		{
			StartAsNewPlayer();
			Until("Name: Prince ");
			Do("press MainMenu/Princes/NewGamePanelPrefab(Clone)/ActionButton");
			Until("window Game (GameUI)");
			string gameID = Globals.GameInstance.Game.GameDescription.GameID;
			LeaveTheWorldForTheLobby();

			ConnectionMgr connectionMgr = Globals.ConnectionMgr;
			BigDB bigDB = connectionMgr.Client.BigDB;
			int stored = 0;
			StoreGoldenGoods("VaultTest", 13, "good_plank", true, () => stored++);
			DatabaseObject reward = new DatabaseObject().Set("PrinceID", connectionMgr.PlayerDescription.PrinceDescriptions[0].PrinceID)
				.Set("XP", 0).Set("Stars", 0).Set("RewardKey", 1).Set("Loot", new DatabaseArray().Add("wo_totem_smelting"));
			bigDB.Load("GameDescriptions", gameID, world => world.Set("Rewards", new DatabaseArray().Add(reward)).Save(false, () => stored++, null), null);
			Until(() => stored == 14);
			bool? gained = null;
			connectionMgr.GainLootForGame(gameID, 1, (success, message) => gained = success);
			Until(() => gained != null);
			Assert.True(gained);

			Do("press MainMenu/Princes/InGamePanelPrefab(Clone)/ActionButton");
			Until("text Court/InventoryOverflowDirections: Train, ship items, or buy slots to free space before you play");
			Assert.Contains("text Court/InventoryOverflowCurrent: 13", Program.Screen());
			// The court's Hide button is off until the vault is under its limit.
			Do("press Court/HideButton", "frames 2");
			Assert.Contains("window Court", Program.Screen());
		}

		// A golden good not yet opened (as a world's loot comes) waits in a chest in the player's land; a click on the chest
		// opens it: the good is popped, as the player's golden goods table keeps it.
		[Fact]
		public void UnopenedGoldenGoodIsOpenedFromItsChestInTheWorld()
		{
			StartAsNewPlayer();
			int stored = 0;
			StoreGoldenGoods("ChestTest", 1, "good_plank", false, () => stored++);
			Until(() => stored == 1);
			Globals.ConnectionMgr.RequestGoldenGoodTableUpdate(() => stored++);
			Until(() => stored == 2);
			Until("Name: Prince ");
			Do("press MainMenu/Princes/NewGamePanelPrefab(Clone)/ActionButton");
			Until("window Game (GameUI)");
			TreasureChest chest = null;
			Until(() => (chest = Globals.GameInstance.GameInputMgr.TreasurePrefabMgr.GetComponentsInChildren<TreasureChest>(false).FirstOrDefault()) != null && chest.CurrLoc != null);
			Do("click world " + (int)chest.CurrLoc.X + " " + (int)chest.CurrLoc.Y);
			Until(() => Globals.ConnectionMgr.PlayerGoldenGoodsRewardTable.GoldenGoodRewards.Values.Single().HasBeenPopped);
			// The table read anew from the service holds it popped.
			Globals.ConnectionMgr.RequestGoldenGoodTableUpdate(() => stored++);
			Until(() => stored == 3);
			Assert.True(Globals.ConnectionMgr.PlayerGoldenGoodsRewardTable.GoldenGoodRewards.Values.Single().HasBeenPopped);
		}

		// The market lists its entries under one name: the one showing the item's name is pressed.
		private static void PressMarketEntry(string name)
		{
			foreach (LibraryStoreEntry entry in UnityEngine.Object.FindObjectsOfType(typeof(LibraryStoreEntry)))
			{
				if (entry.transform.Find("DescLabel").GetComponent<SpriteText>().Text == name)
					UIManager.instance.Press(entry.transform.Find("BuyButton").GetComponent<BTButton>());
			}
			Program.Frames(1);
		}

		// A market item tried for free, once only, and a booster pack bought with held crowns at the config's prices and
		// unwrapped: the service puts the blueprints it draws in the vault.
		[Fact]
		public void MarketItemIsTriedAndABoosterIsBoughtAndUnwrapped()
		{
			StartRegistered(100);
			Do("press MainMenu/LibraryButton");
			Until("Num: Free to try until ");
			PressMarketEntry("Harvest Totem");
			Until("Caption: try Harvest Totem?");
			Do("press TwoButtonMessageBoxPrefab(Clone)/Back");
			Until("Caption: Harvest Totem trial started!");
			Do("press MessageBoxPrefab(Clone)/Back");
			PressMarketEntry("Harvest Totem");
			Until("Caption: you've already got one");
			Do("press MessageBoxPrefab(Clone)/Back");
			PressMarketEntry("Booster Pack");
			Until("Caption: buy Booster Pack?");
			Do("press TwoButtonMessageBoxPrefab(Clone)/Back");
			Until("Caption: Booster Pack purchased!");
			Do("press MessageBoxPrefab(Clone)/Back");
			Until("window UnwrapBooster (UnwrapBoosterPanel)");
			// The window shows the three blueprints one after another.
			Until(() => GameObject.Find("UnwrapBooster/Award2").GetComponent<MouseoverUI>() != null);
			PlayerDescription player = Globals.ConnectionMgr.PlayerDescription;
			Assert.Equal(0, player.NumGems);
			Assert.Equal(4, player.Inventory.Count);
			Assert.DoesNotContain(player.Inventory, item => item.Key == "wo_booster_standard");
			Assert.Equal(2100, player.Inventory.Find(item => item.Key == "wo_totem_harvest").ExpirationDate.Year);
			Do("press UnwrapBooster/DoneButton");
			Assert.DoesNotContain("window UnwrapBooster", Program.Screen());
		}
	}
}
