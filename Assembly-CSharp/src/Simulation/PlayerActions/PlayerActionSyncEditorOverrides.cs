/*
 * Sends the editor's config overrides and game overrides from client to server. The server applies
 * both through UpdateEditorOverrides. The action is accepted only in edit mode. Save and Load must
 * keep the same order: config overrides first, then game overrides.
 */
namespace LanleVo.Simulation
{
    public class PlayerActionSyncEditorOverrides : PlayerAction
    {
        EditorConfigOverrides _configOverrides;
        EditorGameOverrides _gameOverrides;

        public PlayerActionSyncEditorOverrides ()
        {
        }

        public PlayerActionSyncEditorOverrides(Player player, Game game)
            : base(player)
        {
            // Holds the game's current override objects. They are serialized only when Save runs.
            _configOverrides = game.EditorConfigOverrides;
            _gameOverrides = game.EditorGameOverrides;
        }

        public override PlayerActionType ActionType 
        {
            get {
                return PlayerActionType.SyncEditorOverrides;
            }
        }

        public override PlayerActionProcessingFlag PlayerActionProcessingFlags
        {
            get
            {
                return PlayerActionProcessingFlag.ClientToServer;
            }
        }

        public override void  Save(Serializer serializer)
        {
            base.Save(serializer);
            _configOverrides.Save(serializer);
            _gameOverrides.Save(serializer);
        }

        public override void  Load(Serializer serializer)
        {
            base.Load(serializer);
            // Fresh instances are created before loading, because an action built with the
            // parameterless constructor has none.
            _configOverrides = new EditorConfigOverrides();
            _gameOverrides = new EditorGameOverrides();            
            _configOverrides.Load(serializer);
            _gameOverrides.Load(serializer, null);
        }

        public override bool  CanDoAction(Game game)
        {
            // Outside edit mode the action is always refused.
            return game.IsEditMode;
        }

        public override void  DoAction(Game game, bool isRollback)
        {
            base.DoAction(game, isRollback);

            Assert.Test(IsServerAuthorized, "IsServerAuthorized");

            Player player = game.GetPlayerByIndex(PlayerIndex);
            Assert.Test(player != null, "player != null");

            game.UpdateEditorOverrides(_configOverrides, _gameOverrides);            
        }
    }
}
