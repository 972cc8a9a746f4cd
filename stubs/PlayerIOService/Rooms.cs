// Stands in for the PlayerIO service's multiplayer rooms. A "Game" room runs the game's own server side for the
// world its id names, as ConnectionStandalone does (LanleVoGameServer through ServerMessageDaemon); an "Observer" room is
// an observer server (IsObserver) for the world, which it runs apart from the players' room and never saves. The world comes
// from the service's BigDB (its save in GameSaves, else its description in GameDescriptions, made on the map last promoted
// to live in MapDescPromoteHistory, for as long as that map says, if there is one, or for a map editor's world the map
// description in MapDescs, where the editor's saves and promotes go and which its Regen makes anew, with the config from
// gamefs/Config.xml), a joining user's player and prince descriptions from its PlayerObjects, PlayerDescriptions and
// Princes; the game's server finds the players it invites in PlayerObjects and keeps its invites in GameInvites; the world
// is saved back when it ends and when its last player leaves. Messages come in by rooms/send, go out
// by rooms/receive (which waits a little for them) and rooms/leave ends a join (see PlayerIOClient.Connection).
// All rooms run on one timer, under one lock, so the game's code never runs on two threads at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using System.Threading;
using LanleVo.Simulation;
using PlayerIOClient;
using PlayerIOClient.Internal;
using PlayerIOError = PlayerIOClient.PlayerIOError;

namespace PlayerIOService
{
	public class Rooms : IDisposable
	{
		private const string GameRoomType = "Game";
		private const string ObserverRoomType = "Observer";
		private const int ReceiveWaitMilliseconds = 500;

		private class Member
		{
			public string UserId;
			public LanleVoPlayer Player;
			public readonly List<Message> ToPlayer = new List<Message>();
			public string DisconnectReason;
		}

		private class Room
		{
			public string Id;
			public string RoomType;
			public bool Visible;
			public Dictionary<string, string> RoomData;
			public LanleVoGameServer Server;
			public readonly Dictionary<string, Member> Members = new Dictionary<string, Member>();
			public readonly List<KeyValuePair<Member, Message>> FromPlayers = new List<KeyValuePair<Member, Message>>();
		}

		private readonly Service service;
		private readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
		private readonly System.Threading.Timer timer;
		private Config config;

		public Rooms(Service service)
		{
			this.service = service;
			timer = new System.Threading.Timer(Tick, null, 50, 50);
		}

		// Stops the ticks, once the one under way has run.
		public void Dispose()
		{
			using (ManualResetEvent stopped = new ManualResetEvent(false))
			{
				if (timer.Dispose(stopped))
					stopped.WaitOne();
			}
		}

		public ApiChannel.CreateJoinRoomOutput CreateJoin(ApiChannel.CreateJoinRoomArgs args, string userId)
		{
			lock (rooms)
			{
				string princeID;
				ToDictionary(args.JoinData).TryGetValue("PrinceID", out princeID);
				PlayerDescription playerDescription = LoadPlayerDescription(userId);
				if (!string.IsNullOrEmpty(princeID) && playerDescription.GetPrinceDescriptionByID(princeID) == null)
					throw new PlayerIOError(ErrorCode.AccessDenied, "The prince " + princeID + " is not the player's");

				string gameID = string.IsNullOrEmpty(args.RoomId) ? Guid.NewGuid().ToString("N") : args.RoomId;
				// An observer server runs the world as it was last saved, in a room of its own beside its players' room.
				string roomId = args.RoomType == ObserverRoomType ? ObserverRoomType + "_" + gameID : gameID;
				Room room;
				if (!rooms.TryGetValue(roomId, out room))
				{
					if (args.RoomType != GameRoomType && args.RoomType != ObserverRoomType)
						throw new PlayerIOError(ErrorCode.UnknownRoom, "No room type " + args.RoomType);
					room = new Room { Id = roomId, RoomType = args.RoomType, Visible = args.Visible, RoomData = ToDictionary(args.RoomData) };
					Serve(room, LoadGame(gameID));
					room.Server.IsObserver = args.RoomType == ObserverRoomType;
					rooms[roomId] = room;
				}

				Member member = new Member { UserId = userId, Player = new LanleVoPlayer { PlayerID = userId } };
				string joinKey = Guid.NewGuid().ToString("N");
				room.Members[joinKey] = member;
				room.Server.AddPlayer(member.Player, playerDescription);
				return new ApiChannel.CreateJoinRoomOutput { RoomId = roomId, JoinKey = joinKey };
			}
		}

