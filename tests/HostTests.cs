using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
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
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			// Kept beside the PlayerPrefs file: the guest the client registered once is found again, as on the real service.
			string data = Path.Combine(AppContext.BaseDirectory, "playerio-host-test");
			Directory.CreateDirectory(Path.Combine(data, "gamefs"));
			foreach (string file in new[] { "Config.xml", "News.xml" })
				File.Copy(Path.Combine(AppContext.BaseDirectory, "Data", file), Path.Combine(data, "gamefs", file), true);
			using (PlayerIOService.Service service = new PlayerIOService.Service(port, data))
			{
				new System.Threading.Thread(service.Run) { IsBackground = true }.Start();
				Environment.SetEnvironmentVariable("PLAYERIO_URL", service.Url);
				StartUntilMainMenu(false);
			}
		}
	}
}
