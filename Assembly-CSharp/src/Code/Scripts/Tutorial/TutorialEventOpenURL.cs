/*
 * Opens a browser window through Application.ExternalEval using Url and Title, then completes at
 * once.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

[Serializable]
public class TutorialEventOpenURL : TutorialEvent {
    [UsedImplicitly]
    public string Url;

    [UsedImplicitly]
    public string Title;

    public override string GetAutoDescription() {
        return string.Format("Url: {0}", Url);
    }

    public override void DoOffsetLocFixups(int offsetX, int offsetY) {
        base.DoOffsetLocFixups(offsetX, offsetY);
    }

    public override void Begin(GameInstance gameInstance, TutorialMgr tutorialMgr) {
        string command = string.Format("window.open('{0}','{1}')", EscapeForScript(Url), EscapeForScript(Title));
        Application.ExternalEval(command);

        HasCompleted = true;
    }

    /// <summary>
    /// Escapes backslashes first, then quotes and line breaks, so that the value fits inside single
    /// quotes; a Title of it's becomes it\'s, and null becomes empty.
    /// </summary>
    private static string EscapeForScript(string value) {
        if (value == null) {
            return string.Empty;
        }

        return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
    }
}