		public ApiChannel.ListRoomsOutput List(ApiChannel.ListRoomsArgs args)
		{
			Dictionary<string, string> criteria = ToDictionary(args.SearchCriteria);
			List<ApiChannel.RoomEntry> found = new List<ApiChannel.RoomEntry>();
			lock (rooms)
				foreach (Room room in rooms.Values)
				{
					if (!room.Visible || room.RoomType != args.RoomType)
						continue;
					bool matches = true;
					foreach (KeyValuePair<string, string> criterion in criteria)
					{
						string value;
						matches &= room.RoomData.TryGetValue(criterion.Key, out value) && value == criterion.Value;
					}
					if (matches)
						found.Add(new ApiChannel.RoomEntry { Id = room.Id, RoomType = room.RoomType, OnlineUsers = room.Members.Count, RoomData = KeyValueEntryConverter.Convert(room.RoomData) });
				}
			int offset = Math.Min(args.ResultOffset, found.Count);
			int limit = args.ResultLimit > 0 ? Math.Min(args.ResultLimit, found.Count - offset) : found.Count - offset;
			return new ApiChannel.ListRoomsOutput { Rooms = found.GetRange(offset, limit) };
		}

		public JsonNode Call(string path, JsonObject args, string userId)
		{
			lock (rooms)
			{
				Room room;
				Member member;
				if (!rooms.TryGetValue((string)args["room"] ?? string.Empty, out room) || !room.Members.TryGetValue((string)args["joinKey"] ?? string.Empty, out member))
					throw new PlayerIOError(ErrorCode.UnknownRoom, "Not in the room");
				if (member.UserId != userId)
					throw new PlayerIOError(ErrorCode.AccessDenied, "Not this user's join");
				switch (path)
				{
					case "rooms/send":
						foreach (JsonNode message in (JsonArray)args["messages"])
							room.FromPlayers.Add(new KeyValuePair<Member, Message>(member, Message.FromJson((JsonObject)message)));
						return true;
					case "rooms/receive":
						DateTime until = DateTime.UtcNow.AddMilliseconds(ReceiveWaitMilliseconds);
						while (member.ToPlayer.Count == 0 && member.DisconnectReason == null && DateTime.UtcNow < until)
							Monitor.Wait(rooms, until - DateTime.UtcNow);
						if (member.ToPlayer.Count == 0 && member.DisconnectReason != null)
						{
							Leave(room, member);
							throw new PlayerIOError(ErrorCode.GeneralError, member.DisconnectReason);
						}
						JsonArray messages = new JsonArray();
						member.ToPlayer.ForEach(message => messages.Add(message.ToJson()));
						member.ToPlayer.Clear();
						return messages;
					case "rooms/leave":
						Leave(room, member);
						return true;
				}
				throw new PlayerIOError(ErrorCode.GeneralError, "Unknown call " + path);
			}
		}

		// Runs every room's game, then hands it what its players sent.
		private void Tick(object state)
		{
			// A tick that finds the lock taken is skipped, so that ticks do not pile up on the thread pool waiting for it
			// (the requests' answers would wait behind them).
			if (!Monitor.TryEnter(rooms))
				return;
			try
			{
				foreach (Room room in new List<Room>(rooms.Values))
				{
					try
					{
						bool over = room.Server.Game.GameIsOver;
						room.Server.Process();
						while (room.Server.IsReady && room.FromPlayers.Count > 0)
						{
							KeyValuePair<Member, Message> received = room.FromPlayers[0];
							room.FromPlayers.RemoveAt(0);
							if (received.Key.DisconnectReason == null && room.Members.ContainsValue(received.Key))
								room.Server.Receive(received.Key.Player, received.Value);
						}
						// A world that has just ended, in its processing or on a player's message (a fortress fed to its
						// end), is saved with its rewards, which its players' princes are then given.
						if (!over && room.Server.Game.GameIsOver && !room.Server.Game.IsEditMode && !room.Server.IsObserver)
							SaveGame(room);
					}
					catch (Exception exception)
					{
						room.Server.LogMessageToServer("Room " + room.Id + " failed", exception);
					}
				}
				Monitor.PulseAll(rooms);
			}
			finally
			{
				Monitor.Exit(rooms);
			}
		}

