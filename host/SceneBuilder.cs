// Builds the game's startup scene in code, as Unity would load it: "Globals" and its managers, the UI cameras,
// EZ GUI's UIManager, the popups, the tagged containers, the window templates WindowMgr shows and the per-game
// GameInstance prefab. A public Component or GameObject field the scene would have filled gets a blank object
// of the field's type (Placeholders); prefabs and templates are kept under the inactive "Prefabs" object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;

namespace LanleVoHost
{
	public static class SceneBuilder
	{
		// How deep placeholders get placeholders of their own.
		private const int MaxDepth = 3;

		// The window templates WindowMgr is asked for, by name, with the window each carries.
		private static readonly KeyValuePair<string, Type>[] WindowTemplates =
		{
			Template<MainMenu>("MainMenu"), Template<GameUI>("Game"), Template<LoginPanel>("Login"),
			Template<RegistrationPanel>("Register"), Template<AccountPanel>("Account"), Template<ChangeNamePanel>("ChangeName"),
			Template<ChangePasswordPanel>("ChangePassword"), Template<ForgotPasswordPanel>("ForgotPassword"),
			Template<BuyGemsPanel>("AddGems"), Template<MarketStock>("Market"), Template<SelectBossPanel>("SelectBoss"),
			Template<AchievementPanel>("Achievements"), Template<Court>("Court"), Template<Store>("Store"),
			Template<OptionsWin>("OptionsWin"), Template<ExitGameWin>("ExitGameWin"), Template<RoyalReport>("RoyalReport"),
			Template<VictoryPanel>("Victory"), Template<DefeatPanel>("Defeat"), Template<BossLootNotice>("BossLootNotice"),
			Template<UnwrapBoosterPanel>("UnwrapBooster"), Template<WelcomeAndTips>("TipWindow"),
			Template<TutorialWindow>("TutorialWindow"),
		};

		// The controls the scene wired to a script's method by name (EZ GUI's methodToInvoke): the control's path from a
		// scene root ("Prefabs/<template>" for a window) and the method, on the nearest script above it that has it. A
		// UIButton stands where the scene had a control the scripts have no field for.
		private static readonly string[,] Wiring =
		{
			{ "Prefabs/MainMenu/LogoutButtonPlacement", "OnLogout" }, { "Prefabs/MainMenu/AddGemsButton", "OnAddGemsClicked" },
			{ "Prefabs/MainMenu/LibraryButton", "OnLibraryClicked" }, { "Prefabs/MainMenu/AudioButton", "OnAudio" },
			{ "Prefabs/MainMenu/FullscreenButton", "OnFullscreen" }, { "Prefabs/MainMenu/OptionsButton", "OnOptions" },
			{ "Prefabs/MainMenu/ForumButton", "OnVeldeNia" }, { "Prefabs/MainMenu/StudioButton", "OnJalmera" },
			{ "Prefabs/Register/TermsButton", "OnViewTerms" }, { "Prefabs/Register/PrivacyButton", "OnViewPrivacy" },
			{ "Prefabs/AddGems/DoneButton", "OnDoneButtonClicked" }, { "Prefabs/Market/DoneButton", "OnDoneButtonClicked" },
			{ "Prefabs/OptionsWin/OKButton", "OnOKClicked" }, { "Globals/NavPanel/BuyGems", "OnAddGemsClicked" },
			{ "Globals/NavPanel/NavPanelTab/Options", "OnOptionsClicked" }, { "Globals/NavPanel/AudioButton", "OnAudioToggleButtonClicked" },
			{ "Globals/NavPanel/FullscreenButton", "OnFullScreenButtonClicked" },
			{ "Prefabs/MapEditorPrefab/RegenerateButton", "OnRegenerateButtonClicked" }, { "Prefabs/UnwrapBooster/DoneButton", "OnDoneButtonClicked" },
		};

