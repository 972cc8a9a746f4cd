// Builds the game's startup scene in code, as Unity would load it: "Globals" and its managers, the UI cameras,
// EZ GUI's UIManager, the popups, the tagged containers, the window templates WindowMgr shows and the per-game
// GameInstance prefab. A public Component or GameObject field the scene would have filled gets a blank object
// of the field's type (Placeholders); prefabs and templates are kept under the inactive "Prefabs" object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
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
			Camera uiCamera = Child(ui, "UICamera").AddComponent<Camera>();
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
			goods.gameObject.tag = "GoodsPrefabContainer";
			woPrefabs.gameObject.tag = "WOPrefabContainer";

			foreach (KeyValuePair<string, Type> template in WindowTemplates)
			{
				GameObject window = Prefab(template.Value, template.Key);
				windowMgr.WindowTemplates.Add(window);
			}
			GameObject gameUI = windowMgr.WindowTemplates.Find(window => window.name == "Game");
			gameUI.tag = "GameUI";
			GameObject mapEditorDisplay = Root("MapEditorDisplay");
			mapEditorDisplay.tag = "MapEditorDisplay";
			mapEditorDisplay.AddComponent<MapEditorDisplay>();

			connectionMgr.GameInstancePrefab = _gameInstance;
			string config = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "Config.xml"));
			connectionMgr.TutorialBundle = new TutorialBundle { ConfigXmlFile = new TextAsset(config) };

			foreach (GameObject root in _roots)
			{
				foreach (Component component in root.GetComponentsInChildren(typeof(Component), true))
					Placeholders(component, 0);
			}
			gameUI.GetComponent<GameUI>().ResourcePanel.gameObject.tag = "ResourcesPanel";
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
		// named after the field, or, for a prefab, an object under "Prefabs"; then does the same for its fields. A field
		// for one of the game's managers points at the GameInstance prefab's, as the scene's did.
		public static void Placeholders(Component component, int depth)
		{
			if (depth > MaxDepth || component is Transform)
				return;
			List<Component> added = new List<Component>();
			foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				Type type = field.FieldType;
				if (field.GetValue(component) == null && (type.IsArray || type == typeof(string)))
				{
					// A field Unity saves is never null: an empty array, an empty string.
					field.SetValue(component, type.IsArray ? (object)Array.CreateInstance(type.GetElementType(), 0) : string.Empty);
					continue;
				}
				bool isComponent = typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(MonoBehaviour);
				if (!(isComponent || type == typeof(GameObject)) || (Object)field.GetValue(component) != null)
					continue;
				Component manager = isComponent ? Manager(type) : null;
				if (manager != null)
				{
					field.SetValue(component, manager);
					continue;
				}
				GameObject go = new GameObject(field.Name);
				go.transform.parent = field.Name.EndsWith("Prefab") ? _prefabs : component.transform;
				if (type == typeof(GameObject))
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
			GameObject go = new GameObject(name);
			go.transform.parent = _prefabs;
			go.AddComponent(type);
			return go;
		}
	}
}