		// The room's game, run by the game's own server side.
		private void Serve(Room room, Game game)
		{
			room.Server = new LanleVoGameServer(game, game.IsEditMode ? MapDescMode.Edit : MapDescMode.Live,
				(playerID, message) => ToPlayer(room, playerID, message),
				(playerID, reason) => Disconnected(room, playerID, reason));
			room.Server.PlayerDescriptionLoader = LoadPlayerDescription;
			room.Server.DatabaseLoadRange = LoadRange;
			room.Server.DatabaseCreate = Create;
			room.Server.DatabaseDelete = (table, key) => { lock (service.sync) service.DeleteObject(table, key); };
			game.AddMapEditRequestedEvent((playerDisplayName, request) => MapEditRequested(room, game, playerDisplayName, request));
		}

		private static void ToPlayer(Room room, string playerID, Message message)
		{
			foreach (Member member in room.Members.Values)
				if (member.Player.PlayerID == playerID && member.DisconnectReason == null)
					member.ToPlayer.Add(message);
		}

		// The game's server let the player go: its joins end once what was sent to them is received.
		private static void Disconnected(Room room, string playerID, string reason)
		{
			foreach (Member member in room.Members.Values)
				if (member.Player.PlayerID == playerID && member.DisconnectReason == null)
					member.DisconnectReason = reason;
		}

		// A join ends; with the last one the room saves its world (an edit game's is the editor's to save) and closes.
		private void Leave(Room room, Member member)
		{
			foreach (KeyValuePair<string, Member> joined in new List<KeyValuePair<string, Member>>(room.Members))
				if (joined.Value == member)
					room.Members.Remove(joined.Key);
			if (member.DisconnectReason == null)
				room.Server.RemovePlayer(member.Player);
			if (room.Members.Count > 0)
				return;
			if (room.Server.IsReady && !room.Server.Game.IsEditMode && !room.Server.IsObserver)
				SaveGame(room);
			room.Server.Close();
			rooms.Remove(room.Id);
		}

		// The config the service serves, for the worlds and for the PayVault's prices; loaded under the rooms' lock, as the
		// game's code runs on one thread at a time.
		internal Config Config
		{
			get
			{
				lock (rooms)
				{
					if (config == null)
					{
						config = new Config();
						config.LoadFromXml(File.ReadAllText(Path.Combine(service.DataDir, "gamefs", "Config.xml")), (float)new Random().NextDouble());
					}
					return config;
				}
			}
		}

		// The world as it was saved, else a new one from its description: on the map last promoted to live for its map's
		// key (MapDescPromoteHistory) when there is one, else on the map's defaults.
		private Game LoadGame(string gameID)
		{
			DatabaseObject save;
			DatabaseObject description;
			lock (service.sync)
			{
				save = service.LoadObject("GameSaves", gameID);
				description = service.LoadObject("GameDescriptions", gameID);
			}
			if (save != null)
				return LanleVoGameServer.LoadGame(save.GetBytes("Binary"));
			if (description == null && gameID.StartsWith("Map_"))
				return LoadMapForEdit(gameID.Substring(4));
			if (description == null)
				throw new PlayerIOError(ErrorCode.UnknownRoom, "No world " + gameID);
			GameDescription gameDesc = new GameDescription(description, Config.MapDescMgr);
			DatabaseObject live = LoadLiveMap(gameDesc.MapShortDesc.Key);
			if (live == null)
				return LanleVoGameServer.CreateGame(Config, gameDesc, null);
			// The world lasts as long as the promoted map says, as the map's listing would.
			MapDesc liveMap = new MapDesc(live.GetObject("MapDesc"));
			gameDesc.GameLength = liveMap.GameLength;
			return MapGame(gameDesc, liveMap, live, false);
		}

