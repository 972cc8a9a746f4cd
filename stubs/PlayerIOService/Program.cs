// Stands in for the PlayerIO service: starts the server on 127.0.0.1, port from the setting PLAYERIO_PORT (default 8790),
// data under the setting PLAYERIO_DATA (default ./playerio-data).
using System;
using System.IO;

namespace PlayerIOService
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = int.Parse(Environment.GetEnvironmentVariable("PLAYERIO_PORT") ?? "8790");
			string data = Environment.GetEnvironmentVariable("PLAYERIO_DATA") ?? Path.Combine(Directory.GetCurrentDirectory(), "playerio-data");
			using (Service service = new Service(port, data))
			{
				Console.WriteLine("PlayerIO service stand-in on " + service.Url);
				service.Run();
			}
		}
	}
}
