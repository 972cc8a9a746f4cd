/*
 * A Unity list entry that shows one good's next recipe upgrade: the output icon, icons for the
 * required golden goods, plans and skill points with owned/required texts, a level-gate lock label
 * and a train button. SetRecipe must run first, because it sets the GoodDescPackage that every
 * other path checks. It then picks the upgrade description for the next level, builds the
 * requirement maps and icons, and ends by calling Refresh. Refresh recomputes owned counts, the
 * lock label and the train button state. Clicking train opens a confirm popup whose callback asks
 * the server to upgrade, forwards the result to the game connection, updates local prince data and
 * raises the upgrade event.
 */
using JetBrains.Annotations;
using LanleVo.Simulation;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PlayerIOClient;
using UnityEngine;



/// <summary>
/// Displays a Good and associated upgrade information. Includes what is required to upgrade and if the upgrade is locked or available.
/// </summary>
public class UpgradeEntry : MonoBehaviour, IRecipeEntry
{
	public GameObject IngredientPrefab = null;
	public UpgradeRequirementText RequirementTextPrefab = null;

	public BTButton TrainButton = null;
	public BTButton OutputItemBack = null;
	public BTButton SkillPointsIcon = null;

	public SpriteText LevelGateLabel = null;

	public GameObject Back = null;
	public SpriteText DescLabel = null;

	/// <summary>
	/// One requirement row. Required comes from the upgrade description, Owned is rewritten on each
	/// Refresh, and Text is the label placed on its icon. Text stays null if the prefab could not
	/// be instantiated, and Refresh skips such golden-good and plan rows.
	/// </summary>
	private class InventoryRequirement
	{
		public int Required = 0;
		public int Owned = 0;
		public UpgradeRequirementText Text = null;
	}

	/// <summary>
	/// Keyed by good key. These maps stay null until SetRecipe finds an upgrade description, which
	/// is why Refresh checks them for null.
	/// </summary>
	private Dictionary<string, InventoryRequirement> _goldenGoodRequirements = null;
	private Dictionary<string, InventoryRequirement> _planRequirements = null;

	/// <summary>
	/// Null when the upgrade needs no skill points, so no skill point icon or text is shown.
	/// </summary>
	private InventoryRequirement _skillPointRequirement = null;

	/// <summary>
	/// Also used to place the output icon at x = -160 - 44 = -204, left of the requirement icons.
	/// </summary>
	private const int LARGE_OUTPUT_ICON_WIDTH = 160;
	private const int SMALL_OUTPUT_ICON_WIDTH = 55;
	#region Public API

	
	public GoodDescPackage GoodDescPackage { get; private set; }


	public bool IsLevelGatePassed { get; private set; }
	
	public int CurrValue { get; private set; }

	/// <summary>
	/// Raised after a successful server upgrade with the package, whether the trained level was
	/// major, and whether the following level is major.
	/// </summary>
	private event OnRecipeUpgrade OnUpgradeEvent;

	public void SubscribeToRecipeUpgradeEvent(OnRecipeUpgrade callback)
	{
		OnUpgradeEvent += callback;
	}