		private DatabaseObject LoadLiveMap(string mapKey)
		{
			DatabaseObject live = null;
			lock (service.sync)
				foreach (JsonObject promoteObj in service.LoadRange("MapDescPromoteHistory", "MapKey", new JsonArray(PlainForm.ValueToJson(mapKey)), null, null, int.MaxValue))
				{
					DatabaseObject promote = PlainForm.FromJson(promoteObj);
					if (promote.GetString("PromoteMode") == "Live" && (live == null || promote.GetDateTime("PromoteTime") > live.GetDateTime("PromoteTime")))
						live = promote;
				}
			return live;
		}

		// A map editor's world ("Map_" and the map's key, as MapEditorMainMenu launches it): from the map description the
		// editor committed, in the population segment "Map" that makes a game an edit game (Game.IsEditMode).
		private Game LoadMapForEdit(string mapKey)
		{
			DatabaseObject mapObj;
			lock (service.sync)
				mapObj = service.LoadObject("MapDescs", mapKey);
			if (mapObj == null)
				throw new PlayerIOError(ErrorCode.UnknownRoom, "No map " + mapKey);
			MapDesc mapDesc = new MapDesc(mapObj);
			GameDescription gameDesc = new GameDescription("Map_" + mapKey, "Map", new MapShortDesc(mapDesc), new Random().Next());
			return MapGame(gameDesc, mapDesc, mapObj, true);
		}

		// A world of the map, starting now under the config's rules: the one last saved with it (its "Binary") when the map
		// uses a saved world, else a new one.
		private Game MapGame(GameDescription gameDesc, MapDesc mapDesc, DatabaseObject mapObj, bool forEdit)
		{
			gameDesc.SetStartTime();
			gameDesc.SetRulesVersion(Config.RulesVersion);
			if (mapDesc.UseSavedWorld && mapObj.Contains("Binary"))
			{
				// The world as the editor saved it (MapEditRequested): past the config and the map to the world's own bytes.
				ByteSerializer serializer = new ByteSerializer(mapObj.GetBytes("Binary"), false);
				serializer.SaveVersion = (SaveVersion)serializer.GetInt();
				serializer.GetSubBytes();
				new MapDesc(serializer);
				if (serializer.GetBoolean())
				{
					SaveVersion worldVersion = (SaveVersion)serializer.GetInt();
					ByteSerializer world = new ByteSerializer(serializer.GetSubBytes(), false) { SaveVersion = worldVersion };
					return new Game(GameUseFlags.IsServer, gameDesc, Config, mapDesc, world, forEdit, null);
				}
			}
			return new Game(GameUseFlags.IsServer, gameDesc, Config, mapDesc, null);
		}

