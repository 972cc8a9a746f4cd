using System;
using PlayerIOClient;
using LanleVo.Simulation;

/// <summary>
/// Client to server request add player to the game.
/// </summary>
internal class SRRAddPlayer : ServerRequestReceive
{
	private ServerMessageDaemon _server;
	private LanleVo.Simulation.Game _game;
	private PlayerDescription _playerDesc;
	private PrinceDescription _princeDesc;

	public SRRAddPlayer() {}
	
	public override void Process(ServerMessageDaemon server, LanleVo.Simulation.Game game, GameProcessingServer gameProcessing, LanleVoPlayer lanleVoPlayer, Message msg)
	{		
		var idx = (uint)0;
		_playerDesc = new PlayerDescription(msg, idx++);
		var princeID = msg.GetString(idx);
		_princeDesc = _playerDesc.GetPrinceDescriptionByID(princeID);

		_server = server;
		_game = game;
			
		var playerID = lanleVoPlayer.PlayerID;
		// If the player doesn't have a princeID and isn't an observer, it will never be
		// associated with the game, so it is disconnected.
		if (string.IsNullOrEmpty(princeID))
		{
			if (!server.IsObserver)
			{
				server.SendServerMessage(new SMSAddPlayerResult(princeID, JoinGameResult.NoPrinceID), playerID);
				server.DisconnectPlayer(playerID, "No princeID");
				return;
			}
			server.SendServerMessage(new SMSAddPlayerResult(princeID, JoinGameResult.Success), playerID);
			return;
		}
		if (playerID != _playerDesc.PlayerID || (_princeDesc != null && _princeDesc.PlayerID != playerID))
		{
			server.SendServerMessageToAll(new SMSAddPlayerResult(princeID, JoinGameResult.WrongPrinceID));
			server.DisconnectPlayer(playerID, "Wrong princeID");
			return;
		}

		if (_game.IsFull)
		{
			if (Array.Find(_game.Players, player => player.PrinceID == princeID) == null)
			{
				var prince = _playerDesc.PrinceDescriptions.Find(p => p.PrinceID == princeID);
				if (prince != null && !string.IsNullOrEmpty(prince.PrinceAKA) &&
					Array.Find(_game.Players, player => player.PrinceID == prince.PrinceAKA) != null)
				{
					// The player is let in under the prince it is also known as, so that
					// it does not lose its progress.
					_server.SendServerMessageToAll(new SMSAddPlayerResult(princeID, JoinGameResult.Success));
				}
				else
				{
					_server.SendServerMessageToAll(new SMSAddPlayerResult(princeID, JoinGameResult.GameIsFull));
					_server.DisconnectPlayer(playerID, "Game full");
				}
			}
			else
			{
				_server.SendServerMessageToAll(new SMSAddPlayerResult(princeID, JoinGameResult.Success));
				// Ensure we know that this player is online as they reconnect.
				_server.UpdateOnlineStatusForPlayers();
			}
			return;
		}
		
		var princeDesc = _playerDesc.PrinceDescriptions.Find(p => p.PrinceID == princeID);
		if (princeDesc == null)
		{
			server.SendServerMessageToAll(new SMSAddPlayerResult(princeID, JoinGameResult.LostPrinceID));
			_server.DisconnectPlayer(playerID, "Lost princeID?");
			return;
		}

		// An invited player takes the seat it was invited to; the players' games are told of it.
		_server.CheckForInvite(playerID, (hasInvite, invitedIndex) =>
		{
			if (hasInvite)
			{
				var addPlayer = new PlayerActionAddPlayer(invitedIndex, princeDesc.GetDisplayName(_playerDesc), princeID);
				addPlayer.MarkAsAuthorized(null);
				addPlayer.DoAction(_game, false);
				_server.SendPlayerAction(addPlayer);
			}

			_game.AssignPlayerEverywhereButServer(_playerDesc, princeID, (newPlayer) =>
				{
					_server.SendServerMessageToAll(new SMSAddPlayerResult(princeID, JoinGameResult.Success));
					_server.UpdateOnlineStatusForPlayers();
				}
			);
		});
	}
}
