using System;
using System.Linq;
using LanleVoHost;
using PlayerIOClient;
using LanleVo.Simulation;
using UnityEngine;

namespace LanleVo.Tests
{
	using Xunit;
	using static ScreensTests;
	using Assert = Xunit.Assert;

	// The map editor's admin menu, online (its edit lobby is the service's map descriptions; Standalone has none), with an
	// editor of the test's own, clicked through Unity's immediate-mode GUI as the game draws it.
	[Collection("Engine")]
	public class EditorTests : OwnPlayerTests
	{
		public EditorTests(OnlineTests.ServiceFixture fixture) : base(fixture)
		{
		}

		// Starts online and signs up a new player, which an administrator makes an admin and editor in its record; the
		// client reads the record again.
		private static void StartAsEditor()
		{
			StartAsNewPlayer();
			bool? saved = null;
			Globals.ConnectionMgr.Client.BigDB.Load("PlayerObjects", Globals.ConnectionMgr.Client.ConnectUserId, playerObj =>
			{
				playerObj.Set("IsAdmin", true);
				playerObj.Set("IsEditor", true);
				playerObj.Save(true, () => saved = true, error => saved = false);
			});
			Until(() => saved != null);
			// Its first prince becomes its editor prince, the one the map-desc menu launches worlds with.
			saved = null;
			Globals.ConnectionMgr.Client.BigDB.Load("Princes", Globals.ConnectionMgr.PlayerDescription.PrinceDescriptions[0].PrinceID, princeObj =>
			{
				princeObj.Set("IsEditorPrince", true);
				princeObj.Save(true, () => saved = true, error => saved = false);
			});
			Until(() => saved != null);
			Globals.ConnectionMgr.RefreshPlayerDescription();
			Until(() => Globals.ConnectionMgr.PlayerDescription.IsEditor);
		}

		// Shift+Alt+D and the debug settings' "Edit" mode: the main menu shows the map-desc menu in place of the princes. A
		// new map is committed from its Create page (its key: the Clear button's "default" and the typed rest), and listed.
		// The list is filtered to it.
		internal static string CommitMap(bool savedWorld)
		{
			string key = "default_" + Guid.NewGuid().ToString("N").Substring(0, 8);
			PlayerPrefs.SetString("MapEditor_MapsFilter", key);
			PlayerPrefs.SetInt("MapEditor_MapsFilter_PopSeg_None", 1);
			StartAsEditor();
			Until("Name: Prince ");
			Do("key LeftShift+LeftAlt+D");
			Until("gui: [ ] Edit");
			Do("click gui [ ] Edit");
			Until("gui: Create");
			Assert.DoesNotContain("MainMenu/Princes", Program.Screen());
			// A click shows in the frame after it.
			Do("click gui Create", "click gui Clear", "frames 1", "click gui default");
			Input.Type(key.Substring("default".Length));
			Do("frames 1");
			if (savedWorld)
				Do("click gui [ ] UseSavedWorld");
			Do("click gui Commit");
			Until("gui: Committed " + key);
			Do("click gui List");
			Until("(" + key + ")");
			return key;
		}

		// Promoted to test, the listed map shows that test has its latest save; committed again from its Edit page, it is a
		// new save that test has not, until the next promote.
		[Fact]
		public void MapDescIsCreatedAndPromotedInTheEditModesMenu()
		{
			string key = CommitMap(false);
			Assert.DoesNotContain("gui: Launch World", Program.Screen());
			Do("click gui [ ] Test has latest");
			Until(() => Program.Screen().Contains("| Promoted " + key + " to Test"));
			Until("gui: [x] Test has latest");
			ClickUntil("Edit", "gui: Done");
			Do("click gui Commit");
			Until("| Committed " + key);
			Do("click gui Done");
			Until("gui: [ ] Test has latest");
		}

