/*
 * Shows the local player's current score as "+N" each frame and turns a spinner while the score
 * updater is processing. It also answers the "haul" tooltip with a fixed description followed by
 * the player's income report.
 */
using System;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class CurrentHaulPanel : MonoBehaviour, GameTextParser
{
	[UsedImplicitly]
	public SpriteText GoldLabel;

	[UsedImplicitly]
	public PackedSprite Spinner;

	/// <summary>
	/// The last Millisecond/4 value at which the spinner turned, used to keep the spinner from
	/// turning twice in the same slice.
	/// </summary>
	private int _lastSpinMillisecond;

	public string ParseText(string orig, string parseKey, LanleVo.Simulation.Game game, out string caption)
	{
		caption = null;
		if (parseKey != "haul")
		{
			return orig;
		}
		caption = "Gold Earning Rate";
		string text = "How much Gold you are currently earning per LanleVo. The actual Gold in your bank updates every few seconds.";
		text += "\n\n";
		if (Globals.GameInstance == null)
		{
			// No game or no processing means an empty tooltip, but a missing score updater still
			// returns the heading text.
			return string.Empty;
		}
		if (Globals.GameInstance.GameProcessing == null)
		{
			return string.Empty;
		}
		if (Globals.GameInstance.GameProcessing.ScoreUpdater == null)
		{
			return text;
		}
		LanleVo.Simulation.Game game2 = Globals.GameInstance.GameProcessing.ScoreUpdater.Game;
		Player localPlayer = CurrentHaulPanel.GetLocalPlayer();
		if (localPlayer != null)
		{
			// The report comes from the score updater's own game, found by the local player's
			// index, not from the local player object.
			Player playerByIndex = game2.GetPlayerByIndex(localPlayer.PlayerIndex);
			PlayerIncomingTracking playerIncomingTracking = playerByIndex.PlayerIncomingTracking;
			text += playerIncomingTracking.BuildReportString(game2.Config.GoodDescMgr, playerByIndex.PlayerIndex);
		}
		return text;
	}

	private static Player GetLocalPlayer()
	{
		return (!(Globals.GameInstance == null)) ? Globals.GameInstance.LocalPlayer : null;
	}

	[UsedImplicitly]
	private void Update()
	{
		Player localPlayer = CurrentHaulPanel.GetLocalPlayer();
		if (localPlayer == null)
		{
			return;
		}
		int playerIndex = localPlayer.PlayerIndex;
		int num = 0;
		if (Globals.GameInstance.GameProcessing.ScoreUpdater != null)
		{
			num = Globals.GameInstance.GameProcessing.ScoreUpdater.GetCurrentScore(playerIndex);
			bool isProcessing = Globals.GameInstance.GameProcessing.ScoreUpdater.IsProcessing;
			// The spinner is visible only while processing.
			this.Spinner.Hide(!isProcessing);
			if (isProcessing)
			{
				int num2 = DateTime.UtcNow.Millisecond / 4;
				// The spinner turns 45 degrees at a time, and only when the 4 ms slice of the
				// current second has changed since the last turn.
				if (num2 != this._lastSpinMillisecond)
				{
					this.Spinner.pixelPerfect = false;
					this.Spinner.autoResize = false;
					this.Spinner.transform.Rotate(0f, 0f, -45f);
					this._lastSpinMillisecond = num2;
				}
			}
		}
		else
		{
			this.Spinner.Hide(true);
		}
		// The label shows 0 when there is no score updater.
		this.GoldLabel.Text = string.Format("+{0}", HelperFunctions.BuildNumberString(num, false));
	}
}
