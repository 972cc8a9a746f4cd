// Stands in for the Unity engine: UnityEngine.Application. A stand-alone player: no browser page, no editor.
// srcValue comes from the LANLEVO_SRCVALUE environment variable; browser and URL requests are logged and kept in ExternalRequests.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		private const int KeptRequests = 64;
		private static LogCallback _logCallback;

		// The last browser/URL/screenshot requests, oldest first, e.g. "OpenURL: http://...".
		public static readonly List<string> ExternalRequests = new List<string>();

		public static bool isEditor { get { return false; } }
		public static bool isWebPlayer { get { return false; } }

		public static string srcValue
		{
			get { return Environment.GetEnvironmentVariable("LANLEVO_SRCVALUE") ?? string.Empty; }
		}

		public static RuntimePlatform platform
		{
			get
			{
				if (OperatingSystem.IsWindows())
					return RuntimePlatform.WindowsPlayer;
				if (OperatingSystem.IsMacOS())
					return RuntimePlatform.OSXPlayer;
				return RuntimePlatform.LinuxPlayer;
			}
		}

		public static void RegisterLogCallback(LogCallback handler)
		{
			_logCallback = handler;
		}

		internal static void CallLogCallback(string condition, string stackTrace, LogType type)
		{
			LogCallback handler = _logCallback;
			if (handler != null)
				handler(condition, stackTrace, type);
		}

		public static void OpenURL(string url)
		{
			Request("OpenURL: " + url);
		}

		public static void ExternalEval(string script)
		{
			Request("ExternalEval: " + script);
		}

		public static void ExternalCall(string functionName, params object[] args)
		{
			Request("ExternalCall: " + functionName + "(" + string.Join(", ", args ?? new object[0]) + ")");
		}

		// Nothing is rendered, so there is no picture to save; the request is logged.
		public static void CaptureScreenshot(string filename)
		{
			Request("CaptureScreenshot: " + filename);
		}

		private static void Request(string request)
		{
			Console.Out.WriteLine("Application." + request);
			lock (ExternalRequests)
			{
				ExternalRequests.Add(request);
				if (ExternalRequests.Count > KeptRequests)
					ExternalRequests.RemoveAt(0);
			}
		}
	}
}
