using System;
using LanleVoHost;
using UnityEngine;

namespace LanleVo.Tests
{
	using Xunit;
	using Assert = Xunit.Assert;

	// The tests that run the engine run one at a time and share one service stand-in: the guest a client registered
	// (kept in the PlayerPrefs) is found again by the next.
	[CollectionDefinition("Engine")]
	public class EngineCollection : ICollectionFixture<OnlineTests.ServiceFixture>
	{
	}

	// The main menu's jobs as the player does them: the client started as the host starts it (online against the
	// service stand-in, as a guest; or Standalone), its windows' controls pressed and typed into by their paths.
	[Collection("Engine")]
	public class MenuTests : IDisposable
	{
		private const string Logout = "press MainMenu/LogoutButtonPlacement";

		private readonly string _email = Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.org";

		public MenuTests(OnlineTests.ServiceFixture fixture)
		{
			Environment.SetEnvironmentVariable("PLAYERIO_URL", fixture.Url);
		}

		public void Dispose()
		{
			SceneBuilder.Quit();
		}

		private static void Start(bool standalone)
		{
			PlayerPrefs.SetString("LastLoginEmail", string.Empty);
			Program.Start(standalone);
			Until("Name: Prince ");
		}

		// Runs frames until the screen shows the text.
		private static void Until(string text)
		{
			for (int frame = 0; frame < 600 && !Program.Screen().Contains(text); frame++)
				Program.Frames(1);
			Assert.Contains(text, Program.Screen());
		}

		private static void Do(params string[] commands)
		{
			foreach (string command in commands)
				Assert.True(Program.Run(command));
		}

		private void Register()
		{
			Do(Logout, "press Register/AcceptsTerms", "type Register/EmailEntry " + _email, "type Register/PasswordEntry secret1",
				"type Register/RetypePasswordEntry secret1", "press Register/RegisterButton");
			Until("Logged in as " + _email);
		}

		[Fact]
		public void RegisteredPlayerRenamesOnceFreeThenIsAskedForCrowns()
		{
			Start(false);
			Register();
			Do(Logout, "press Account/ChangeName", "type ChangeName/Name Bobby", "press ChangeName/ChooseButton");
			Until("Logged in as Bobby");
			Do(Logout, "press Account/ChangeName", "type ChangeName/Name Robert", "press ChangeName/ChooseButton");
			Until("Caption: not enough crowns");
			Do("press TwoButtonMessageBoxPrefab(Clone)/Back");
			Until("window BuyGemsPanel");
		}

		[Fact]
		public void SignedOutPlayerRecoversPasswordAndLogsInAgain()
		{
			Start(false);
			Register();
			Do(Logout, "press Account/ChangePassword");
			Until("An email has been sent to " + _email);
			Do("press MessageBoxPrefab(Clone)/Back", "press Account/SignOut");
			Until("Guest (register)");
			Do(Logout, "press Register/LoginButton", "press Login/ForgotPasswordButton", "type ForgotPassword/EmailEntry nobody@example.org", "press ForgotPassword/SubmitButton");
			Until("We could not find an account for nobody@example.org.");
			Do("press MessageBoxPrefab(Clone)/Back", Logout, "press Register/LoginButton", "type Login/EmailEntry " + _email, "type Login/PasswordEntry wrong", "press Login/SignInButton");
			Until("PasswordWarning: password is incorrect");
			Do("type Login/PasswordEntry secret1", "press Login/SignInButton");
			Until("Logged in as " + _email);
		}

		// The vault holds no crowns: the booster is not bought, and buying crowns ends on the game's purchase error.
		[Fact]
		public void MarketWithoutCrownsLeadsToRefusedCrownPurchase()
		{
			Start(false);
			Register();
			Do("press MainMenu/LibraryButton");
			Until("DescLabel: Booster Pack");
			Do("press Market/Stock/ScrollList/EntryPrototype(Clone)/BuyButton");
			Until("Body: You do not have enough crowns to buy the Booster Pack.");
			Do("press TwoButtonMessageBoxPrefab(Clone)/Back", "press BuyGemsPanel/ScrollList/EntryPrototype(Clone)/Button");
			Until("Caption: purchase error");
		}

		// A prince past the required first map is offered the maps of its level to pick from.
		[Fact]
		public void LevelTwoPrinceChoosesAMap()
		{
			Start(false);
			ConnectionMgr connectionMgr = Globals.ConnectionMgr;
			bool? set = null;
			PrinceDescription.SetAbsoluteXPForPrince(connectionMgr.Client.BigDB, connectionMgr.LibraryConfig, connectionMgr.Client.ErrorLog,
				connectionMgr.PlayerDescription.PrinceDescriptions[0].PrinceID, 100, done => set = done);
			for (int frame = 0; frame < 300 && set == null; frame++)
				Program.Frames(1);
			connectionMgr.RefreshPlayerDescription();
			Until("LevelText: 2");
			Do("press MainMenu/Princes/NewGamePanelPrefab(Clone)/ActionButton");
			Until("window SelectBoss");
			Assert.Contains("BossName: " + connectionMgr.LibraryConfig.MapDescMgr.LookupMapDescShort("map_hills", LanleVo.Simulation.MapDescMode.Live).DisplayName, Program.Screen());
		}

		[Fact]
		public void NewsPanelShowsTheServiceNews()
		{
			Start(false);
			Until("Welcome to LanleVo.");
		}

		[Fact]
		public void LinksAudioAndFullscreenFromTheMenu()
		{
			Start(true);
			Application.ExternalRequests.Clear();
			bool fullscreen = Screen.fullScreen;
			Do("press MainMenu/TermsButton", "press MainMenu/PrivacyButton", "press MainMenu/ForumButton", "press MainMenu/StudioButton",
				"press MainMenu/AudioButton", "press MainMenu/FullscreenButton", "press Globals/NavPanel/NavPanelTab/Options");
			string requests = string.Join("\n", Application.ExternalRequests);
			foreach (string address in new[] { "termsofservice.html", "privacypolicy.html", "forum.example", "studio.example" })
				Assert.Contains(address, requests);
			Until("SoundText: Sound: Off");
			Assert.Contains("FullscreenText: Fullscreen: " + (fullscreen ? "Off" : "On"), Program.Screen());
		}
	}
}
