// The host: does Unity's part for the game (builds the startup scene, runs frames, feeds input, prints the screen).
using System;

namespace LanleVoHost
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Console.WriteLine("LanleVo host");
			return 0;
		}
	}
}
