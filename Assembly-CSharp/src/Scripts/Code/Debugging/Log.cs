/*
 * Gathers log entries into the static LogEntries list from two sources: Unity's log callback,
 * which Init registers, and the LogDebug/Info/Warning/Error/Fatal helpers, which all go through
 * LogInternal. LogInternal echoes each message to the Unity console while _callbackGuard is set,
 * so the callback returns early for that echo. It then stores the message only if its severity
 * passes LogLevel. Only entries that come through the callback carry a stack trace. Unity messages
 * are captured only after Init has run.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class Log
{
    /// <summary>
    /// LogTime starts at 0 and can be set by callers. HasBeenSentToServer can only be turned on,
    /// through SetHasBeenSentToServer.
    /// </summary>
    public class LogEntry
    {
        public LogEntry(string text, LogType logType, LogCategory logCategory, string stack = "")
        {
            LogTime = 0;
            Text = text;
            Stack = stack;
            LogType = logType;
            LogCategory = logCategory;
        }

        public float LogTime { get; set; }
        public string Text { get; private set; }
        public string Stack { get; private set; }
        public LogType LogType { get; private set; }
        public LogCategory LogCategory { get; private set; }
        public bool HasBeenSentToServer { get; private set; }

        public void SetHasBeenSentToServer()
        {
            HasBeenSentToServer = true;
        }
    }

    /// <summary>
    /// A lower value means more severe. LogInternal keeps a message when its value is at or below
    /// LogLevel.
    /// </summary>
    public enum LogType
    {
        Fatal = 0,
        Error = 1,
        Warning = 2,
        Debug = 3,
        Info = 4,
    }

    /// <summary>
    /// Example: with Warning (2), Error (1) and Fatal (0) messages are stored, while Debug (3) and
    /// Info (4) are only echoed.
    /// </summary>
    static LogType LogLevel = LogType.Warning;
    public static float ExpireTiming = 10f;
    public static List<LogEntry> LogEntries = new List<LogEntry>();

    static bool _callbackGuard = false;
    /// <summary>
    /// LogInternal drops any message containing one of these substrings before echoing it. The
    /// callback path does not apply these filters.
    /// </summary>
    static string[] _clientFilters = { "<I> Failed to get cursor position: The operation completed successfully.", "PlayerLoop called recursively!" };

    public static void Init()
    {
        Application.RegisterLogCallback(LogCallback);
    }

    // This is the main logging function for the client. All logs from here on have a stack
    static void LogCallback(string condition, string stackTrace, UnityEngine.LogType type)
    {
        if (_callbackGuard)
            return;

        // Trailing newlines are removed from Unity's stack text before it is stored.
        stackTrace = stackTrace.TrimEnd('\n');

        // Any Unity type not handled by the switch stays at Fatal.
        LogType logType = LogType.Fatal;

        switch (type)
        {
            case UnityEngine.LogType.Assert:
            case UnityEngine.LogType.Error:
                logType = LogType.Error;
                break;
            case UnityEngine.LogType.Warning:
                logType = LogType.Warning;
                break;
            case UnityEngine.LogType.Log:
                logType = LogType.Info;
                break;
            case UnityEngine.LogType.Exception:
                logType = LogType.Fatal;
                break;

        }

		// Plain Unity Log messages are dropped here. Every other Unity type is stored with
		// category None, whatever LogLevel is set to.
		if( logType == LogType.Info)
		{
			return;
		}

        LogEntries.Add(new LogEntry(condition, logType, LogCategory.None, stackTrace));

        return;
    }

    static void LogInternal(LogType logType, LogCategory cat, string str)
    {
        foreach (var s in _clientFilters)
        {
            if (str.Contains(s))
            {
                return;
            }
        }

        // The guard must be set before Debug.Log and cleared after it; without it, the callback
        // would store a second copy of the message, with no category.
        _callbackGuard = true; //Suppress the call back function and generate a client log as well as a server log.
        UnityEngine.Debug.Log(str);
        _callbackGuard = false;

        // The echo above happens even for messages that this check then keeps out of LogEntries.
        if (logType > LogLevel)
            return;

        LogEntries.Add(new LogEntry(str, logType, cat));
    }

    /// <summary>
    /// The overloads with arguments call string.Format first, so a bad format string or too few
    /// arguments throws FormatException and nothing is logged.
    /// </summary>
    public static void LogDebug(LogCategory cat, string str)
    {
        LogInternal(LogType.Debug, cat, str);
    }
    public static void LogDebug(LogCategory cat, string format, object arg0)
    {
        LogInternal(LogType.Debug, cat, string.Format(format, arg0));
    }
    public static void LogDebug(LogCategory cat, string format, object arg0, object arg1)
    {
        LogInternal(LogType.Debug, cat, string.Format(format, arg0, arg1));
    }
    public static void LogILogDebugnfo(LogCategory cat, string format, object arg0, object arg1, object arg2)
    {
        LogInternal(LogType.Debug, cat, string.Format(format, arg0, arg1, arg2));
    }
    public static void LogDebug(LogCategory cat, string format, object arg0, object arg1, object arg2, object arg3)
    {
        LogInternal(LogType.Info, cat, string.Format(format, arg0, arg1, arg2, arg3));
    }

    /// <summary>
    /// At the default LogLevel, Info messages are echoed to the console but not stored.
    /// </summary>
    public static void LogInfo(LogCategory cat, string str)
    {
      LogInternal(LogType.Info, cat, str);
    }
    public static void LogInfo(LogCategory cat, string format, object arg0)
    {
      LogInternal(LogType.Info, cat, string.Format(format, arg0));
    }
    public static void LogInfo(LogCategory cat, string format, object arg0, object arg1)
    {
      LogInternal(LogType.Info, cat, string.Format(format, arg0, arg1));
    }
    public static void LogInfo(LogCategory cat, string format, object arg0, object arg1, object arg2)
    {
      LogInternal(LogType.Info, cat, string.Format(format, arg0, arg1, arg2));
    }
    public static void LogInfo(LogCategory cat, string format, object arg0, object arg1, object arg2, object arg3)
    {
      LogInternal(LogType.Info, cat, string.Format(format, arg0, arg1, arg2, arg3));
    }

    public static void LogWarning(LogCategory cat, string str )
    {
      LogInternal(LogType.Warning, cat, str);
    }
    public static void LogWarning(LogCategory cat, string format, object arg0)
    {
      LogInternal(LogType.Warning, cat, string.Format(format, arg0));
    }
    public static void LogWarning(LogCategory cat, string format, object arg0, object arg1)
    {
      LogInternal(LogType.Warning, cat, string.Format(format, arg0, arg1));
    }
    public static void LogWarning(LogCategory cat, string format, object arg0, object arg1, object arg2)
    {
      LogInternal(LogType.Warning, cat, string.Format(format, arg0, arg1, arg2));
    }
    public static void LogWarning(LogCategory cat, string format, object arg0, object arg1, object arg2, object arg3)
    {
      LogInternal(LogType.Warning, cat, string.Format(format, arg0, arg1, arg2, arg3));
    }

    public static void LogError(LogCategory cat, string str)
    {
      LogInternal(LogType.Error, cat, str);
    }
    public static void LogError(LogCategory cat, string format, object arg0)
    {
      LogInternal(LogType.Error, cat, string.Format(format, arg0));
    }
    public static void LogError(LogCategory cat, string format, object arg0, object arg1)
    {
      LogInternal(LogType.Error, cat, string.Format(format, arg0, arg1));
    }
    public static void LogError(LogCategory cat, string format, object arg0, object arg1, object arg2)
    {
      LogInternal(LogType.Error, cat, string.Format(format, arg0, arg1, arg2));
    }
    public static void LogError(LogCategory cat, string format, object arg0, object arg1, object arg2, object arg3)
    {
      LogInternal(LogType.Error, cat, string.Format(format, arg0, arg1, arg2, arg3));
    }

    /// <summary>
    /// Fatal is 0, the lowest value, so it is always stored unless it matches a filter.
    /// </summary>
    public static void LogFatal(LogCategory cat, string str)
    {
      LogInternal(LogType.Fatal, cat, str);
    }
    public static void LogFatal(LogCategory cat, string format, object arg0)
    {
      LogInternal(LogType.Fatal, cat, string.Format(format, arg0));
    }
    public static void LogFatal(LogCategory cat, string format, object arg0, object arg1)
    {
      LogInternal(LogType.Fatal, cat, string.Format(format, arg0, arg1));
    }
    public static void LogFatal(LogCategory cat, string format, object arg0, object arg1, object arg2)
    {
      LogInternal(LogType.Fatal, cat, string.Format(format, arg0, arg1, arg2));
    }
    public static void LogFatal(LogCategory cat, string format, object arg0, object arg1, object arg2, object arg3)
    {
      LogInternal(LogType.Fatal, cat, string.Format(format, arg0, arg1, arg2, arg3));
    }

    /// <summary>
    /// NoInlining keeps this method in its own stack frame, so GetFrame(1) is the caller. The
    /// caller's signature is logged at Debug in the Trace category, which the default LogLevel
    /// echoes but does not store.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
    public static void LogMethod()
    {
        StackFrame frame = new StackTrace().GetFrame(1);
        LogInternal(LogType.Debug, LogCategory.Trace, frame.GetMethod().ToString());
    }
}