	/// <summary>
	/// Recomputes everything that can change without rebuilding icons. This covers the train
	/// button, the level gate, the current value, the "Name (Level N)" title and each requirement's
	/// owned count. It does nothing until SetRecipe has set GoodDescPackage.
	/// </summary>
	public void Refresh(GameInstance gameInstance, PlayerGoldenGoodsRewardTable rewardsTable, PlayerDescription playerDesc, PrinceDescription princeDesc)
	{
		if (GoodDescPackage == null)
			return;

		Config config = gameInstance.Game.Config;

		GoodDesc goodDesc = GoodDescPackage.GetGoodDesc(config.GoodDescMgr, princeDesc);
		Assert.Test(goodDesc != null);

		PrinceRecipeLevelInfoEntry currentGoodInfo = princeDesc.PrinceRecipeLevelInfo.GetCurrentGoodInfo(config.GoodDescMgr, GoodDescPackage.Key);
		int currLevel = currentGoodInfo.GoodLevel;

		// The button is shown only when the level gate is passed and the prince's recipe info
		// reports the good can level up.
		var enableUpgrade = CanUpgradeRecipe(config, GoodDescPackage, playerDesc, princeDesc, rewardsTable);
		EnableTrainButton(enableUpgrade);

		IsLevelGatePassed = GoodDescPackage.IsLevelGatePassed(princeDesc, config, gameInstance.Game);
		CurrValue = goodDesc.GetCurrValue(princeDesc);
		
		DescLabel.Text = string.Format("{0} (Level {1})", goodDesc.DisplayName, currLevel);

		if (IsLevelGatePassed)
		{
			LevelGateLabel.gameObject.SetActive(false);
		}
		else
		{
			// The prince title is taken from the local player's display name and uppercased with
			// invariant culture, so the label reads e.g. "LOCKED UNTIL\nTITLE LEVEL 14".
			string princeTitle = GameUiUtil.ExtractPrinceTitleFromPlayerDisplayName(gameInstance.LocalPlayer.DisplayName).ToUpper(CultureInfo.InvariantCulture);
			string lockedInfo = string.Format("LOCKED UNTIL\n{0} LEVEL {1}", princeTitle, GoodDescPackage.LevelGate);
			LevelGateLabel.Text = lockedInfo;
		}

		if (_goldenGoodRequirements != null)
		{
			foreach (var it in _goldenGoodRequirements)
			{
				InventoryRequirement req = it.Value;
				if (req.Text == null)
					continue;

				string goodKey = it.Key;
				// Golden goods count as owned by how many have been popped in the rewards table,
				// not by an inventory lookup.
				req.Owned = rewardsTable.CalculateNumberPopped(goodKey);
				req.Text.Set(req.Owned, req.Required);
			}
		}

		if (_planRequirements != null)
		{
			foreach (var it in _planRequirements)
			{
				InventoryRequirement req = it.Value;
				if (req.Text == null)
					continue;

				string woKey = it.Key;
				// Plans count as owned by the player's available upgrade items for that WO key.
				req.Owned = playerDesc.CalcNumUpgradeItemsAvailable(woKey);
				req.Text.Set(req.Owned, req.Required);
			}
		}

		if (_skillPointRequirement != null)
		{
			_skillPointRequirement.Owned = princeDesc.SkillPointsAvailable(config);
			_skillPointRequirement.Text.Set(_skillPointRequirement.Owned, _skillPointRequirement.Required);
		}
	}

