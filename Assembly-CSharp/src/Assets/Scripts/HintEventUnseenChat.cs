/*
 * Prompts the player to look at unseen chat, anchored to the chat tab of the navigation panel. The
 * hint is hidden while any sub window is open or the chat tab is already selected; otherwise it
 * follows the local player's HasUnseenChat flag.
 */
using UnityEngine;
using LanleVo.Simulation;

public class HintEventUnseenChat : HintEvent
{
    public HintEventUnseenChat(HintDescMgr hintDescMgr)
       : base(hintDescMgr)
    {

    }

    public sealed override string Key
    {
        get
        {
            return "UnseenChat";
        }
    }

    protected override bool CheckValid(GameInstance gameInstance, GameUI gameUI)
    {
        if (Globals.WindowMgr.CurrSubWindow != null || Globals.NavPanel.NavPanelTab.NavPanelTabSelection == NavPanelTabSelection.Chat)
        {
            return false;
        }
        return gameInstance.LocalPlayer.HasUnseenChat;
    }

    public override GameObject GetAnchorObject(GameInstance gameInstance, GameUI gameUI)
    {
        return Globals.NavPanel.NavPanelTab.Chat.gameObject;
    }
}