		// A map's world launched from the map-desc menu is an edit game: the in-world editor shows, and taking the map's
		// ownership is an edit the world's server makes.
		[Fact]
		public void MapWorldIsEditedInTheInWorldEditor()
		{
			string key = CommitMap(true);
			// The editor hides the Game window while the map is not being tested.
			LaunchMapWorldAsOwner();
			Assert.Contains("gui: " + key, Program.Screen());
			// The owner clears the harvestables and saves the map; its world launched again is the one saved.
			Assert.Contains(Globals.GameInstance.Game.WorldObjectsMgr.AllWorldObjects, wo => wo is WOHarvestable);
			ClearAllHarvestables();
			Do("click gui Save");
			// The save is the map's Binary, from which the map-desc menu's resource test builds the world.
			MapDescResourceData_GUI resources = new MapDescResourceData_GUI(Globals.GameInstance.Game.MapDesc, Globals.ConnectionMgr.LibraryConfig) { Response = "Map not saved?" };
			Until(() =>
			{
				if (resources.Response == "Map not saved?")
					resources.GenerateData();
				return resources.Response == "Success";
			});
			Globals.GameInstance.ReturnToMainMenu(leaving => { });
			Until("Caption: Return to lobby?");
			Do("press TwoButtonMessageBoxPrefab(Clone)/Back");
			Until("gui: Launch World");
			// The room may not have closed yet (the leave and the join race to the service): its owner is then still set.
			Do("click gui Launch World");
			Until("gui: Take Ownership");
			Assert.DoesNotContain(Globals.GameInstance.Game.WorldObjectsMgr.AllWorldObjects, wo => wo is WOHarvestable);
			// The boss gets a miniboss of difficulty 1 (Config.xml's snowman); the editor's Regen makes the map's world anew on
			// its server (the palaces, the boss's ice fortress, the miniboss's ice fort with its totems, the harvestables), and
			// the editor joins it again.
			RegenWithAMiniboss();
			Until("wo_icefortress at ");
			Assert.Contains("wo_icefort at ", Program.Screen());
			Assert.Contains("wo_icetotem at ", Program.Screen());
		}

		// A map committed as CommitMap does, copied by the map-desc menu's own copy onto a live map's key (the Create page
		// makes keys that start with "default" only), and the list filtered to the copy.
		internal static void CommitMapAs(string liveKey, bool savedWorld)
		{
			string key = CommitMap(savedWorld);
			Globals.ConnectionMgr.SendMapDescCopyRequest(key, liveKey);
			Until("| Copied " + key + " to " + liveKey);
			PlayerPrefs.SetString("MapEditor_MapsFilter", liveKey);
			Until("(" + liveKey + ")");
		}

		// Clicks the GUI control until what it shows is drawn: a redraw after a late answer of the service may have moved the
		// control between the frame it was found in and the click.
		internal static void ClickUntil(string control, string shows)
		{
			for (int tries = 0; tries < 5 && !Program.Screen().Contains(shows); tries++)
				Do("click gui " + control, "frames 1");
			Until(shows);
		}

		// Types into the GUI text field drawn that many controls after the label (an empty one shows no text to click by).
		internal static void TypeAfter(string label, int after, string text)
		{
			Until("gui: " + label);
			Rect field = GUILayoutUtility.DrawnAt[GUILayoutUtility.Drawn.LastIndexOf(label) + after];
			Do("click " + (int)field.center.x + " " + (int)(Screen.height - field.center.y));
			Input.Type(text);
			Do("frames 1");
		}

		// The boss given a miniboss of difficulty 1 (Config.xml's snowman, whose totems want water and wood) in the in-world
		// editor's Bosses mode, and the Regen, whose world the editor joins again and shows; the Regen logs no error (the old
		// world's pieces run until the frame's end).
		internal static void RegenWithAMiniboss()
		{
			ClickUntil("Bosses", "gui: Add MiniBoss Description");
			ClickUntil("Add MiniBoss Description", "gui: Number");
			TypeAfter("Number", 1, "1");
			TypeAfter("    Difficulty Range: ", 2, "1");
			TypeAfter("    Difficulty Range: ", 4, "1");
			GameInstance saved = Globals.GameInstance;
			int errors = Log.LogEntries.Count(entry => entry.LogType <= Log.LogType.Error);
			Do("press MapEditorPrefab(Clone)/RegenerateButton");
			Until(() => Globals.GameInstance != null && Globals.GameInstance != saved && Globals.GameInstance.Game.WorldObjectsMgr.AllWorldObjects.Exists(wo => wo is WOHarvestable));
			Until("gui: Misc");
			Assert.Equal(errors, Log.LogEntries.Count(entry => entry.LogType <= Log.LogType.Error));
		}

