
/*
 * Variant of the resource pickup for actions replayed from a snapshot. It has its own action type,
 * is only relayed by the server without immediate client processing, and reports FromSnapshot as
 * true to the placement check on undo.
 */
namespace LanleVo.Simulation
{
    internal class PlayerActionPickupResourceFromSnapshot : PlayerActionPickupResource
    {
        public PlayerActionPickupResourceFromSnapshot(Player player, WorldLoc loc)
            : base(player, loc)
        {

        }

        public PlayerActionPickupResourceFromSnapshot()
        {

        }

        public override PlayerActionType ActionType
        {
            get { return PlayerActionType.PickupFromSnapshot; }
        }

        public override PlayerActionProcessingFlag PlayerActionProcessingFlags
        {
            get { return PlayerActionProcessingFlag.ServerRelayToClients; }
        }

        protected override bool FromSnapshot
        {
            get { return true; }
        }
    }
}
