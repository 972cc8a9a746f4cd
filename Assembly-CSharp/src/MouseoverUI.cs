/*
 * General UI mouseover: it returns its text raw or through an attached GameTextParser, which may
 * also supply a caption, and chooses the default display type with or without a caption according
 * to UsesCaption.
 */
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class MouseoverUI : Mouseover
{
    public string Text
    {
        get
        {
            return _text;
        }
        set
        {
            _text = value;
        }
    }

    [UsedImplicitly]
    public string _text;

    [UsedImplicitly]
    public string ID;

    [UsedImplicitly]
    public MonoBehaviour ScriptWithGameTextParser;

    /// <summary>
    /// Affects only GetDisplayType; whether a caption exists depends on the parser.
    /// </summary>
    [UsedImplicitly]
    public bool UsesCaption;

    [UsedImplicitly]
    public void SetGameInstance(GameInstance gameInstance)
    {
    }

    public override string GetCaption()
    {
        return base.GetCaption();
    }

    [UsedImplicitly]
    public override string GetText(out string caption)
    {
        if (ScriptWithGameTextParser != null)
        {
            GameTextParser parser = ScriptWithGameTextParser as GameTextParser;
            Assert.Test(parser != null);
            // The game passed to the parser comes from the global game instance, or is null when
            // there is none.
            string resultText = parser.ParseText(_text, ID, Globals.GameInstance == null ? null : Globals.GameInstance.Game, out caption);
            return resultText;
        }
        // Without a parser, the text is returned as is and the caption is null.
        caption = null;
        return _text;
    }

    public override string GetDisplayType()
    {
        return UsesCaption ? "default_with_caption" : "default";
    }
}
