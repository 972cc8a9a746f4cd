/*
 * Lists the local player's crafted recipes as upgrade entries and relays each entry's upgrade to
 * outside subscribers. The recipe list is built from the good catalogue, with the gated ones
 * filtered out against the local prince. Each entry is set up and subscribed to OnUpgradeCallback
 * as it is created. After an upgrade, RebuildEntryOnUpgrade swaps the old level's entry for the
 * new one. RefreshEntries redraws every entry from shared player data fetched once.
 */
using System.Collections.Generic;
using LanleVo.Simulation;

public class UpgradeMenu : RecipeScrollListMenu {
	/// <summary>
	/// Looked up by tag on the first entry init and then reused for every later entry.
	/// </summary>
	private WOPrefabContainer _woPrefabContainer;

	public UpgradeMenu() {
	}

	/// <summary>
	/// Raised by OnUpgradeCallback, which each entry reaches through the subscription made in
	/// ScrollListEntryCustomInit.
	/// </summary>
	private event OnRecipeUpgrade OnUpgradeEvent;

	public void SubscribeToRecipeUpgradeEvent(OnRecipeUpgrade callback) {
		this.OnUpgradeEvent += callback;
	}

	public void OnUpgradeCallback(GoodDescPackage package, bool isMajorUpgrade, bool isNextLevelMajorUpgrade) {
		// With no subscribers the event is null, so the upgrade is dropped quietly.
		if (this.OnUpgradeEvent != null) {
			this.OnUpgradeEvent(package, isMajorUpgrade, isNextLevelMajorUpgrade);
		}
	}

	public void RefreshEntries() {
		// These lookups happen once, outside the loop, and the same objects are passed to each
		// entry.
		GameInstance gameInstance = Globals.GameInstance;
		PlayerGoldenGoodsRewardTable playerGoldenGoodsRewardTable = Globals.ConnectionMgr.PlayerGoldenGoodsRewardTable;
		PlayerDescription playerDescription = Globals.ConnectionMgr.PlayerDescription;
		PrinceDescription princeDescriptionByID = Globals.ConnectionMgr.PlayerDescription.GetPrinceDescriptionByID(Globals.GameInstance.LocalPlayer.PrinceID);
		foreach (IUIListObject entry in this.AllEntries) {
			UpgradeEntry component = entry.gameObject.GetComponent<UpgradeEntry>();
			if (component != null) {
				component.Refresh(gameInstance, playerGoldenGoodsRewardTable, playerDescription, princeDescriptionByID);
			}
		}
	}

	public void RebuildEntryOnUpgrade(GoodDescPackage package) {
		if (package == null) {
			return;
		}
		PrinceDescription princeDescriptionByID = Globals.ConnectionMgr.PlayerDescription.GetPrinceDescriptionByID(Globals.GameInstance.LocalPlayer.PrinceID);
		GoodDescMgr goodDescMgr = Globals.GameInstance.Game.Config.GoodDescMgr;
		PrinceRecipeLevelInfoEntry currentGoodInfo = princeDescriptionByID.PrinceRecipeLevelInfo.GetCurrentGoodInfo(goodDescMgr, package.Key);
		// A level below 1 has no previous level to remove, so nothing is rebuilt.
		if (currentGoodInfo.GoodLevel < 1) {
			return;
		}
		// The entry being shown is the first desc of the level before the current one. For
		// example, a good now at level 3 has its level-2 entry destroyed and the desc for level 3
		// added.
		GoodDesc goodDesc = package.GetGoodDescsForLevel(currentGoodInfo.GoodLevel - 1)[0];
		GoodDesc goodDesc2 = package.GetGoodDesc(goodDescMgr, princeDescriptionByID);
		// If the new desc is missing, the old entry is kept rather than left with no replacement.
		if (goodDesc2 == null) {
			return;
		}
		base.DestroyEntry(goodDesc, false);
		base.AddEntry(goodDesc2, true);
	}

	protected override void ScrollListEntryCustomInit(IUIListObject entry, GoodDesc goodDesc) {
		if (this._woPrefabContainer == null) {
			this._woPrefabContainer = UnityEngine.GameObject.FindGameObjectWithTag("WOPrefabContainer").GetComponent<WOPrefabContainer>();
		}
		UpgradeEntry component = entry.gameObject.GetComponent<UpgradeEntry>();
		if (component != null) {
			component.SetRecipe(goodDesc, this._goodsPrefabContainer, this._woPrefabContainer);
			// Routes this entry's upgrades through OnUpgradeCallback, which raises the menu's own
			// event.
			component.SubscribeToRecipeUpgradeEvent(new OnRecipeUpgrade(this.OnUpgradeCallback));
		}
		UnityEngine.Transform transform = entry.gameObject.transform.Find("InvisibleMouseoverInputHandler");
		if (transform != null) {
			MouseoverUpgrade mouseover = transform.gameObject.GetComponent<MouseoverUpgrade>();
			if (mouseover != null) {
				mouseover.Init(goodDesc);
			}
		}
	}

	protected override List<GoodDesc> CreateListOfRecipesToDisplay() {
		List<GoodDesc> list = new List<GoodDesc>();
		// The tutorial shows no upgrade recipes at all.
		if (Globals.GameInstance.IsTutorial) {
			return list;
		}
		GoodDescMgr goodDescMgr = Globals.GameInstance.Game.Config.GoodDescMgr;
		PrinceDescription princeDescriptionByID = Globals.ConnectionMgr.PlayerDescription.GetPrinceDescriptionByID(Globals.GameInstance.LocalPlayer.PrinceID);
		IEnumerable<GoodDescPackage> goodDescsOfType = goodDescMgr.GetGoodDescsOfType(GoodType.Crafted);
		if (goodDescsOfType != null) {
			foreach (GoodDescPackage goodDescPackage in goodDescsOfType) {
				// The crystal good is left out even though it is crafted.
				if (!(goodDescPackage.Key == "goodtype_crystal")) {
					// When the prince is not found, every crafted good passes without a level-gate
					// check.
					if (princeDescriptionByID == null || goodDescPackage.IsLevelGatePassed(princeDescriptionByID, Globals.GameInstance.Game.Config, Globals.GameInstance.Game)) {
						list.Add(goodDescPackage.GetGoodDesc(goodDescMgr, princeDescriptionByID));
					}
				}
			}
		}
		return list;
	}
}
