/*
 * Goal completed once the local player has posted at least one entry to the global chat; its
 * display text is the description text unchanged.
 */
using LanleVo.Simulation;

public class HintGoalChat : HintGoal
{
    public HintGoalChat(HintDescMgr hintDescMgr)
        : base(hintDescMgr)
    {

    }

    public sealed override string Key
    {
        get
        {
            return "Chat";
        }
    }

    public override string DisplayText(GameInstance gameInstance, GameUI gameUI)
    {
        return HintGoalDesc.Text;
    }

    protected override bool CheckComplete(GameInstance gameInstance, GameUI gameUI)
    {
        // Entries from other players are skipped; the first own entry ends the scan with true.
        foreach (GlobalChatEntry chatEntry in gameInstance.Game.GlobalChatMgr.ChatEntries)
        {
            if (chatEntry.PlayerIndex != gameInstance.LocalPlayer.PlayerIndex)
            {
                continue;
            }

            return true;
        }

        return false;
    }
}
