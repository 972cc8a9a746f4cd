using System;
using LanleVoHost;
using PlayerIOClient;
using UnityEngine;

namespace LanleVo.Tests
{
	using Xunit;
	using static ScreensTests;
	using Assert = Xunit.Assert;

	// The map editor's admin menu, online (its edit lobby is the service's map descriptions; Standalone has none), with an
	// editor of the test's own, clicked through Unity's immediate-mode GUI as the game draws it.
	[Collection("Engine")]
	public class EditorTests : IDisposable
	{
		public EditorTests(OnlineTests.ServiceFixture fixture)
		{
			Environment.SetEnvironmentVariable("PLAYERIO_URL", fixture.Service.Url);
		}

		// The client goes back to its guest, as logging out does, so that the next start is a guest's again.
		public void Dispose()
		{
			bool? guest = null;
			Globals.ConnectionMgr.BecomeGuest((success, message) => guest = success);
			Until(() => guest != null);
			SceneBuilder.Quit();
			Assert.True(guest);
		}

		// Starts online and signs up a new player, which an administrator makes an admin and editor in its record; the
		// client reads the record again.
		private static void StartAsEditor()
		{
			SceneBuilder.Quit();
			PlayerPrefs.SetString("LastLoginEmail", string.Empty);
			Program.Start(false);
			Until(() => Globals.ConnectionMgr.PlayerDescription != null);
			bool? registered = null;
			Globals.ConnectionMgr.Register(Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.org", "secret", (success, message) => registered = success);
			Until("Logged in as ");
			Assert.True(registered);
			bool? saved = null;
			Globals.ConnectionMgr.Client.BigDB.Load("PlayerObjects", Globals.ConnectionMgr.Client.ConnectUserId, playerObj =>
			{
				playerObj.Set("IsAdmin", true);
				playerObj.Set("IsEditor", true);
				playerObj.Save(true, () => saved = true, error => saved = false);
			});
			Until(() => saved != null);
			Globals.ConnectionMgr.RefreshPlayerDescription();
			Until(() => Globals.ConnectionMgr.PlayerDescription.IsEditor);
		}

		// Shift+Alt+D and the debug settings' "Edit" mode: the main menu shows the map-desc menu in place of the princes;
		// a new map description committed from its Create page is acknowledged and listed.
		[Fact]
		public void MapDescIsCreatedInTheEditModesMenu()
		{
			// The list's filter of maps without population segments starts unticked, as for a new editor.
			PlayerPrefs.SetInt("MapEditor_MapsFilter_PopSeg_None", 0);
			StartAsEditor();
			Until("Name: Prince ");
			Do("key LeftShift+LeftAlt+D");
			Until("gui: [ ] Edit");
			Do("click gui [ ] Edit");
			Until("gui: Create");
			Assert.DoesNotContain("MainMenu/Princes", Program.Screen());
			Do("click gui Create", "click gui Clear", "click gui [ ] UseSavedWorld", "click gui Commit");
			Until("gui: Committed default");
			Do("click gui List", "click gui [ ] None");
			Until("gui: default  (default)");
		}
	}
}