		// The in-world screens' controls (court, vault, store, chat, report, achievements, options, help, defeat), wired as above.
		private static readonly string[,] ScreensWiring =
		{
			{ "Globals/NavPanel/NavPanelTab/Chart", "OnChartClicked" }, { "Globals/NavPanel/NavPanelTab/Chat", "OnChatClicked" },
			{ "Globals/NavPanel/NavPanelTab/Help", "OnHelpClicked" }, { "Globals/NavPanel/NavPanelTab/Home", "OnHomeClicked" },
			{ "Globals/NavPanel/AchievementsButton", "OnAchievementsButtonClicked" }, { "Prefabs/Game/StoreButton", "ToggleStore" },
			{ "Prefabs/Game/RecipediaButton", "ToggleRecipedia" }, { "Prefabs/Game/VaultButton", "ToggleVault" },
			{ "Prefabs/Achievements/DoneButton", "OnDoneButtonClicked" }, { "Prefabs/Store/DoneButton", "OnDoneButtonClicked" },
			{ "Prefabs/RoyalReport/HideButton", "OnHideClicked" }, { "Prefabs/Court/CraftersButton", "OnCraftersButtonClicked" },
			{ "Prefabs/Court/UpgradesButton", "OnUpgradesButtonClicked" }, { "Prefabs/Court/PrinceStatusButton", "OnVaultButtonClicked" },
			{ "Prefabs/Court/HideButton", "OnHideButtonClicked" },
			{ "Prefabs/ExitGameWin/ExitButton", "OnExitClicked" }, { "Prefabs/ExitGameWin/CancelButton", "OnCancelClicked" },
			{ "Prefabs/RecipeAltarPromptPrefab/ChangeRecipeButton", "OnChangeRecipeClicked" }, { "Prefabs/Court/SetRecipeButton", "OnSetRecipeButtonClicked" },
			{ "Prefabs/Defeat/DoneButton", "OnDoneButtonClicked" }, { "Prefabs/RoyalReport/ContinueButton", "OnContinueClicked" },
			{ "Prefabs/Victory/DoneButton", "OnDoneButtonClicked" }, { "Prefabs/BossLootNotice/DoneButton", "OnDoneButtonClicked" },
			{ "Prefabs/OptionsWin/CopyGameButton", "OnCopyGameClicked" }, { "Prefabs/Victory/WatchButton", "OnWatchButtonClicked" },
			{ "Prefabs/RecipeAltarPromptPrefab/RotateButton", "OnRotateClicked" }, { "Prefabs/RecipeAltarPromptPrefab/PickupButton", "OnPickupClicked" },
			{ "Prefabs/PalacePromptPrefab/SaveButton", "OnSaveClicked" }, { "Prefabs/PalacePromptPrefab/RecoverButton", "OnRecoverClicked" },
			{ "Prefabs/PalacePromptPrefab/ClearButton", "OnClearClicked" }, { "Prefabs/PalacePromptPrefab/CancelButton", "OnCancelClicked" },
			{ "Prefabs/GlobalChatPrefab/SendButton", "OnSendButtonClicked" }, { "Prefabs/GlobalChatPrefab/PingButton", "OnPingClicked" },
			{ "Prefabs/GlobalChatPrefab/ForumsButton", "OnForumsButtonClicked" }, { "Prefabs/RoyalReport/PostGameChatButton", "OnPostGameChatClicked" },
			{ "Prefabs/TipWindow/OKButton", "OnOKButtonClicked" }, { "Prefabs/TipWindow/NextButton", "OnNextButtonClicked" },
			{ "Globals/NavPanel/PlayNow", "OnPlayNowClicked" }, { "Globals/LogDisplay/ToggleButton", "OnToggleButtonClicked" },
			{ "Prefabs/InvitePromptPrefab/InviteByNameButton", "OnInviteByNameClicked" }, { "Prefabs/InvitePromptPrefab/InviteByEmailButton", "OnInviteByEmailClicked" },
		};

		// The texts the scene gave controls that the scripts read back as their defaults (the forms' warnings, the
		// defeat's and the victory's subtitles).
		private static readonly string[,] Texts =
		{
			{ "Prefabs/Register/EmailWarning", "please enter a valid email address" },
			{ "Prefabs/Register/PasswordWarning", "your password must be at least 6 characters" },
			{ "Prefabs/Register/RetypePasswordWarning", "the passwords do not match" },
			{ "Prefabs/Register/TermsWarning", "please accept the terms of service" },
			{ "Prefabs/ForgotPassword/EmailWarning", "please enter a valid email address" },
			{ "Prefabs/ChangePassword/NewPasswordError", "your password must be at least 6 characters" },
			{ "Prefabs/ChangePassword/RetypePasswordError", "the passwords do not match" },
			{ "Prefabs/Defeat/Subtitle", "time ran out to defeat #" },
			{ "Prefabs/Victory/Subtitle", "you defeated #" },
		};

		private static Transform _prefabs;
		private static GameObject _gameInstance;
		private static readonly List<GameObject> _roots = new List<GameObject>();

