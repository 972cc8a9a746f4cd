// Stands in for the Unity engine: UnityEngine.Debug (writes to the console and hands each message to the log callback).
using System;

namespace UnityEngine
{
	public sealed class Debug
	{
		public static void Log(object message)
		{
			Write(message, LogType.Log);
		}

		public static void LogError(object message)
		{
			Write(message, LogType.Error);
		}

		// Also used by the frame loop to report what a script threw (LogType.Exception).
		internal static void Write(object message, LogType type)
		{
			string condition = message == null ? "Null" : message.ToString();
			if (type == LogType.Log)
				Console.Out.WriteLine(condition);
			else
				Console.Error.WriteLine(type + ": " + condition);
			Application.CallLogCallback(condition, new System.Diagnostics.StackTrace(2, true).ToString(), type);
		}
	}
}
