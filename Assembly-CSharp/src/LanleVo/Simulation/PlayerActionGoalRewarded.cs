
/*
 * A server-initiated gold reward for reaching a goal. Save writes the amount. Load reads it only
 * when the data's save version is at least GoldGoals, so older data leaves Gold at 0. After server
 * authorization, DoAction adds positive amounts to the acting player; on clients it also refreshes
 * the prince description through the connection manager.
 */
namespace LanleVo.Simulation
{
    public class PlayerActionGoalRewarded : PlayerAction
    {
        public PlayerActionGoalRewarded(Player player, int goldRewarded) : base(player)
        {
            Gold = goldRewarded;
        }

        public PlayerActionGoalRewarded()
        {
        }

        public int Gold { get; private set; }

        public override PlayerActionProcessingFlag PlayerActionProcessingFlags
        {
            get
            {
                return PlayerActionProcessingFlag.ServerRelayToClients | PlayerActionProcessingFlag.ServerInitiatedOnly;
            }
        }

        public override void Save(Serializer serializer)
        {
            base.Save(serializer);
            serializer.Add(Gold);
        }

        public override void Load(Serializer serializer)
        {
            base.Load(serializer);
            // Data saved before GoldGoals has no gold field, so reading it here would misread
            // whatever follows.
            if (serializer.SaveVersion >= SaveVersion.GoldGoals)
            {
                Gold = serializer.GetInt();
            }
        }

        public override PlayerActionType ActionType
        {
            get { return PlayerActionType.GoalRewarded; }
        }

        public override void DoAction(Game game, bool isRollback)
        {
            base.DoAction(game, isRollback);
            Assert.Test(IsServerAuthorized);
            // Zero or negative amounts add nothing, and a missing player is skipped.
            if (Gold > 0)
            {
                Player player = game.GetPlayerByIndex(PlayerIndex);
                if (player != null)
                {
                    player.CurrencySetPlayer.AddActualGold(Gold);
                }
            }
            // This runs on clients even when no gold was added.
            if (!game.IsServer)
            {
                Globals.ConnectionMgr.UpdatePrinceDescription();
            }
        }
    }
}
