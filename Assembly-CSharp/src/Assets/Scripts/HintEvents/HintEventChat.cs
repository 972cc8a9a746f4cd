/*
 * Shows a hint to use chat while the local player has no chat entries, and anchors it on the chat
 * tab. Any open sub-window, or an already selected chat tab, suppresses it.
 */
using LanleVo.Simulation;
using UnityEngine;

public class HintEventChat : HintEvent
{
	public sealed override string Key
	{
		get { return "Chat"; }
	}

	private bool _lastValidResult;
	private int _lastPlayerChangeMarker = -1;

	public HintEventChat(HintDescMgr hintDescMgr) : base(hintDescMgr)
	{
	}

	protected override bool CheckValid(GameInstance gameInstance, GameUI gameUI)
	{
		if(Globals.WindowMgr.CurrSubWindow != null || Globals.NavPanel.NavPanelTab.NavPanelTabSelection == NavPanelTabSelection.Chat)
		{
			_lastValidResult = false;
			return _lastValidResult;
		}

		// The entries are rescanned only when the local player's ChangeCounter has changed since
		// the last scan; otherwise the cached result is returned.
		if (_lastPlayerChangeMarker == gameInstance.LocalPlayer.ChangeCounter)
		{
			return _lastValidResult;
		}

		_lastPlayerChangeMarker = gameInstance.LocalPlayer.ChangeCounter;
		_lastValidResult = true;

		// A single entry from the local player makes the result false.
		foreach (var chatEntry in gameInstance.Game.GlobalChatMgr.ChatEntries)
		{
			if (chatEntry.PlayerIndex != gameInstance.LocalPlayer.PlayerIndex)
			{
				continue;
			}
			else
			{
				_lastValidResult = false;
			}
		}

		return _lastValidResult;
	}

	public override GameObject GetAnchorObject(GameInstance gameInstance, GameUI gameUI)
	{
		return Globals.NavPanel.NavPanelTab.Chat.gameObject;	
	}
}
