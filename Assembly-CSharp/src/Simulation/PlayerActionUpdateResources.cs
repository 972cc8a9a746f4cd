/*
 * Refreshes a player's stored description on the server and then raises a resource-update event
 * for that player. The client sends this action with a prince ID. On the server, DoServerAction
 * reloads that description and, when the reload callback runs, sends a new authorized copy of the
 * action. Executing that copy calls DoAction, which raises the event for the prince ID.
 */
using System.Collections.Generic;

namespace LanleVo.Simulation
{
    public class PlayerActionUpdateResources : PlayerAction
    {
        private string _princeId;

        public PlayerActionUpdateResources()
        {
        }

        public PlayerActionUpdateResources(Player player, string princeId)
            : base(player)
        {
            _princeId = princeId;
        }

        public override void Save(Serializer serializer)
        {
            base.Save(serializer);
            serializer.Add(_princeId);
        }

        public override void Load(Serializer serializer)
        {
            base.Load(serializer);
            _princeId = serializer.GetString();
        }

        public override PlayerActionType ActionType { get { return PlayerActionType.UpdateResources; } }
        public override PlayerActionProcessingFlag PlayerActionProcessingFlags
        {
            get { return PlayerActionProcessingFlag.ClientToServer ; }
        }

        public override void DoAction(Game game, bool isRollback)
        {
            game.TriggerOnPlayerResourceUpdateReceived(_princeId);
        }

        /// <summary>
        /// Returns null because nothing is sent immediately. The follow-up action is built inside
        /// the reload callback, which looks the player up by prince ID at that later time.
        /// </summary>
        public override List<PlayerAction> DoServerAction(Game game, GameProcessingServer gameProcessing, ServerMessageDaemon server)
        {
            server.ReloadPlayerDescription(_princeId, () =>
            {
                var player = game.GetPlayerByPrinceID(_princeId);
                var action = new PlayerActionUpdateResources(player, _princeId);
                action.MarkAsAuthorized(player);
                server.SendPlayerAction(action);
            });
            return null;
        }
    }
}
