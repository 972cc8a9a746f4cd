/*
 * Server-issued action that removes the human in a player slot and replaces that slot with an
 * abandoned player. CanDoAction refuses unless the slot holds an active human. DoAction records
 * the kicked player's PrinceID and raises the kick event with it. On maps that show hints, or on
 * the map keyed "map_frost", it then picks up all of a non-mentor's resources. Finally, a new
 * Player is built for the same index with the mentor flag kept, initialized from the kicked
 * player, and stored in game.Players in its place.
 */
using LanleVo.Simulation;

namespace LanleVo.Simulation
{
    public class PlayerActionKickPlayer : PlayerAction
    {
        private int _kickPlayerIndex;
        /// <summary>
        /// Filled only when DoAction runs; Save and Load do not carry it.
        /// </summary>
        private string _princeID;

        public PlayerActionKickPlayer(int kickPlayerIndex)
            : base(null)
        {
            _kickPlayerIndex = kickPlayerIndex;
        }

        public PlayerActionKickPlayer()
        {
        }

        public override bool CanDoAction(Game game)
        {
            Player player = game.GetPlayerByIndex(_kickPlayerIndex);

            if (player == null || !player.IsActiveHuman)
            {
                this.FailureReason = "Kicking empty player";
                return false;
            }

            return true;
        }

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
            serializer.Add(_kickPlayerIndex);
        }

        public override void Load(Serializer serializer)
        {
            base.Load(serializer);
            _kickPlayerIndex = serializer.GetInt();
        }

        public override PlayerActionType ActionType
        {
            get
            {
                return PlayerActionType.KickPlayer;
            }
        }

        public override void DoAction(Game game, bool isRollback)
        {
            base.DoAction(game, isRollback);
			Assert.Test(this.IsServerAuthorized);

            // game.Players is indexed directly, so _kickPlayerIndex must be a valid slot;
            // CanDoAction's lookup checks this when it runs first.
            Player player = game.Players[_kickPlayerIndex];

            _princeID = player.PrinceID;

            game.TriggerOnPrinceKicked(_princeID);

            Player kickedPlayer = game.Players[_kickPlayerIndex];

            if (game.GameDescription.MapShortDesc.ShowHints || game.GameDescription.MapShortDesc.Key == "map_frost")
            {
                if (!kickedPlayer.IsMentor)
                {
                    kickedPlayer.PickupAllResources(game);
                }
            }

            // The replacement keeps the same index and the mentor flag and is initialized from the
            // kicked player before it is stored.
            Player abandonedPlayer = new Player(_kickPlayerIndex, true, kickedPlayer.IsMentor, true);

            abandonedPlayer.InitAbandonedPlayer(game, kickedPlayer);
            game.Players[_kickPlayerIndex] = abandonedPlayer;
        }
    }
}
