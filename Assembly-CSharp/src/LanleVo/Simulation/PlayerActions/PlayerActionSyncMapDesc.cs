/*
 * Sends the map description from client to server, and the server replaces the game's map
 * description with it. The action is accepted only in edit mode. DoAction asserts server
 * authorization and a valid player before calling UpdateMapDesc.
 */
namespace LanleVo.Simulation
{
    public class PlayerActionSyncMapDesc : PlayerAction
    {
        MapDesc _mapDesc;

        public PlayerActionSyncMapDesc()
        {
        }

        public PlayerActionSyncMapDesc(Player player, Game game)
            : base(player)
        {
            // Holds the game's MapDesc as it is when the action is built. Save serializes it in
            // full.
            _mapDesc = game.MapDesc;
        }

        public override PlayerActionType ActionType
        {
            get
            {
                return PlayerActionType.SyncMapDesc;            
            }
        }

        public override PlayerActionProcessingFlag PlayerActionProcessingFlags
        {
            get
            {
                return PlayerActionProcessingFlag.ClientToServer;
            }
        }

        public override void Save(Serializer serializer)
        {
            base.Save(serializer);
            _mapDesc.Save(serializer, Config.SaveType.Full);
        }

        public override void Load(Serializer serializer)
        {
            base.Load(serializer);
            // A new MapDesc object is built from the serializer.
            _mapDesc = new MapDesc(serializer);
        }

        public override bool CanDoAction(Game game)
        {
            // Outside edit mode the action is always refused.
            return game.IsEditMode;
        }

        public override void DoAction(Game game, bool isRollback)
        {
            base.DoAction(game, isRollback);

            Assert.Test(IsServerAuthorized, "IsServerAuthorized");

            Player player = game.GetPlayerByIndex(PlayerIndex);
            Assert.Test(player != null, "player != null");

            game.UpdateMapDesc(_mapDesc);
        }
    }
}
