/*
 * Mouseover source for goals: it stores a goal description or a runtime goal, which the goal
 * display reads, and produces its text either raw or through an attached GameTextParser that may
 * also supply a caption.
 */
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class MouseoverGoal : Mouseover
{
    [UsedImplicitly]
    public string _text;

    [UsedImplicitly]
    public string ID;

    /// <summary>
    /// Must be a GameTextParser when set, or the assertion in GetText fails.
    /// </summary>
    [UsedImplicitly]
    public MonoBehaviour ScriptWithGameTextParser;
    private GameInstance _gameInstance;

    public MapGoalDesc GoalDesc { get; private set; }
    /// <summary>
    /// The two SetGoal overloads set separate properties, and neither clears the other.
    /// </summary>
    public GameDescription.Goal Goal { get; private set; }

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

    public void SetGoal(MapGoalDesc goalDesc)
    {
        GoalDesc = goalDesc;
    }

    public void SetGoal(GameDescription.Goal goal)
    {
        Goal = goal;
    }

    [UsedImplicitly]
    public void SetGameInstance(GameInstance gameInstance)
    {
        _gameInstance = gameInstance;
    }

    public override string GetText(out string caption)
    {
        if (ScriptWithGameTextParser != null)
        {
            GameTextParser parser = ScriptWithGameTextParser as GameTextParser;
            Assert.Test(parser != null);
            // The game comes from the instance given to SetGameInstance; when none was set, the
            // parser gets null.
            return parser.ParseText(_text, ID, _gameInstance == null ? null : _gameInstance.Game, out caption);
        }
        // Without a parser, the stored text is returned unchanged and there is no caption.
        caption = null;
        return _text;
    }

    public override string GetDisplayType()
    {
        return "goal";
    }
}
