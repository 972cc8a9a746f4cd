using System;
using LanleVoHost;
using Xunit;

namespace LanleVo.Tests
{
	// Assembly-CSharp has an Assert of its own in the global namespace.
	using Assert = Xunit.Assert;

	// The client started as the host starts it (the same scene) runs until the main menu shows the player's princes.
	[Collection("Engine")]
	public class HostTests
	{
		private readonly PlayerIOService.Service _service;

		public HostTests(OnlineTests.ServiceFixture fixture)
		{
			_service = fixture.Service;
		}

		private static bool PrincesShown()
		{
			return Program.Screen().Contains("NewGamePanelPrefab(Clone)/Name: Prince ");
		}

		private static void StartUntilMainMenu(bool standalone)
		{
			Program.Start(standalone);
			try
			{
				for (int frame = 0; frame < 600 && !PrincesShown(); frame++)
					Program.Frames(1);
				Assert.True(PrincesShown(), Program.Screen());
			}
			finally
			{
				SceneBuilder.Quit();
			}
		}

		[Fact]
		public void StandaloneShowsMainMenu()
		{
			StartUntilMainMenu(true);
		}

		[Fact]
		public void OnlineShowsMainMenuAsGuest()
		{
			Environment.SetEnvironmentVariable("PLAYERIO_URL", _service.Url);
			StartUntilMainMenu(false);
		}
	}
}