		// Makes the scene; its scripts wake once all of it is made, as in a loaded scene.
		public static void Build()
		{
			_prefabs = Root("Prefabs").transform;
			_gameInstance = Prefab<GameInstance>("GameInstance");
			Child(_gameInstance, "WORoot");
			Placeholders(_gameInstance.GetComponent<GameInstance>(), 0);

			GameObject ui = Root("UI");
			// The UI camera looks at the GUI's pixels: a point's x from the screen's left, its y downward from the top as negative.
			Camera uiCamera = Child(ui, "UICamera").AddComponent<Camera>();
			uiCamera.orthographic = true;
			uiCamera.orthographicSize = Screen.height / 2f;
			uiCamera.transform.position = new Vector3(Screen.width / 2f, -Screen.height / 2f, 0f);
			Child(ui, "Clear Camera").AddComponent<Camera>();

			GameObject uiManagerObj = Root("UIManager");
			uiManagerObj.tag = "UIManager";
			UIManager uiManager = uiManagerObj.AddComponent<UIManager>();
			uiManager.AddCamera(uiCamera, -1, float.PositiveInfinity, 0);

			GameObject globals = Root("Globals");
			globals.AddComponent<Globals>();
			Child(globals, "DebugMgr").AddComponent<DebugMgr>();
			Child(globals, "BrowserBasedPrefs").AddComponent<BrowserBasedPrefs>();
			ConnectionMgr connectionMgr = Child(globals, "ConnectionMgr").AddComponent<ConnectionMgr>();
			MouseoverMgr mouseoverMgr = Child(globals, "MouseoverMgr").AddComponent<MouseoverMgr>();
			mouseoverMgr.UIManager = uiManager;
			mouseoverMgr.UICamera = uiCamera;
			Child(globals, "CursorMgr").AddComponent<CursorMgr>();
			Child(globals, "AudioMgr").AddComponent<AudioMgr>();
			WindowMgr windowMgr = Child(globals, "WindowMgr").AddComponent<WindowMgr>();
			windowMgr.UICamera = uiCamera;
			GameObject navPanel = Child(globals, "NavPanel");
			navPanel.tag = "NavPanel";
			navPanel.AddComponent<NavPanel>();
			// Shows the game's log and hands each logged error to the service's ErrorLog.
			Child(globals, "LogDisplay").AddComponent<LogDisplay>();

			PopupManager popupManager = Root("PopupManager").AddComponent<PopupManager>();
			popupManager.UICamera = uiCamera;
			popupManager.SingleEditboxPopupPrefab = Prefab<SingleEditboxPopup>("SingleEditboxPopupPrefab");
			popupManager.TextPopupPrefab = Prefab<TextPopup>("TextPopupPrefab");
			popupManager.NoButtonMessageBoxPrefab = Prefab<MessageBox>("NoButtonMessageBoxPrefab");
			popupManager.MessageBoxPrefab = Prefab<MessageBox>("MessageBoxPrefab");
			popupManager.TwoButtonMessageBoxPrefab = Prefab<MessageBox>("TwoButtonMessageBoxPrefab");
			popupManager.ThreeButtonMessageBoxPrefab = Prefab<MessageBox>("ThreeButtonMessageBoxPrefab");
			popupManager.NetworkWaitingPrefab = Prefab<Window>("NetworkWaitingPrefab");
			popupManager.JavascriptPopupPrefab = Prefab<Window>("JavascriptPopupPrefab");
			popupManager.InviteEntryPopupPrefab = Prefab<InviteEntryPopup>("InviteEntryPopupPrefab");

			Root("GlobalInputMgr").AddComponent<GlobalInputMgr>();
			Root("ConnectionStandalone").AddComponent<ConnectionStandalone>();

			GoodsPrefabContainer goods = Root("GoodsPrefabContainer").AddComponent<GoodsPrefabContainer>();
			WOPrefabContainer woPrefabs = Root("WOPrefabContainer").AddComponent<WOPrefabContainer>();
			woPrefabs.GoodsPrefabContainer = goods;
			// Art the build does not have: every world object is drawn by the blank prefab kept for unknown ones.
			woPrefabs.PrefabEntries.Add(new WOPrefabEntry { Key = "invalid", Prefab = Prefab<WorldObjectProxy>("WOPrefab"), IconPrefab = Prefab<WOIcon>("WOIconPrefab") });
			// The palace's prefab carries its PrinceRender, which shows over an empty seat's palace the invite prompt, or the invite pending.
			GameObject palace = Prefab("PalacePrefab", typeof(WorldObjectProxy), typeof(MouseoverWO), typeof(PrinceRender));
			PrinceRender prince = palace.GetComponent<PrinceRender>();
			prince.WorldObjectProxy = palace.GetComponent<MouseoverWO>().WorldObjectProxy = palace.GetComponent<WorldObjectProxy>();
			prince.InvitePromptPrefab = Prefab<EmptyThronePrompt>("InvitePromptPrefab");
			prince.InvitePendingPromptPrefab = Prefab<InviteSentPrompt>("InvitePendingPromptPrefab");
			prince.InvitePendingFromMePromptPrefab = Prefab<InviteSentPrompt>("InvitePendingFromMePromptPrefab");
			woPrefabs.PrefabEntriesByType.Add(new WOPrefabEntry { Key = "wotype_sellstore", Prefab = palace, IconPrefab = woPrefabs.PrefabEntries[0].IconPrefab });
			goods.gameObject.tag = "GoodsPrefabContainer";
			woPrefabs.gameObject.tag = "WOPrefabContainer";

			foreach (KeyValuePair<string, Type> template in WindowTemplates)
			{
				GameObject window = Prefab(template.Value, template.Key);
				windowMgr.WindowTemplates.Add(window);
			}
			GameObject gameUI = windowMgr.WindowTemplates.Find(window => window.name == "Game");
			Court court = windowMgr.WindowTemplates.Find(window => window.name == "Court").GetComponent<Court>();
			foreach (Type menu in new[] { typeof(CourtWindowLayout), typeof(StatusMenu), typeof(CrafterMenu), typeof(FilteredCrafterMenu), typeof(DetailedCrafterMenu), typeof(UpgradeMenu), typeof(VaultContainer) })
				court.gameObject.AddComponent(menu);
			gameUI.tag = "GameUI";
			GameObject mapEditorDisplay = Root("MapEditorDisplay");
			mapEditorDisplay.tag = "MapEditorDisplay";
			Placeholders(mapEditorDisplay.AddComponent<MapEditorDisplay>(), 1);

			connectionMgr.GameInstancePrefab = _gameInstance;
			string config = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "Config.xml"));
			connectionMgr.TutorialBundle = new TutorialBundle { ConfigXmlFile = new TextAsset(config) };
			TutorialParts(connectionMgr.TutorialBundle, _gameInstance.GetComponent<GameInstance>());