	/// <summary>
	/// Builds the entry for one good and returns without changes if any argument or required global
	/// is missing. It runs once per entry, because each call creates new icons under this
	/// transform.
	/// </summary>
	public void SetRecipe(GoodDesc goodDesc, GoodsPrefabContainer goodsPrefabContainer, WOPrefabContainer woPrefabContainer)
	{
		GameInstance gameInstance = Globals.GameInstance;
		if (goodDesc == null || goodsPrefabContainer == null || woPrefabContainer == null || gameInstance == null || gameInstance.LocalPlayer == null)
		{
			return;
		}

		GoodDescPackage = goodDesc.GetPackage();

		PlayerDescription playerDesc = Globals.ConnectionMgr.PlayerDescription;
		PrinceDescription princeDesc = Globals.ConnectionMgr.PlayerDescription.GetPrinceDescriptionByID(Globals.GameInstance.LocalPlayer.PrinceID);
		GoodDescMgr goodDescMgr = Globals.GameInstance.Game.Config.GoodDescMgr;
		PlayerGoldenGoodsRewardTable rewardsTable = Globals.ConnectionMgr.PlayerGoldenGoodsRewardTable;
		Player player = Globals.GameInstance.LocalPlayer;
		Config config = Globals.GameInstance.Game.Config;
		if (princeDesc == null || playerDesc == null || goodDescMgr == null || rewardsTable == null || player == null || config == null)
			return;

		UIListItemContainer hostContainer = GetComponent<UIListItemContainer>();

		PrinceRecipeLevelInfoEntry currentGoodInfo = princeDesc.PrinceRecipeLevelInfo.GetCurrentGoodInfo(goodDescMgr, goodDesc.Key);
		int currLevel = currentGoodInfo.GoodLevel;
		
		//create the output item
		CourtIcon icon = CourtUtil.CreateGoodIcon(goodsPrefabContainer, transform, hostContainer);
		CourtUtil.SetSpriteContent(icon, goodDesc.Key);
		icon.Object.transform.localPosition = new Vector3(-LARGE_OUTPUT_ICON_WIDTH - 44, -30, -10);

		GoodUpgradeDesc upgradeDesc = null;
		// The requirements depend on whether the next level (current + 1) is a major upgrade. For
		// a good at level 4 whose level 5 is major, they come from the MajorUpgradeDesc of the
		// first good returned for level 4; otherwise they come from this good's own
		// MinorUpgradeDesc.
		var isMajorUpgradeLevel = GoodDescPackage.IsLevelMajorUpgrade(currLevel + 1);
		if (isMajorUpgradeLevel)
		{
			List<GoodDesc> majorUpgrades = GoodDescPackage.GetMajorUpgrades(currLevel);
			if (majorUpgrades != null && majorUpgrades.Count > 0 && majorUpgrades[0] != null)
			{
				upgradeDesc = majorUpgrades[0].MajorUpgradeDesc;
			}
		}
		else
		{
			upgradeDesc = goodDesc.MinorUpgradeDesc;
		}

		// Without an upgrade description no requirement icons are built and the maps keep their
		// earlier values, but Refresh still runs below.
		if (upgradeDesc != null)
		{
			_goldenGoodRequirements = new Dictionary<string, InventoryRequirement>(upgradeDesc.Entries.Count);
			_planRequirements = new Dictionary<string, InventoryRequirement>(upgradeDesc.Entries.Count);

			foreach (GoodUpgradeDescEntry entry in upgradeDesc.Entries)
			{
				// Entries of any other type are ignored. Dictionary.Add throws if two entries
				// share a key.
				if (entry.Type == GoodUpgradeDescEntry.EntryType.GoodKey)
				{
					InventoryRequirement req = new InventoryRequirement()
					{
						Required = entry.Num
					};
					_goldenGoodRequirements.Add(entry.Key, req);
				}
				else if (entry.Type == GoodUpgradeDescEntry.EntryType.WOKey)
				{
					InventoryRequirement req = new InventoryRequirement()
					{
						Required = entry.Num
					};
					_planRequirements.Add(entry.Key, req);
				}
			}

			_skillPointRequirement = null;
			if (upgradeDesc.SkillPoints > 0)
			{
				_skillPointRequirement = new InventoryRequirement()
				{
					Required = upgradeDesc.SkillPoints
				};
			}


			//produce the requisite goods for this
			const int RIGHT_INITIAL_X = 208;
			// Golden-good icons are laid out right-aligned starting from x 208.
			List<CourtIcon> icons = CourtUtil.CreateGoodIcons(_goldenGoodRequirements.Count, GoodRenderType.Golden, goodsPrefabContainer, transform, hostContainer, IngredientPrefab);
			CourtUtil.SetIconContent(icons, _goldenGoodRequirements.Keys, GoodIconAlignment.Right);
			CourtUtil.LayoutGoodIcons(icons, false, null, GoodIconAlignment.Right, RIGHT_INITIAL_X);

			// Create the plan requirements.
			List<CourtIcon> planIcons = new List<CourtIcon>(_planRequirements.Count);
			foreach (string planKey in _planRequirements.Keys)
			{
				WODesc planWODesc = config.WODescMgr.GetWODesc(planKey, player.PlayerIndex);
				CourtIcon icon2 = CourtUtil.CreatePlanIcon(woPrefabContainer, planWODesc, transform, hostContainer, IngredientPrefab);
				CourtUtil.SetMouseoverContent(icon2, planKey, planWODesc.DisplayName);
				planIcons.Add(icon2);
			}

			const int PLAN_INITIAL_X = RIGHT_INITIAL_X;
			const float PLAN_SPACING_X = 36f;
			// Plan icons continue to the left, starting 36 units left of the first golden icon.
			// For example, a first golden icon at x 208 gives plans a start of 172. With no golden
			// icons they start at 208.
			int planInitialX = icons.Count > 0 ? (int)(icons[0].Object.transform.localPosition.x - PLAN_SPACING_X) : PLAN_INITIAL_X;
			CourtUtil.LayoutPlanIcons(planIcons, GoodIconAlignment.Right, planInitialX);

			if (_skillPointRequirement != null)
			{
				Assert.Test(_skillPointRequirement.Required > 0);

				Vector3 skillPointPos;
				// The skill point icon sits left of the first plan icon, or of the first golden
				// icon if there are no plans, shifted by half of each width. A 40-wide sprite and
				// a 30-wide skill icon give a 35-unit shift. Its y is then forced to 0.
				if (planIcons.Count > 0)
				{
					CourtIcon firstPlanIcon = planIcons[0];
					skillPointPos = firstPlanIcon.Object.transform.localPosition;
					skillPointPos.x = skillPointPos.x - (firstPlanIcon.Sprite.width / 2f + SkillPointsIcon.sizeOnScreen.x / 2f);
				}
				else if (icons.Count > 0)
				{
					CourtIcon firstGoldenGoodIcon = icons[0];
					skillPointPos = firstGoldenGoodIcon.Object.transform.localPosition;
					skillPointPos.x = skillPointPos.x - (firstGoldenGoodIcon.Sprite.width / 2f + SkillPointsIcon.sizeOnScreen.x / 2f);
				}
				else
				{
					skillPointPos = new Vector3(PLAN_INITIAL_X, 0, -10);
				}
				skillPointPos.y = 0;

				SkillPointsIcon.gameObject.transform.localPosition = skillPointPos;
				SkillPointsIcon.gameObject.SetActive(true);
			}
			else
			{
				SkillPointsIcon.gameObject.SetActive(false);
			}


			//produce requirement message "0/2"
			CreateRequirementText(_goldenGoodRequirements.Values, icons, -30);
			CreateRequirementText(_planRequirements.Values, planIcons, 0);

			if (_skillPointRequirement != null)
			{
				CreateRequirementText(_skillPointRequirement, SkillPointsIcon.gameObject.transform, 0);
			}
		}
			
		//produce requirement message "LOCKED UNTIL LEVEL 14"
		Refresh(gameInstance, rewardsTable, playerDesc, princeDesc);
	}

