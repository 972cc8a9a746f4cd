using LanleVo.Simulation;

/// <summary>
/// A script that fills a mouseover's text from the game (MouseoverWO.ScriptWithGameTextParser).
/// </summary>
public interface GameTextParser
{
    string ParseText(string orig, string key, Game game, out string caption);
}