			foreach (GameObject root in _roots)
			{
				foreach (Component component in root.GetComponentsInChildren(typeof(Component), true))
					Placeholders(component, 0);
			}
			gameUI.GetComponent<GameUI>().ResourcePanel.gameObject.tag = "ResourcesPanel";
			CourtParts(court, goods);
			VaultParts(court.GetComponent<VaultContainer>().VaultPrefab);
			ChatAndHelpParts(gameUI.GetComponent<GameUI>());
			GameParts(_gameInstance.GetComponent<GameInstance>(), gameUI.GetComponent<GameUI>().ResourcePanel);
			_gameInstance.GetComponent<GameInstance>().MainGameCamera.gameObject.AddComponent<Camera>();
			// The news panel's list entries: a text in a list item.
			NewsPanel news = windowMgr.WindowTemplates[0].GetComponent<MainMenu>().Princes.NewsPanelPrefab;
			foreach (GameObject prototype in new[] { news.NewsHeadingPrototype, news.NewsTextPrototype, news.NewsBulletPrototype })
			{
				prototype.AddComponent<UIListItemContainer>();
				Child(prototype, "Text").AddComponent<SpriteText>();
			}
			// The crown packs' list entries: a BuyGemsEntry in a list item, over its "Back".
			GameObject gemsEntry = windowMgr.WindowTemplates.Find(window => window.name == "AddGems").GetComponent<BuyGemsPanel>().EntryPrototype;
			gemsEntry.AddComponent<UIListItemContainer>();
			Child(gemsEntry, "Back").AddComponent<BTButton>();
			Placeholders(gemsEntry.AddComponent<BuyGemsEntry>(), 0);
			// The market's and the boss list's entries: the entry's script in a list item, over the parts it finds by name.
			GameObject storeEntry = windowMgr.WindowTemplates.Find(window => window.name == "Market").GetComponent<MarketStock>().Stock.EntryPrototype;
			foreach (string part in new[] { "Back", "BuyButton", "Highlight" })
				Child(storeEntry, part).AddComponent<BTButton>();
			foreach (string part in new[] { "DescLabel", "CostLabel", "Num", "Discount", "Inventory" })
				Child(storeEntry, part).AddComponent<SpriteText>();
			Child(storeEntry, "CurrencyIcon").AddComponent<PackedSprite>();
			Child(storeEntry, "BlueprintBack");
			storeEntry.AddComponent<UIListItemContainer>();
			Placeholders(storeEntry.AddComponent<LibraryStoreEntry>(), 0);
			SelectBossPanel selectBoss = windowMgr.WindowTemplates.Find(window => window.name == "SelectBoss").GetComponent<SelectBossPanel>();
			foreach (GameObject prototype in new[] { selectBoss.EntryPrototype, selectBoss.InvitePrototype, selectBoss.BossMapPrototype })
			{
				prototype.AddComponent<UIListItemContainer>();
				Child(prototype, "Back").AddComponent<BTButton>();
				Placeholders(prototype.AddComponent<SelectBossEntry>(), 0);
			}
			// The royal report's rows: a line's ReportItem, and the loot's ReportLootItem, in a list item.
			RoyalReport report = windowMgr.WindowTemplates.Find(window => window.name == "RoyalReport").GetComponent<RoyalReport>();
			report.ListItemPrefab.AddComponent<UIListItemContainer>();
			Placeholders(report.ListItemPrefab.AddComponent<ReportItem>(), 0);
			report.ListItemLootPrefab.AddComponent<UIListItemContainer>();
			report.ListItemLootPrefab.AddComponent<ReportLootItem>();
			PlayParts(gameUI.GetComponent<GameUI>(), mouseoverMgr, woPrefabs.PrefabEntries[0].Prefab, globals);
			RendererParts(woPrefabs);
			windowMgr.WindowTemplates.Find(window => window.name == "Register").GetComponent<RegistrationPanel>().MinPasswordLength = 6;
			// The booster window's places for the blueprints it unwraps, one a second (a booster holds three).
			UnwrapBoosterPanel unwrap = windowMgr.WindowTemplates.Find(window => window.name == "UnwrapBooster").GetComponent<UnwrapBoosterPanel>();
			unwrap.AwardLocations = new[] { Child(unwrap.gameObject, "Award0").transform, Child(unwrap.gameObject, "Award1").transform, Child(unwrap.gameObject, "Award2").transform };
			unwrap.TimeBetweenAwards = 1f;
			for (int i = 0; i < Wiring.GetLength(0); i++)
				Wire(Wiring[i, 0], Wiring[i, 1]);
			for (int i = 0; i < ScreensWiring.GetLength(0); i++)
				Wire(ScreensWiring[i, 0], ScreensWiring[i, 1]);
			for (int i = 0; i < Texts.GetLength(0); i++)
				Find(Texts[i, 0]).GetComponent<SpriteText>().Text = Texts[i, 1];
			foreach (GameObject root in _roots)
			{
				if (root.transform != _prefabs)
					root.SetActive(true);
			}
		}

		// Ends the scene: OnApplicationQuit, then every object the scene and the game made is destroyed.
		public static void Quit()
		{
			Engine.Quit();
			_roots.Clear();
		}

		// Gives each public Component or GameObject field still empty a blank object of the field's type: a child
		// named after the field, or, for a prefab (a field named "...Prefab"), an object under "Prefabs"; then does the same for its fields. A field
		// for one of the game's managers points at the GameInstance prefab's, as the scene's did.
		public static void Placeholders(Component component, int depth)
		{
			if (depth > MaxDepth || component is Transform)
				return;
			List<Component> added = new List<Component>();
			foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				Type type = field.FieldType;
				bool isList = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
				if (field.GetValue(component) == null && (type.IsArray || isList || type == typeof(string)))
				{
					// A field Unity saves is never null: an empty array or list, an empty string.
					field.SetValue(component, type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : isList ? Activator.CreateInstance(type) : string.Empty);
					continue;
				}
				bool isComponent = typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(MonoBehaviour);
				if (!(isComponent || type == typeof(GameObject)) || (Object)field.GetValue(component) != null)
					continue;
				Component manager = isComponent && type != typeof(Transform) ? Manager(type) : null;
				if (manager != null)
				{
					field.SetValue(component, manager);
					continue;
				}
				GameObject go = new GameObject(field.Name);
				go.transform.parent = field.Name.EndsWith("Prefab") ? _prefabs : component.transform;
				// A prefab named after one of the game's scripts carries it.
				Type script = type == typeof(GameObject) ? typeof(GameInstance).Assembly.GetType(field.Name.EndsWith("Prefab") ? field.Name.Substring(0, field.Name.Length - "Prefab".Length) : field.Name) : null;
				if (script != null && typeof(Component).IsAssignableFrom(script))
				{
					added.Add(go.AddComponent(script));
					field.SetValue(component, go);
				}
				else if (type == typeof(GameObject))
					field.SetValue(component, go);
				else if (type == typeof(Transform))
					field.SetValue(component, go.transform);
				else
				{
					added.Add(go.AddComponent(type));
					field.SetValue(component, added[added.Count - 1]);
				}
			}
			foreach (Component placeholder in added)
				Placeholders(placeholder, depth + 1);
		}

		// What the game's objects and prefabs carry beside their scripts, which the game reads from them.
		private static void GameParts(GameInstance game, ResourcesPanel resources)
		{
			game.BubbleTextMgr.EntryPrefab = Prefab("EntryPrefab", typeof(BubbleTextEntry), typeof(SpriteText));
			game.NavPointerMgr.NavPointerPrefab.AddComponent<EZScreenPlacement>();
			// The world's main camera, to which the UI hands the pointer when no control is under it.
			game.CameraController.WorldCameraLayers.Add(new WorldCameraLayer { Name = "World", IsMainCamera = true, IsUICamera = true });
			GameObject terrain = Prefab("TerrainObjectPrefab", typeof(TerrainRenderObject));
			// Its blank atlas: the sixteen border transitions, then a flower for each player.
			TerrainRenderObject terrainRender = terrain.GetComponent<TerrainRenderObject>();
			terrainRender.TransitionAtlas = new Texture2D(256, 128);
			terrainRender.TransitionAtlasUVs = new Rect[32];
			for (int tile = 0; tile < 32; tile++)
				terrainRender.TransitionAtlasUVs[tile] = new Rect(tile % 8 / 8f, tile / 8 / 4f, 1 / 8f, 1 / 4f);
			foreach (Type mesh in new[] { typeof(TerrainBaseMeshObject), typeof(PlayerBorderMeshObject), typeof(FlowerMeshObject) })
			{
				GameObject part = Child(terrain, mesh.Name);
				part.AddComponent<MeshFilter>();
				part.AddComponent<MeshRenderer>().material = new Material(mesh.Name);
				part.AddComponent(mesh);
			}
			game.MasterRenderMgr.TerrainRenderMgr.TerrainObjectPrefab = terrain;
			Child(game.MasterRenderMgr.CostButton.gameObject, "cost_text").AddComponent<SpriteText>();
			// The chest an unopened golden good waits in for its player, with the beam over it.
			TreasureChest chest = game.GameInputMgr.TreasurePrefabMgr.TreasurePrefab.AddComponent<TreasureChest>();
			chest.Beam = Prefab("BeamPrefab", typeof(BeamRender));
			Placeholders(chest, 1);
			Placeholders(chest.Beam.GetComponent<BeamRender>(), 1);
			// The resources panel: a back for each slot (the six basic resources, then the prince's inventory) in rows
			// of three; each entry is a radio button that picks the resource to place and tells the panel (a guest's pick of
			// the transfer station asks it to register). The entry's prefab is the panel's, in an inactive object of it, so that
			// the Game window's copy of the panel is the one its entries call.
			GameObject entry = resources.ResourceEntryPrefab;
			entry.transform.parent = Child(resources.gameObject, "Prototypes").transform;
			entry.transform.parent.gameObject.SetActive(false);
			UIRadioBtn radio = entry.AddComponent<UIRadioBtn>();
			radio.scriptWithMethodToInvoke = resources;
			radio.methodToInvoke = "OnEntrySelected";
			entry.GetComponent<ResourceEntry>().ResourceButton = entry.AddComponent<ResourceButton>();
			Placeholders(resources.PickupGO.AddComponent<ResourceEntry>(), 1);
			for (int slot = 0; slot < 12; slot++)
			{
				GameObject back = Child(resources.gameObject, "Back" + slot);
				back.transform.localPosition = new Vector3(slot % 3 * 40f, -slot / 3 * 40f, 0f);
				resources.GameObjectBacks.Add(back.AddComponent<PackedSprite>());
			}
		}

		// The court's menus sit on the Court window itself, where it finds them (Court.Awake); each menu's list entry
		// carries its entry script in a list item.
		private static void CourtParts(Court court, GoodsPrefabContainer goods)
		{
			CourtWindowLayout layout = court.GetComponent<CourtWindowLayout>();
			layout.GameGuiSkin = new GUISkin();
			// The filter's text entry, a sprite the layout draws its GUI text area over.
			layout.TextEntryArea.SetAnchor(SpriteRoot.ANCHOR_METHOD.UPPER_LEFT);
			layout.TextEntryArea.SetSize(200f, 30f);
			// Art the build does not have: every good is drawn by the blank prefab kept for goods without their own ("multi").
			GameObject good = Prefab("GoodPrefab", typeof(GoodIconSprite), typeof(GoodProxy), typeof(GoodRender));
			good.AddComponent<MeshRenderer>().material = new Material("GoodPrefab");
			GoodRender render = good.GetComponent<GoodRender>();
			render.GoodSprite = good.GetComponent<GoodIconSprite>();
			render.GoodProxy = good.GetComponent<GoodProxy>();
			render.SpriteMaterial = new Material("GoodPrefab");
			render.SpriteContainerPrefab = Prefab("SpriteContainerPrefab", typeof(PackedSprite));
			goods.PrefabEntries.Add(new GoodsPrefabEntry { Key = "multi", Prefab = good, IconPrefab = good });
			foreach (RecipeScrollListMenu menu in court.gameObject.GetComponents<RecipeScrollListMenu>())
			{
				menu.EntryPrefab.AddComponent<UIListItemContainer>();
				Component entry = menu.EntryPrefab.AddComponent(menu is UpgradeMenu ? typeof(UpgradeEntry) : typeof(CrafterEntry));
				Placeholders(entry, 1);
				BTButton button = entry is UpgradeEntry ? ((UpgradeEntry)entry).TrainButton : ((CrafterEntry)entry).SetRecipeButton;
				button.scriptWithMethodToInvoke = (MonoBehaviour)entry;
				button.methodToInvoke = entry is UpgradeEntry ? "OnTrainButtonClicked" : "OnSetRecipeButtonClicked";
				// Each menu's list button goes back from a crafter's page to the list (the court's); the crafter's page's back
				// and forward buttons go through the pages seen.
				menu.ListButton.scriptWithMethodToInvoke = court;
				menu.ListButton.methodToInvoke = "OnListButtonClicked";
				if (menu is DetailedCrafterMenu)
				{
					menu.BackButton.scriptWithMethodToInvoke = menu.ForwardButton.scriptWithMethodToInvoke = menu;
					menu.BackButton.methodToInvoke = "OnBackButtonClicked";
					menu.ForwardButton.methodToInvoke = "OnForwardButtonClicked";
				}
			}
			// The vault's rows: a list item of three slots.
			VaultScrollList vaultList = court.GetComponent<VaultContainer>().VaultPrefab.gameObject.AddComponent<VaultScrollList>();
			Placeholders(vaultList, 1);
			vaultList.EntryPrefab.AddComponent<UIListItemContainer>();
			for (int slot = 0; slot < 3; slot++)
				Placeholders(Child(vaultList.EntryPrefab, "Slot" + slot).AddComponent<InventorySlot>(), 2);
		}

		// The vault's panels hand clicks to the vault; each slot row numbers its slots; the prince's panel has a back for
		// each of its slots (its basic plans, then those it may choose); the books both panels show are one prototype.
		private static void VaultParts(Vault vault)
		{
			GameObject book = Prefab("BookPrototype", typeof(LibraryBook), typeof(UIStateToggleBtn));
			book.GetComponent<LibraryBook>().Button = book.GetComponent<UIStateToggleBtn>();
			Placeholders(book.GetComponent<LibraryBook>(), 1);
			Placeholders(book.GetComponent<UIStateToggleBtn>(), 1);
			vault.VaultInventoryPanel.InventoryMgr = vault;
			vault.VaultInventoryPanel.BookPrototype = book;
			vault.VaultInventoryPanel.BuySlotButtonPrototype = Prefab<UIButton>("BuySlotButtonPrototype");
			vault.PrinceInventory.InventoryMgr = vault;
			vault.PrinceInventory.BookPrototype = book;
			for (int slot = 0; slot < 18; slot++)
			{
				GameObject back = Child(vault.PrinceInventory.gameObject, "Back" + slot);
				back.transform.localPosition = new Vector3(slot % 6 * 40f, -slot / 6 * 40f, 0f);
				vault.PrinceInventory.GameObjectBacks.Add(back.AddComponent<PackedSprite>());
			}
			VaultScrollList vaultList = vault.GetComponent<VaultScrollList>();
			for (int slot = 0; slot < 3; slot++)
				vaultList.EntryPrefab.transform.Find("Slot" + slot).GetComponent<InventorySlot>().Column = slot;
			Wire("Prefabs/VaultPrefab/ActionButton", "OnCommitVault");
			Wire("Prefabs/VaultPrefab/PrinceInventory/BuySlotButton", "OnInventoryPurchasedButtonClicked");
		}

		// What the in-world HUD, tooltips and debug windows carry: the clock on the timer area, the income panel on the score
		// area, a tooltip on each world object shown by the default mouseover display, the debug settings window, the movie
		// capture's GUI on the clear camera.
		private static void PlayParts(GameUI gameUI, MouseoverMgr mouseoverMgr, GameObject woPrefab, GameObject globals)
		{
			Placeholders(gameUI.TimerArea.AddComponent<Timer>(), 1);
			Child(gameUI.ScoreArea, "Label").AddComponent<SpriteText>();
			Child(Child(gameUI.ScoreArea, "Bar"), "Text").AddComponent<SpriteText>();
			gameUI.ScoreArea.AddComponent<PlayerIncomePanel>();
			woPrefab.AddComponent<MouseoverWO>().WorldObjectProxy = woPrefab.GetComponent<WorldObjectProxy>();
			GameObject display = Prefab("MouseoverDisplayPrefab", typeof(MouseoverDisplayBasic));
			Placeholders(display.GetComponent<MouseoverDisplayBasic>(), 1);
			display.GetComponent<MouseoverDisplayBasic>().MouseoverBack.gameObject.AddComponent<BTButton>();
			mouseoverMgr.DisplayPrefabs.Add(new MouseoverDisplayEntry { Key = "default", Prefab = display });
			Placeholders(Child(globals, "DebugSettingsWin").AddComponent<DebugSettingsWin>(), 1);
			Find("UI/Clear Camera").gameObject.AddComponent<MovieCaptureGUI>();
		}

		// The kinds whose renderers the game messages get a prefab of their own that carries them, beside the blank one: an
		// ant's renderer takes the moves its ant sends it (AddMoveDesc). The renderer and the tooltip read the prefab's own
		// proxy and parts, as Unity's Reset set them.
		private static void RendererParts(WOPrefabContainer woPrefabs)
		{
			GameObject ant = Prefab("WOAntPrefab", typeof(WorldObjectProxy), typeof(MouseoverWO), typeof(AnimPackage), typeof(WORenderAnt));
			WORenderAnt render = ant.GetComponent<WORenderAnt>();
			render.WorldObjectProxy = ant.GetComponent<MouseoverWO>().WorldObjectProxy = ant.GetComponent<WorldObjectProxy>();
			render.AnimPackage = ant.GetComponent<AnimPackage>();
			render.Mouseover = ant.GetComponent<MouseoverWO>();
			foreach (Component part in ant.GetComponents<Component>())
				Placeholders(part, 1);
			woPrefabs.PrefabEntries.Add(new WOPrefabEntry { Key = "wo_ant", Prefab = ant, IconPrefab = woPrefabs.PrefabEntries[0].IconPrefab });
			// A world object's messages (a sign post's, any terrain object's the editor gave them, a lost ant's) show over it:
			// its monitor makes the dialog prefab, whose panel holds the message's text on a back fitted to it, beside the alert.
			GameObject dialog = Prefab("DialogPrefab", typeof(WORenderDialog));
			WORenderDialog dialogRender = dialog.GetComponent<WORenderDialog>();
			dialogRender.DialogGO = Child(dialog, "DialogGO");
			dialogRender.DialogPanel = dialogRender.DialogGO.AddComponent<UIPanel>();
			dialogRender.AutoFitBackToText = dialogRender.DialogGO.AddComponent<AutoFitBackToText>();
			dialogRender.AutoFitBackToText.Back = Child(dialogRender.DialogGO, "Back").AddComponent<BTButton>();
			dialogRender.AutoFitBackToText.Text = dialogRender.DialogText = Child(dialogRender.DialogGO, "DialogText").AddComponent<SpriteText>();
			dialogRender.AlertNode = Child(dialog, "AlertNode");
			dialogRender.AlertNode.AddComponent<Animation>();
			foreach (GameObject prefab in new[] { woPrefabs.PrefabEntries[0].Prefab, ant })
			{
				WORenderDialogMonitor monitor = prefab.AddComponent<WORenderDialogMonitor>();
				monitor.DialogPrefab = dialog;
				monitor.WorldObjectProxy = prefab.GetComponent<WorldObjectProxy>();
				monitor.MouseoverWO = prefab.GetComponent<MouseoverWO>();
			}
		}

		// The chat and help windows the Game window makes from its prefabs once a game runs (GameUI.Update), so the scene
		// left its fields for them empty. The chat's list entries: a heading text, and a ChatItem for a name, a text or a
		// location; its text entry, a sprite the layout draws its GUI text area over. The help's entries: a HelpItem's text.
		private static void ChatAndHelpParts(GameUI gameUI)
		{
			Object.DestroyImmediate(gameUI.ChatGlobalWindow.gameObject);
			Object.DestroyImmediate(gameUI.HelpWindow.gameObject);
			gameUI.ChatGlobalWindow = null;
			gameUI.HelpWindow = null;
			ChatGlobalWindow chat = gameUI.GlobalChatPrefab.AddComponent<ChatGlobalWindow>();
			Placeholders(chat, 1);
			ChatGlobalWindowLayout layout = gameUI.GlobalChatPrefab.AddComponent<ChatGlobalWindowLayout>();
			layout.ChatGlobalWindow = chat;
			layout.Back = chat.Back;
			layout.ScrollArea = chat.ScrollList;
			layout.Slider = chat.Slider;
			Placeholders(layout, 1);
			chat.Back.SetSizeOnScreen(300f, 0f);
			layout.TextEntryArea.SetAnchor(SpriteRoot.ANCHOR_METHOD.UPPER_LEFT);
			layout.TextEntryArea.SetSize(280f, 40f);
			chat.ChatHeadingPrototype.AddComponent<UIListItemContainer>();
			Child(chat.ChatHeadingPrototype, "Text").AddComponent<SpriteText>();
			foreach (GameObject prototype in new[] { chat.ChatNamePrototype, chat.ChatTextPrototype, chat.ChatLocationPrototype })
			{
				prototype.AddComponent<UIListItemContainer>();
				Placeholders(prototype.AddComponent<ChatItem>(), 2);
			}
			HelpWindow help = gameUI.HelpPrefab.AddComponent<HelpWindow>();
			Placeholders(help, 1);
			foreach (GameObject prototype in new[] { help.TitlePrototype, help.ParagraphPrototype, help.LinkPrototype })
			{
				prototype.AddComponent<UIListItemContainer>();
				prototype.AddComponent<HelpItem>().Text = Child(prototype, "Text").AddComponent<SpriteText>();
			}
		}

		// The tutorial bundle's script (Data/TutorialBundle.xml, each event as its asset held it), and the prompts the tutorial
		// and the hints show: the GameInstance's hint prompt prefab, whose back and close button the player clicks.
		private static void TutorialParts(TutorialBundle bundle, GameInstance game)
		{
			Type[] entries = Array.FindAll(typeof(TutorialEntry).Assembly.GetTypes(), type => typeof(TutorialEntry).IsAssignableFrom(type) && !type.IsAbstract);
			// Unity keeps an asset's fields, not its properties.
			XmlAttributeOverrides fieldsOnly = new XmlAttributeOverrides();
			HashSet<Type> done = new HashSet<Type>();
			foreach (Type entry in entries)
			{
				for (Type type = entry; type != null && done.Add(type); type = type.BaseType)
				{
					foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
						fieldsOnly.Add(type, property.Name, new XmlAttributes { XmlIgnore = true });
				}
			}
			using (FileStream file = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Data", "TutorialBundle.xml")))
				bundle.Events = (List<TutorialEvent>)new XmlSerializer(typeof(List<TutorialEvent>), fieldsOnly, entries, null, null).Deserialize(file);
			foreach (string style in new[] { "standard", "ant" })
				game.TutorialMgrPrefab.GetComponent<TutorialMgr>().HintPromptPrefabs.Add(new HintPromptPrefabEntry { Key = style, Prefab = game.HintPromptPrefab });
			// The hints' prompts are keyed by their config's display style, "Standard" where a hint gives none (HintDesc).
			game.HintMgr.HintPromptPrefabs.Add(new HintPromptPrefabEntry { Key = "Standard", Prefab = game.HintPromptPrefab });
			Wire("Prefabs/HintPromptPrefab/Back", "OnClicked");
			Wire("Prefabs/HintPromptPrefab/CloseButton", "OnCloseClicked");
		}

		// The object at the path from a scene root; a missing last part is made.
		private static Transform Find(string path)
		{
			int split = path.IndexOf('/');
			Transform root = _roots.Find(candidate => candidate.name == path.Substring(0, split)).transform;
			Transform found = root.Find(path.Substring(split + 1));
			if (found != null)
				return found;
			int last = path.LastIndexOf('/');
			return Child(Find(path.Substring(0, last)).gameObject, path.Substring(last + 1)).transform;
		}

		private static void Wire(string path, string method)
		{
			Transform at = Find(path);
			AutoSpriteControlBase control = at.GetComponent<AutoSpriteControlBase>() ?? at.gameObject.AddComponent<UIButton>();
			for (Transform script = at; control.scriptWithMethodToInvoke == null; script = script.parent)
			{
				foreach (MonoBehaviour candidate in script.gameObject.GetComponents<MonoBehaviour>())
				{
					if (control.scriptWithMethodToInvoke == null && candidate.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null)
						control.scriptWithMethodToInvoke = candidate;
				}
			}
			control.methodToInvoke = method;
		}

		// The GameInstance prefab's own component of that type, or one of its managers'.
		private static Component Manager(Type type)
		{
			foreach (Component found in _gameInstance.GetComponentsInChildren(type, true))
			{
				if (found.transform == _gameInstance.transform || found.transform.parent == _gameInstance.transform)
					return found;
			}
			return null;
		}

		private static KeyValuePair<string, Type> Template<T>(string name) where T : Window
		{
			return new KeyValuePair<string, Type>(name, typeof(T));
		}

		// A scene object at the top; kept inactive until the whole scene is made.
		private static GameObject Root(string name)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			_roots.Add(go);
			return go;
		}

		private static GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			return go;
		}

		private static GameObject Prefab<T>(string name) where T : Component
		{
			return Prefab(typeof(T), name);
		}

		private static GameObject Prefab(Type type, string name)
		{
			return Prefab(name, type);
		}

		private static GameObject Prefab(string name, params Type[] types)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = _prefabs;
			foreach (Type type in types)
				go.AddComponent(type);
			return go;
		}
	}
}