	/// <summary>
	/// Matches the i-th requirement to the i-th icon, and asserts the two counts are equal first.
	/// </summary>
	private void CreateRequirementText(ICollection<InventoryRequirement> requirements, List<CourtIcon> icons, float iconOffsetY)
	{
		Assert.Test(requirements.Count == icons.Count);
		int i = 0;
		foreach (InventoryRequirement req in requirements)
		{
			CourtIcon icon = icons[i];

			CreateRequirementText(req, icon.Object.transform, iconOffsetY);
			++i;
		}
	}

	/// <summary>
	/// Creates the requirement text object for the specified inventory requirement.
	/// </summary>
	/// <param name="requirement">The requirement the text is created for.</param>
	/// <param name="parent">The parent inventory object to attach this to.</param>
	/// <param name="iconOffsetY">Vertical offset of the icon, subtracted from the text's offset.</param>
	private void CreateRequirementText(InventoryRequirement requirement, Transform parent, float iconOffsetY)
	{
		Assert.Test(requirement != null);

		// If instantiation yields null, the requirement keeps a null Text and no label is shown.
		UpgradeRequirementText text = Instantiate(RequirementTextPrefab) as UpgradeRequirementText;
		if (text == null) return;
		
		const int VERTICAL_OFFSET_FROM_ICON_Y = 30;
		// The icon's offset is cancelled out. A golden icon offset of -30 puts the text at y 60, a
		// plan or skill icon offset of 0 puts it at y 30, and z -0.5 draws it in front of the
		// icon.
		float offsetY = VERTICAL_OFFSET_FROM_ICON_Y - iconOffsetY;

		text.gameObject.transform.parent = parent;
		text.gameObject.transform.localPosition = new Vector3(0, offsetY, -0.5f);

		requirement.Text = text;
	}

	#endregion

	bool CanUpgradeRecipe(Config config, GoodDescPackage goodDescPackage, PlayerDescription playerDesc, PrinceDescription princeDesc, PlayerGoldenGoodsRewardTable goldenGoodsRewardsTable)
	{
		// The level gate is checked before CanLevelUp, so a gated good is never offered even when
		// resources suffice.
		if (!goodDescPackage.IsLevelGatePassed(princeDesc, config, Globals.GameInstance.Game))
			return false;
		
		var result = princeDesc.PrinceRecipeLevelInfo.CanLevelUp(config, playerDesc, princeDesc, goldenGoodsRewardsTable, goodDescPackage);
		return result;
	}

	/// <summary>
	/// Called only when the player clicks on the train button.
	/// </summary>
	[UsedImplicitly]
	public void OnTrainButtonClicked()
	{
		if (GoodDescPackage == null)
			return;

		string title = string.Format("Train {0}?", GoodDescPackage.DisplayName);
		string desc = string.Format("Are you sure you want to spend resources on this upgrade?");

		// UpgradeRecipe is passed as the popup's callback, so nothing is sent to the server until
		// the player confirms.
		PopupManager.ShowTwoButtonMessageBox(title, desc, UpgradeRecipe, PopupPriority.High);
	}

