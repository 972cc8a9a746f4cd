// The host: does Unity's part for the game (builds the startup scene, runs frames, feeds input, prints the screen).
// Options: --frames N (frames to run, default 60), --delta S (seconds a frame lasts, default 1/60).
using System;
using System.Globalization;
using UnityEngine;

namespace LanleVoHost
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int frames = 60;
			float delta = 1f / 60f;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--frames" && i + 1 < args.Length)
					frames = int.Parse(args[++i], CultureInfo.InvariantCulture);
				else if (args[i] == "--delta" && i + 1 < args.Length)
					delta = float.Parse(args[++i], CultureInfo.InvariantCulture);
				else
				{
					Console.Error.WriteLine("usage: host [--frames N] [--delta SECONDS]");
					return 2;
				}
			}
			Console.WriteLine("LanleVo host");
			for (int frame = 0; frame < frames; frame++)
				Engine.RunFrame(delta);
			Engine.Quit();
			Console.WriteLine("Ran " + frames + " frames, " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s.");
			return 0;
		}
	}
}
