/*
 * Shows the defeat window with the primary boss's name put in place of "#" in the subtitle. On
 * Done, it closes and queues an action marking the stored boss-timeout event as processed;
 * SetupEvent has to run before Done is clicked.
 */
using System;
using LanleVo.Simulation;
using UnityEngine;

public class DefeatPanel : WindowWithOverlay {
	public SpriteText Subtitle;

	private PlayerEventBossTimeExpired _event;

	public override void OnShow() {
		MapBossDesc primaryBoss = Globals.GameInstance.Game.GetPrimaryBoss();
		this.Subtitle.Text = this.Subtitle.Text.Replace("#", primaryBoss.BossDesc.DisplayName);
	}

	public void SetupEvent(PlayerEventBossTimeExpired playerEvent) {
		this._event = playerEvent;
	}

	public void OnDoneButtonClicked() {
		this.Release();
		Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(new PlayerActionPlayerEventProcessed(Globals.GameInstance.LocalPlayer, this._event));
	}
}
