/*
 * Reports failed conditions by logging them to the server with context, and optionally as an error
 * in the local log. Every overload returns at once when the condition holds and otherwise forwards
 * to the five-argument version, with showToPlayer true unless given. That version finds the first
 * stack frame outside this class, gathers game and player details, lets a callback add its own
 * details, then sends everything through the connection manager.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using JetBrains.Annotations;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class Assert
{
    [AssertionMethod]
    public static void Test([AssertionCondition(AssertionConditionType.IS_TRUE)] bool condition)
    {
        if (condition) return;
        Test(false, null, true, null);
    }

    [AssertionMethod]
    public static void Test([AssertionCondition(AssertionConditionType.IS_TRUE)] bool condition, string errorString)
    {
        if (condition) return;
        Test(false, errorString, true, null);
    }

    [AssertionMethod]
    public static void Test([AssertionCondition(AssertionConditionType.IS_TRUE)] bool condition, string errorString, bool showToPlayer)
    {
        if (condition) return;
        Test(false, errorString, showToPlayer, null);
    }

    [AssertionMethod]
    public static void Test([AssertionCondition(AssertionConditionType.IS_TRUE)] bool condition, string errorString, Action<Dictionary<string, string>, List<string>> onAddDetails)
    {
        if (condition) return;
        Test(false, errorString, true, onAddDetails);
    }

    [AssertionMethod]
    public static void Test([AssertionCondition(AssertionConditionType.IS_TRUE)] bool condition, string errorString, bool showToPlayer, Action<Dictionary<string, string>, List<string>> onAddDetails)
    {
        if (condition) return;

        var stackTrace = new StackTrace(1, true);      // (1, true): Skip the first frame (where we are now), and get the original filename and line number using pdb files.
        var frameIndex = 0;
        // Skips frames from the overloads so the reported method is the caller's; it stops at the
        // last frame so GetFrame always gets a valid index.
        while (frameIndex < stackTrace.FrameCount - 1 && stackTrace.GetFrame(frameIndex).GetMethod().DeclaringType == typeof(Assert))
            frameIndex++;
        var frame = stackTrace.GetFrame(frameIndex);

        // A null errorString is reported as "No error string".
        var desc = string.Format("Assert: {0}", errorString ?? "No error string");
        var stack = frame.GetMethod().ToString();
        var trace = stackTrace.ToString();

        var ExtraDetails = new Dictionary<string, string>();    // Add as much context as possible.
        var ExtraLog = new List<string>();  // Interesting log messages: error + last N messages or 0.

        // Hypothetically this callback might want to act on the "ExtraDetails" (e.g. store
        // extra context info, or remove some from consideration).
        if (onAddDetails != null)
            onAddDetails(ExtraDetails, ExtraLog);

        // Game and player keys are added only when the game and its description exist, and player
        // keys only with a local player.
        if (Globals.GameInstance != null && Globals.GameInstance.Game != null && Globals.GameInstance.Game.GameDescription != null)
        {
            var gd = Globals.GameInstance.Game.GameDescription;

        //// Usable across any game/server.
            ExtraDetails["GameID"] = gd.GameID;
            ExtraDetails["MapKey"] = gd.MapShortDesc == null ? "<missing>" : gd.MapShortDesc.Key;
            if (Globals.GameInstance.LocalPlayer != null)
            {
                ExtraDetails["LocalPrinceID"] = Globals.GameInstance.LocalPlayer.PrinceID;
                ExtraDetails["LocalPlayerIndex"] = Globals.GameInstance.LocalPlayer.PlayerIndex.ToString(CultureInfo.InvariantCulture);
            }
        }

        Globals.ConnectionMgr.LogErrorOnServer(desc, stack, trace, ExtraDetails, ExtraLog);

        // When false the assert goes only to the server, not to the local error log.
        if (showToPlayer)
        {
            var message = string.Format("Assert: {0}\nFilename: {1}\nMethod: {2}\nLine: {3}\n", errorString ?? "No error string", frame.GetFileName(), frame.GetMethod(), frame.GetFileLineNumber());
            Log.LogError(LogCategory.Assert, message);
        }
    }
}
