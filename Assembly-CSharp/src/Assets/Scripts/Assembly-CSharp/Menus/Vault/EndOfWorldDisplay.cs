/*
 * Each frame, hides its children unless the game is over and no sub-window is showing. When they
 * are shown, a victory puts the primary boss's name in place of "#" in the message, and a defeat
 * sets a fixed line.
 */
using System;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class EndOfWorldDisplay : MonoBehaviour {
	[UsedImplicitly]
	public BTButton OKButton;

	public SpriteText Message;

	[UsedImplicitly]
	private void Update() {
		if (Globals.GameInstance == null || Globals.GameInstance.Game == null || !Globals.GameInstance.Game.GameIsOver) {
			// Hide is broadcast with SendMessageOptions.DontRequireReceiver, so children without a
			// Hide handler are skipped without error.
			base.BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);
			return;
		}
		if (Globals.WindowMgr.ShowingSubWindow()) {
			base.BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);
			return;
		}
		if (Globals.GameInstance.Game.WasVictorious()) {
			MapBossDesc primaryBoss = Globals.GameInstance.Game.GetPrimaryBoss();
			this.Message.Text = this.Message.Text.Replace("#", primaryBoss.BossDesc.DisplayName);
		} else {
			this.Message.Text = "Winter has come. Our chance to reclaim this land has passed.";
		}
		base.BroadcastMessage("Hide", false, SendMessageOptions.DontRequireReceiver);
	}
}
