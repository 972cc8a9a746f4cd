/*
 * Shows the result after a boss defeat. OnShow puts the primary boss's name into the subtitle and
 * hides the watch button on required maps. Both exits release the panel and end by resuming game
 * messages, allowing and redoing local player actions, and queuing a
 * PlayerActionPlayerEventProcessed for the event from SetupEvent. Done does this at once and may
 * also complete a tutorial state; Watch defers it to OnReplayDone, which runs after the end-state
 * replay.
 */
using LanleVo.Simulation;
using UnityEngine;

public class VictoryPanel : WindowWithOverlay
{
	public SpriteText Subtitle;
	public BTButton WatchButton;
	private PlayerEventBossDefeated _event;

	public override void OnShow()
	{
		if(GameInstance != null && GameInstance.Game != null)
        {
            MapBossDesc boss = GameInstance.Game.GetPrimaryBoss();
            
            string subtitle = Subtitle.Text;
            // Every '#' is replaced and the result overwrites the text, so a later OnShow finds no
            // '#' unless the text is reset.
            Subtitle.Text = subtitle.Replace("#", boss.BossDesc.DisplayName);
            
            // Hide(true) on required maps, so the replay is only offered on other maps.
            WatchButton.Hide(GameInstance.Game.Config.MapDescMgr.IsRequiredMap(Globals.ConnectionMgr.GetPopSeg(), GameInstance.Game.MapDesc.Key));
        }
        else
        {
            BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);
        }
	}
	
	public void SetupEvent(PlayerEventBossDefeated playerEvent)
	{
		_event = playerEvent;	
	}
	
	public void OnDoneButtonClicked()
	{
		Release();
        
        Game game = Globals.GameInstance.Game;
		// The tutorial option key is the map key plus "_1", and it moves to Completed only from
		// Initialized.
		if(game.Config.MapDescMgr.IsRequiredMap(null, game.GameDescription.MapShortDesc.Key) && Globals.ConnectionMgr.GetPlayerOptionTutorialState(game.GameDescription.MapShortDesc.Key + "_1") == (int)TutorialState.Initialized)
		{
            Globals.ConnectionMgr.SetPlayerOptionTutorialState(game.GameDescription.MapShortDesc.Key + "_1", (int)TutorialState.Completed);
		}
		
		// Messages are unpaused and actions allowed before the redo and before the processed-event
		// action is queued.
		Globals.GameInstance.GameInstanceMessageHandler.PauseGameMessages = false;
		Globals.GameInstance.PlayerActionQueueMgr.SetAllowPlayerActions(true);
		Globals.GameInstance.PlayerActionQueueMgr.RedoLocalActions();
		
		Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(new PlayerActionPlayerEventProcessed(Globals.GameInstance.LocalPlayer, _event));
	}
	
	private void OnReplayDone(Game game)
	{
		Globals.GameInstance.GameInstanceMessageHandler.PauseGameMessages = false;
		Globals.GameInstance.PlayerActionQueueMgr.SetAllowPlayerActions(true);
		Globals.GameInstance.PlayerActionQueueMgr.RedoLocalActions();
		
		Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(new PlayerActionPlayerEventProcessed(Globals.GameInstance.LocalPlayer, _event));
	}
	
	public void OnWatchButtonClicked()
	{
		Release();
		
		// OnReplayDone is passed as the callback, so the event is reported only once the replay
		// finishes.
		Globals.GameInstance.GameProcessing.BeginEndStateReplay(OnReplayDone);
	}
}
