/*
 * Keeps the gold label in step with the local player's gold each frame and supplies the "gold"
 * tooltip, which projects gold at 1, 2, 8 and 24 hours from the current score. The tooltip's cycle
 * length is cached in a field that is only refreshed while the score updater is idle.
 */
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class CurrencyPanel : MonoBehaviour, GameTextParser {
	[UsedImplicitly]
	public SpriteText GoldLabel;

	/// <summary>
	/// Holds the last tick count for all phases, so the projection is still built while the score
	/// updater is processing.
	/// </summary>
	private int _lastTicksInPhases;

	public string ParseText(string orig, string key, LanleVo.Simulation.Game game, out string caption) {
		if (key == "gold") {
			Player localPlayer = CurrencyPanel.GetLocalPlayer();
			if (localPlayer == null) {
				caption = null;
				return orig;
			}
			caption = "Current Gold";
			ScoreUpdater scoreUpdater = Globals.GameInstance.GameProcessing.ScoreUpdater;
			if (scoreUpdater == null) {
				// Without a score updater there is nothing to project, so only the description is
				// returned.
				return "The amount of gold you currently have to spend.";
			}
			LanleVo.Simulation.Config config = Globals.GameInstance.Game.Config;
			if (!scoreUpdater.IsProcessing) {
				this._lastTicksInPhases = scoreUpdater.Game.Config.NumTicksInAllPhases(2147483647);
			}
			// Covers the case where the updater was processing before any value had been cached.
			if (this._lastTicksInPhases == 0) {
				this._lastTicksInPhases = config.NumTicksInAllPhases(2147483647);
			}
			int currentScore = scoreUpdater.GetCurrentScore(localPlayer.PlayerIndex);
			// num is the length of one cycle in seconds, and num2 is the number of cycles per
			// hour. For example, MoveTiming 500 and 120 ticks give 60 seconds and 60 cycles. With
			// a score of 10 that makes 600 per hour, so 1000 gold projects to 1600 after 1 hour
			// and 15400 after 24.
			float num = config.MoveTiming * (float)this._lastTicksInPhases / 1000f;
			float num2 = 3600f / num;
			int gold = localPlayer.CurrencySetPlayer.GetGold();
			// The cycles per hour are cut to a whole number before being multiplied by the score.
			int num3 = (int)num2 * currentScore;
			string newValue = string.Format("The amount of gold you currently have to spend. Remember, you can sell most any piece for full price just by picking it up.\r\n\r\nProjected Gold in  1  hour: {3}\r\nProjected Gold in  2 hours: {4}\r\nProjected Gold in  8 hours: {5}\r\nProjected Gold in 24 hours: {6}", new object[]
			{
				1,
				2,
				3,
				HelperFunctions.BuildNumberString(gold + num3 * 1, false),
				HelperFunctions.BuildNumberString(gold + num3 * 2, false),
				HelperFunctions.BuildNumberString(gold + num3 * 8, false),
				HelperFunctions.BuildNumberString(gold + num3 * 24, false)
			});
			return newValue;
		} else {
			caption = null;
			return orig;
		}
	}

	private static Player GetLocalPlayer() {
		return (!(Globals.GameInstance == null)) ? Globals.GameInstance.LocalPlayer : null;
	}

	[UsedImplicitly]
	private void Update() {
		Player localPlayer = CurrencyPanel.GetLocalPlayer();
		if (localPlayer == null) {
			return;
		}
		this.GoldLabel.Text = HelperFunctions.BuildNumberString(localPlayer.CurrencySetPlayer.GetGold(), false);
	}
}