	void UpgradeRecipe()
	{
		// Hiding the button first stops a second request from starting while the server call is
		// pending.
		EnableTrainButton(false);
	
		PrinceDescription princeDesc = Globals.ConnectionMgr.PlayerDescription.GetPrinceDescriptionByID(Globals.GameInstance.LocalPlayer.PrinceID);
		int level = princeDesc.PrinceRecipeLevelInfo.GetCurrentGoodInfo(Globals.GameInstance.Game.Config.GoodDescMgr, GoodDescPackage.Key).GoodLevel;

		// The target is the first next upgrade, and the server is asked for the current level + 1.
		List<RecipeLevelUpgradeInfo> nextUpgrades = princeDesc.PrinceRecipeLevelInfo.GetNextUpgrades(Globals.GameInstance.Game.Config, Globals.GameInstance.Game, GoodDescPackage.Key);
		Assert.Test(nextUpgrades != null && nextUpgrades.Count > 0, "No upgrade available when training?");
		GoodDesc newGoodDesc = nextUpgrades[0].GoodDesc;
		
		Globals.ConnectionMgr.UpgradeRecipe(Globals.GameInstance.LocalPlayer.PrinceID, newGoodDesc.Key, newGoodDesc.SubKey, level + 1, (success, error, newRecipe) =>
		{
			if (success)
			{
				Assert.Test(newRecipe != null);

				// The server-returned recipe, not the requested one, is sent to the game
				// connection and applied locally.
				SRSRecipeUpgrade msg = new SRSRecipeUpgrade(princeDesc.PrinceID, newRecipe.Good, newRecipe.GoodLevelSubKey, newRecipe.GoodLevel);

				Message msgToPlayer = Message.Create(msg.type);
				msg.copyToMessage(msgToPlayer);
				Globals.GameInstance.Connection.Send(msgToPlayer);

				// Update player local PrinceDesc
				bool isMajorUpgrade = (newGoodDesc.Level == level + 1);
				GoodUpgradeDesc upgradeDesc = isMajorUpgrade ? newGoodDesc.MajorUpgradeDesc : newGoodDesc.MinorUpgradeDesc;
				// Update PrinceDesc to the latest level (Server is already doing this)
				princeDesc.PrinceRecipeLevelInfo.UpgradeGoodDesc(newRecipe.Good, newRecipe.GoodLevelSubKey, newRecipe.GoodLevel, upgradeDesc);

				// Upgrade UI
				if (OnUpgradeEvent != null)
				{
					// Checks the level after the one just trained: training from 4 to 5 asks
					// whether 6 is major.
					bool nextIsMajor = GoodDescPackage.IsLevelMajorUpgrade(level + 2);
					OnUpgradeEvent(GoodDescPackage, isMajorUpgrade, nextIsMajor);
				}
			}
			else
			{
				// On failure the button comes back only if the current state still passes the gate
				// and level-up check.
				var resultCanUpgrade = CanUpgradeRecipe(Globals.GameInstance.Game.Config, GoodDescPackage, Globals.ConnectionMgr.PlayerDescription, princeDesc, Globals.ConnectionMgr.PlayerGoldenGoodsRewardTable);
				EnableTrainButton(resultCanUpgrade);
			}
		});
	}

	/// <summary>
	/// Depending on whether the user can afford the upgrade...
	/// * Toggle the visibility of the 'train button'
	/// * Resize the output item's background panel
	/// 
	/// (The 'train button' overlaps the output item's background panel--so we resize it.
	/// The button's Start is called again after the resize so it picks up the new size.)
	/// </summary>
	void EnableTrainButton(bool enable)
	{
		if (enable)
		{
			TrainButton.gameObject.SetActive(true);
			OutputItemBack.SetSizeOnScreen(LARGE_OUTPUT_ICON_WIDTH, OutputItemBack.sizeOnScreen.y);
			OutputItemBack.Start();
		}
		else
		{
			TrainButton.gameObject.SetActive(false);
			OutputItemBack.SetSizeOnScreen(SMALL_OUTPUT_ICON_WIDTH, OutputItemBack.sizeOnScreen.y);
			OutputItemBack.Start();
		}
	}
}