		// The in-world editor's requests (PlayerActionEdit). Save: the map description in MapDescs with its "Binary" as
		// MapDescResourceData_GUI reads it: the config, the map and, when the map uses a saved world, the world
		// (Game.SaveForMap). Regen: the room's game is made anew from its map (World.BuildWorld places the players'
		// palaces, the bosses and the harvestables) and saved as Save does, which its players get as they join again
		// (GameInstance.RestartGameInstance: when a player's leave comes before its join, the room opens again on the save).
		// Promote: as the map-desc menu promotes (ConnectionMgr.SetPromoted).
		private void MapEditRequested(Room room, Game game, string playerDisplayName, string request)
		{
			if (request == "regen")
			{
				room.Server.Close();
				game = new Game(GameUseFlags.IsServer, game.GameDescription, game.Config, game.MapDesc, null);
				Serve(room, game);
				foreach (Member member in room.Members.Values)
					room.Server.AddPlayer(member.Player, LoadPlayerDescription(member.UserId));
			}
			if (request == "promoteToTest" || request == "promoteToLive")
			{
				DateTime now = DateTime.UtcNow;
				lock (service.sync)
				{
					DatabaseObject mapObj = service.LoadObject("MapDescs", game.MapDesc.Key) ?? new DatabaseObject();
					DatabaseObject promoteObj = new DatabaseObject();
					ConnectionMgr.SetPromoted(game.MapDesc, request == "promoteToLive" ? "Live" : "Test", playerDisplayName, now, mapObj, promoteObj);
					service.SaveObject("MapDescs", game.MapDesc.Key, mapObj, null);
					service.SaveObject("MapDescPromoteHistory", game.MapDesc.Key + "_" + now.Ticks, promoteObj, null);
				}
				return;
			}
			if (request != "save" && request != "save_auto" && request != "regen")
				return;
			game.MapDesc.UpdateLastSaveTime();
			ByteSerializer serializer = new ByteSerializer();
			serializer.Add((int)SaveVersion.Latest);
			serializer.Add(Config.SaveToBytes(game.Config, Config.SaveType.Full, false));
			game.MapDesc.Save(serializer, Config.SaveType.Full);
			serializer.Add(game.MapDesc.UseSavedWorld);
			if (game.MapDesc.UseSavedWorld)
			{
				ByteSerializer world = new ByteSerializer();
				game.SaveForMap(world);
				serializer.Add((int)SaveVersion.Latest);
				serializer.Add(world.GetBytes(false));
			}
			lock (service.sync)
			{
				DatabaseObject mapObj = service.LoadObject("MapDescs", game.MapDesc.Key) ?? new DatabaseObject();
				game.MapDesc.SaveToDB(mapObj);
				mapObj.Set("Binary", serializer.GetBytes(false));
				service.SaveObject("MapDescs", game.MapDesc.Key, mapObj, null);
			}
		}

		private void SaveGame(Room room)
		{
			Game game = room.Server.Game;
			byte[] binary = room.Server.Save();
			lock (service.sync)
			{
				DatabaseObject save = new DatabaseObject();
				save.Set("Binary", binary);
				service.SaveObject("GameSaves", room.Id, save, null);

				DatabaseObject description = service.LoadObject("GameDescriptions", room.Id) ?? new DatabaseObject();
				game.GameDescription.UpdateFromGame(game);
				game.GameDescription.CopyToDatabaseObject(description);
				service.SaveObject("GameDescriptions", room.Id, description, null);
			}
		}

		// The player as the game keeps it in BigDB, with its princes.
		private PlayerDescription LoadPlayerDescription(string userId)
		{
			lock (service.sync)
			{
				DatabaseObject playerObj = service.LoadObject("PlayerObjects", userId);
				if (playerObj == null)
					throw new PlayerIOError(ErrorCode.AccessDenied, "No player " + userId);
				DatabaseObject supplemental = service.LoadObject("PlayerDescriptions", userId) ?? new DatabaseObject();
				PlayerDescription playerDescription = new PlayerDescription(Config, playerObj, new PlayerDescriptionSupplemental(null, supplemental));
				foreach (JsonObject princeObj in service.LoadRange("Princes", "PlayerID", new JsonArray(PlainForm.ValueToJson(userId)), null, null, int.MaxValue))
					playerDescription.PrinceDescriptions.Add(new PrinceDescription(PlainForm.FromJson(princeObj)));
				return playerDescription;
			}
		}

		// The game server's reach into BigDB (its invites, the players it invites).
		private DatabaseObject[] LoadRange(string table, string index, object value)
		{
			lock (service.sync)
				return service.LoadRange(table, index, new JsonArray(PlainForm.ValueToJson(value)), null, null, int.MaxValue).ConvertAll(PlainForm.FromJson).ToArray();
		}

		private DatabaseObject Create(string table, DatabaseObject obj)
		{
			string key = Guid.NewGuid().ToString("N");
			lock (service.sync)
			{
				service.SaveObject(table, key, obj, null);
				return service.LoadObject(table, key);
			}
		}

		private static Dictionary<string, string> ToDictionary(List<ApiChannel.KeyValueEntry> pairs)
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			if (pairs != null)
				foreach (ApiChannel.KeyValueEntry pair in pairs)
					dictionary[pair.Key] = pair.Value;
			return dictionary;
		}
	}
}
