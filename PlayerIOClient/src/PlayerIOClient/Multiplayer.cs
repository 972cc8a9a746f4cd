/*
 * Wraps the service's room calls: CreateJoinRoom and ListRooms each fill an ApiChannel caller
 * whose Convert shapes the answer before it reaches the success callback. A successful
 * create-or-join yields a Connection, which starts polling the room as soon as it is built.
 * Outgoing messages become JSON through Message.ToJson and are queued, and incoming ones are
 * rebuilt by Message.FromJson and raised through OnMessage. Lost is the one place Connected turns
 * false, and the send and receive loops both stop on that flag.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using PlayerIOClient.Internal;

namespace PlayerIOClient
{
	public delegate void MessageReceivedEventHandler(object sender, Message e);
	public delegate void DisconnectEventHandler(object sender, string message);

	public class RoomInfo
	{
		public string Id { get; internal set; }
		public string RoomType { get; internal set; }
		public int OnlineUsers { get; internal set; }
		public Dictionary<string, string> RoomData { get; internal set; }
	}

	public class Multiplayer
	{
		private readonly Client client;

		private class CreateJoinCaller : ApiChannel.CreateJoinRoomCaller<ApiChannel.CreateJoinRoomOutput>
		{
			/// <summary>
			/// Hands the output on unchanged, so the success delegate in CreateJoinRoom can read
			/// its room id and join key.
			/// </summary>
			public override ApiChannel.CreateJoinRoomOutput Convert(ApiChannel.CreateJoinRoomOutput output) { return output; }
		}

		private class ListCaller : ApiChannel.ListRoomsCaller<RoomInfo[]>
		{
			/// <summary>
			/// A missing room list gives an empty array, and a room with no data gets an empty
			/// dictionary; if a room's data repeats a key, the last value wins.
			/// </summary>
			public override RoomInfo[] Convert(ApiChannel.ListRoomsOutput output)
			{
				List<RoomInfo> rooms = new List<RoomInfo>();
				if (output.Rooms != null)
					foreach (ApiChannel.RoomEntry room in output.Rooms)
					{
						Dictionary<string, string> data = new Dictionary<string, string>();
						if (room.RoomData != null)
							foreach (ApiChannel.KeyValue pair in room.RoomData)
								data[pair.Key] = pair.Value;
						rooms.Add(new RoomInfo { Id = room.Id, RoomType = room.RoomType, OnlineUsers = room.OnlineUsers, RoomData = data });
					}
				return rooms.ToArray();
			}
		}

		internal Multiplayer(Client client)
		{
			this.client = client;
		}

		public void CreateJoinRoom(string roomId, string roomType, bool visible, Dictionary<string, string> roomData, Dictionary<string, string> joinData,
			Callback<Connection> successCallback, Callback<PlayerIOError> errorCallback)
		{
			new CreateJoinCaller { Channel = client.Channel, RoomId = roomId, RoomType = roomType, Visible = visible, RoomData = roomData, JoinData = joinData }
				.CallAsync(delegate(ApiChannel.CreateJoinRoomOutput joined)
				{
					// The Connection is made only when there is a callback to take it; without
					// one, no polling starts even though the service has answered.
					if (successCallback != null)
						successCallback(new Connection(client, joined.RoomId, joined.JoinKey));
				}, errorCallback);
		}

		public void ListRooms(string roomType, Dictionary<string, string> searchCriteria, int resultLimit, int resultOffset,
			Callback<RoomInfo[]> successCallback, Callback<PlayerIOError> errorCallback)
		{
			new ListCaller { Channel = client.Channel, RoomType = roomType, SearchCriteria = searchCriteria, ResultLimit = resultLimit, ResultOffset = resultOffset }
				.CallAsync(successCallback, errorCallback);
		}
	}

	// A message of a room: a type and a list of values, read back by index.
	public class Message
	{
		private readonly List<object> values = new List<object>();

		public Message(string type)
		{
			Type = type;
		}

		public static Message Create(string type)
		{
			return new Message(type);
		}

		public string Type { get; private set; }
		public uint Count { get { return (uint)values.Count; } }

		public void Add(string value) { values.Add(value); }
		public void Add(int value) { values.Add(value); }
		public void Add(long value) { values.Add(value); }
		public void Add(bool value) { values.Add(value); }
		public void Add(byte[] value) { values.Add(value); }
		public void Add(float value) { values.Add(value); }
		internal void Add(object value) { values.Add(value); }

		/// <summary>
		/// Each getter reads the value at the index as it was stored: a cast to the wrong type
		/// throws InvalidCastException, and an index at or past Count throws
		/// ArgumentOutOfRangeException. GetInt and GetLong go through Convert, so a stored long 7
		/// reads back as int 7, while a long beyond the int range throws OverflowException.
		/// </summary>
		public string GetString(uint index) { return (string)values[(int)index]; }
		public int GetInt(uint index) { return Convert.ToInt32(values[(int)index]); }
		public long GetLong(uint index) { return Convert.ToInt64(values[(int)index]); }
		public bool GetBoolean(uint index) { return (bool)values[(int)index]; }
		public byte[] GetByteArray(uint index) { return (byte[])values[(int)index]; }

		// The plain form a room message travels in (see PlainForm); the service's rooms read and write it too.
		public JsonObject ToJson()
		{
			JsonArray items = new JsonArray();
			foreach (object value in values)
				items.Add(PlainForm.ValueToJson(value));
			return new JsonObject { ["type"] = Type, ["values"] = items };
		}

		/// <summary>
		/// Expects a "type" string and a "values" array whose items are each a JsonArray in
		/// PlainForm's value shape; they are added back in array order, so indexes match the
		/// sender's.
		/// </summary>
		public static Message FromJson(JsonObject json)
		{
			Message message = new Message((string)json["type"]);
			foreach (JsonNode value in (JsonArray)json["values"])
				message.Add(PlainForm.ValueFromJson((JsonArray)value));
			return message;
		}
	}

	// The connection to a room: messages go out in the order they are sent; those that come in are handed out on the frame loop.
	public class Connection
	{
		private readonly Client client;
		private readonly string roomId;
		private readonly string joinKey;
		/// <summary>
		/// JSON messages waiting for the next rooms/send; sending is true while one is in flight.
		/// </summary>
		private readonly JsonArray outgoing = new JsonArray();
		private bool sending;

		public event MessageReceivedEventHandler OnMessage;
		public event DisconnectEventHandler OnDisconnect;

		internal Connection(Client client, string roomId, string joinKey)
		{
			this.client = client;
			this.roomId = roomId;
			this.joinKey = joinKey;
			// Connected is set before the first Receive, because the receive callback drops any
			// answer that arrives while it is false.
			Connected = true;
			Receive();
		}

		public bool Connected { get; private set; }

		public void AddOnMessage(MessageReceivedEventHandler handler) { OnMessage += handler; }
		public void AddOnDisconnect(DisconnectEventHandler handler) { OnDisconnect += handler; }

		public void Send(Message message)
		{
			// A message sent after the connection is lost is dropped without error.
			if (!Connected)
				return;
			outgoing.Add(message.ToJson());
			SendOutgoing();
		}

		// One send at a time, carrying every message that waited for it, so that the room gets them in order.
		private void SendOutgoing()
		{
			if (sending || outgoing.Count == 0 || !Connected)
				return;
			// A JsonNode can have only one parent, so the queue is copied into a fresh array for
			// the request and then cleared to collect the next batch. Example: A goes out alone; B
			// and C, sent while A is in flight, wait, and when A's answer comes they go out
			// together as [B, C].
			JsonArray messages = (JsonArray)outgoing.DeepClone();
			outgoing.Clear();
			sending = true;
			client.PlainCall("rooms/send", new JsonObject { ["room"] = roomId, ["joinKey"] = joinKey, ["messages"] = messages }, delegate(JsonNode result)
			{
				sending = false;
				SendOutgoing();
			}, Lost);
		}

		public void Disconnect()
		{
			if (!Connected)
				return;
			// The leave request's answer and errors are ignored; Lost(null) runs at once, so
			// OnDisconnect reports "Disconnected" without waiting for the service.
			client.PlainCall("rooms/leave", new JsonObject { ["room"] = roomId, ["joinKey"] = joinKey }, delegate(JsonNode result) { }, null);
			Lost(null);
		}

		// Asks the room for what came in since the last time; the answer comes on a frame, and the next ask follows it.
		private void Receive()
		{
			// Only one receive is in flight at a time, since the next one is asked for only from
			// this callback; once the connection is lost, the callback returns without asking
			// again, which ends the loop. Messages that arrive while no OnMessage handler is
			// attached are dropped.
			client.PlainCall("rooms/receive", new JsonObject { ["room"] = roomId, ["joinKey"] = joinKey }, delegate(JsonNode result)
			{
				if (!Connected)
					return;
				foreach (JsonNode message in (JsonArray)result)
					if (OnMessage != null)
						OnMessage(this, Message.FromJson((JsonObject)message));
				Receive();
			}, Lost);
		}

		private void Lost(PlayerIOError error)
		{
			// The guard makes OnDisconnect fire at most once, whether the loss comes from a failed
			// call or from Disconnect.
			if (!Connected)
				return;
			Connected = false;
			if (OnDisconnect != null)
				OnDisconnect(this, error == null ? "Disconnected" : error.Message);
		}
	}
}
