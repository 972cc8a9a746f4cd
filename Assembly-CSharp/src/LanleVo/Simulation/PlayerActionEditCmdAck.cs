/*
 * Carries the server's acknowledgement text for an edit command to clients. Save and Load write
 * and read that single string. DoAction passes it to the game's edit-ack trigger. It has no
 * CanDoAction or UndoAction override of its own.
 */
using System.Text;

namespace LanleVo.Simulation
{
	class PlayerActionEditCmdAck : PlayerAction
	{
		
		string _ack;

		public PlayerActionEditCmdAck()
		{
		}

		public PlayerActionEditCmdAck(string ack)
		{
			_ack = ack;
		}

		public override PlayerActionType ActionType
		{
			get { return PlayerActionType.EditCmdAck; }
		}

		public override PlayerActionProcessingFlag PlayerActionProcessingFlags
		{
			get { return PlayerActionProcessingFlag.ServerRelayToClients; }
		}

		public override void Save(Serializer serializer)
		{
			base.Save(serializer);
			serializer.Add(_ack);
		}

		public override void Load(Serializer serializer)
		{
			base.Load(serializer);
			_ack = serializer.GetString();
		}

		public override void DoAction(Game game, bool isRollback)
		{
			base.DoAction(game, isRollback);
			game.TriggerServerEditAckReceived(_ack);
		}
	}
}
