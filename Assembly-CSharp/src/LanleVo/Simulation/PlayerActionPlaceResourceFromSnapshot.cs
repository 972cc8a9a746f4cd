
/*
 * Variant of resource placement for actions replayed from a snapshot. The server only relays it,
 * without immediate client processing. It reports FromSnapshot as true to the placement check,
 * returns false from RunDubiousCurrencyCheck, and answers the server-side check with its ordinary
 * CanDoAction.
 */
namespace LanleVo.Simulation
{
    /// <summary>
    /// Represents the placing of an object.
    /// </summary>
    internal class PlayerActionPlaceResourceFromSnapshot : PlayerActionPlaceResource
    {
        public PlayerActionPlaceResourceFromSnapshot(Player player, WorldLoc loc, string resource, WorldObjectMetadata metadata, bool pending, int playerIndexOverride)
            : base(player, loc, resource, metadata, pending, playerIndexOverride)
        {
            
        }

        public PlayerActionPlaceResourceFromSnapshot()
        {
            
        }

        protected override bool RunDubiousCurrencyCheck()
        {
            return false;
        }

        /// <summary>
        /// Server validation is the same CanPlaceResource check, with FromSnapshot set to true.
        /// </summary>
        public override bool CanDoServerAction(Game game)
        {
            return CanDoAction(game);
        }

        public override PlayerActionType ActionType
        {
            get { return PlayerActionType.PlaceFromSnapshot; }
        }

        public override PlayerActionProcessingFlag PlayerActionProcessingFlags
        {
            get { 
                return PlayerActionProcessingFlag.ServerRelayToClients;
            }
        }

        protected override bool FromSnapshot
        {
            get { return true; }
        }
    }
}
