/*
 * Server-issued action that replaces the game's configured length with a TimeSpan the action
 * carries. CanDoAction accepts it only when the issuing player slot holds an active human. It is
 * relayed by the server to clients, and DoAction writes the value into the game description. The
 * length travels as text: Save writes TimeSpan.ToString and Load parses it back with
 * TimeSpan.Parse, so those two calls must stay in step.
 */
using System;


namespace LanleVo.Simulation
{
    public class PlayerActionModGameLength : PlayerAction
    {
        private TimeSpan _newLength;

        public PlayerActionModGameLength(Player player, TimeSpan length)
            : base(player)
        {
            _newLength = length;
        }

        public PlayerActionModGameLength()
        {

        }

        public override bool CanDoAction(Game game)
        {
            Player player = game.GetPlayerByIndex(PlayerIndex);
            if (player == null || !player.IsActiveHuman)
            {
                this.FailureReason = "Not a valid player";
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
            // For example, a length of one hour thirty minutes is written as "01:30:00", and
            // TimeSpan.Parse reads that back to the same value.
            serializer.Add(_newLength.ToString());
        }

        public override void Load(Serializer serializer)
        {
            base.Load(serializer);
            _newLength = TimeSpan.Parse(serializer.GetString());
        }

        public override PlayerActionType ActionType
        {
            get { return PlayerActionType.ModGameLength; }
        }

        public override void DoAction(Game game, bool isRollback)
        {
            base.DoAction(game, isRollback);
			Assert.Test(this.IsServerAuthorized);
            game.GameDescription.GameLength = _newLength;
        }
    }
}
