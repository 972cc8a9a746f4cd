// Stands in for the PlayerIO service: starts the server on 127.0.0.1, port from the setting PLAYERIO_PORT (default 8790),
// data under the setting PLAYERIO_DATA (default ./playerio-data).
using System;
using System.IO;
using UnityEngine;

namespace PlayerIOService
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = int.Parse(Environment.GetEnvironmentVariable("PLAYERIO_PORT") ?? "8790");
			string data = Environment.GetEnvironmentVariable("PLAYERIO_DATA") ?? Path.Combine(Directory.GetCurrentDirectory(), "playerio-data");
			// The game's server side reads the managers under "Globals" as the client's scene holds them (a joining player's
			// description asks ConnectionMgr.TestEnableConsole): this process holds them too, inactive, as a scene's template.
			GameObject globals = new GameObject("Globals");
			foreach (string manager in new[] { "DebugMgr", "BrowserBasedPrefs", "ConnectionMgr", "MouseoverMgr", "CursorMgr", "AudioMgr", "WindowMgr", "NavPanel" })
			{
				GameObject managerObject = new GameObject(manager);
				managerObject.SetActive(false);
				managerObject.transform.parent = globals.transform;
			}
			globals.transform.Find("ConnectionMgr").gameObject.AddComponent<ConnectionMgr>();
			using (Service service = new Service(port, data))
			{
				Console.WriteLine("PlayerIO service stand-in on " + service.Url);
				service.Run();
			}
		}
	}
}