		// The map-desc menu's Launch World: the map's world, whose ownership its editor then takes.
		internal static void LaunchMapWorldAsOwner()
		{
			Do("click gui Launch World");
			TakeOwnership();
		}

		// The in-world editor's Take Ownership, in a world no editor owns.
		internal static void TakeOwnership()
		{
			Until("gui: Owner: <none>");
			Do("click gui Take Ownership");
			Until("gui: Owner: " + Globals.GameInstance.LocalPlayer.DisplayNameWithoutTitle);
		}

		// The in-world editor's Misc mode: every harvestable taken from the world.
		internal static void ClearAllHarvestables()
		{
			Do("click gui Misc", "frames 1", "click gui Clear All Harvestables", "frames 1");
			Do("press TwoButtonMessageBoxPrefab(Clone)/Back");
			Until(() => !Globals.GameInstance.Game.WorldObjectsMgr.AllWorldObjects.Exists(wo => wo is WOHarvestable));
		}

		// The in-world editor's Save, then its Deployment mode's Promote To Live, until the map's promote history, as the
		// map-desc menu shows it, holds the editor's promote to live.
		internal static void SaveAndPromoteToLive(string mapKey)
		{
			Do("click gui Save", "click gui Deployment", "frames 1", "click gui Promote To Live");
			Until("Caption: Are you sure?");
			Do("press TwoButtonMessageBoxPrefab(Clone)/Back");
			string editor = Globals.GameInstance.LocalPlayer.DisplayNameWithoutTitle;
			MapDescPromoteHistoryEntry[] history = new MapDescPromoteHistoryEntry[0];
			Until(() =>
			{
				if (history == null || Array.Exists(history, entry => entry.PromoteMode == "Live" && entry.PromotedBy == editor))
					return history != null;
				history = null;
				Globals.ConnectionMgr.RequestMapDescPromoteHistory(mapKey, entries => history = entries);
				return false;
			});
		}

		// The in-world editor's Placement mode: the item picked from its list, put on the world's tile (for the player the
		// editor has selected, player 1 by default).
		internal static void Place(string item, int x, int y)
		{
			Do("click gui " + item, "frames 1", "click world " + (x + 0.5f) + " " + (y + 0.5f));
			Until(() => Globals.GameInstance.Game.World.GetTerrainObject(new WorldLoc(x, y)) != null);
		}

		// A dialog added in the in-world editor's Dialogs mode, saved, and the map promoted to live from its Deployment mode
		// (the map is a copy of the committed one, under a live map's key): a player's new world on that map shows it.
		[Fact]
		public void IntroDialogPromotedFromTheInWorldEditorShowsInANewWorld()
		{
			CommitMapAs("map_hills", true);
			LaunchMapWorldAsOwner();
			ClickUntil("Dialogs", "Hide Game UI During Intros");
			ClickUntil("Add", "gui: Body");
			TypeAfter("Body", 1, "The hills await.");
			SaveAndPromoteToLive("map_hills");
			StartHillsWorldAsNewPlayer();
			Until("The hills await.");
		}

		// A level 2 prince of a new player plays the hills (the map a prince plays after the required ones), picked from the
		// boss list.
		internal static void StartHillsWorldAsNewPlayer()
		{
			StartAsNewPlayer();
			bool? set = null;
			PrinceDescription.SetAbsoluteXPForPrince(Globals.ConnectionMgr.Client.BigDB, Globals.ConnectionMgr.LibraryConfig, Globals.ConnectionMgr.Client.ErrorLog,
				Globals.ConnectionMgr.PlayerDescription.PrinceDescriptions[0].PrinceID, 100, done => set = done);
			Until(() => set != null);
			Globals.ConnectionMgr.RefreshPlayerDescription();
			Until("LevelText: 2");
			Do("press MainMenu/Princes/NewGamePanelPrefab(Clone)/ActionButton");
			Until("BossName: Hills");
			Do("press SelectBoss/ScrollList/EntryPrototype(Clone)/Button");
		}
	}
}
