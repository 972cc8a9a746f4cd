/*
 * Holds the protobuf messages of ApiChannel and two small converters. Serialize writes each field
 * that differs from its default (non-null, nonzero or true) as a tag and a value, with one tagged
 * entry per item of a repeated field. Deserialize reads headers to the end and throws
 * WrongWireTypeException when a known field has the wrong wire type. It appends repeated items,
 * keeps the last value of a single field and skips unknown fields. CalculateSize adds up the same
 * fields as Serialize and caches the total under the caller's size cache id. The caller classes
 * hold the inputs of their calls.
 */
using System;
using System.Collections.Generic;
using PlayerIOClient.Internal.MPB;

namespace PlayerIOClient.Internal
{
	// Messages and message halves that the callers name and no file held, written from their callers and twins.
	public abstract partial class ApiChannel
	{
		/// <summary>
		/// Fields 1 to 5 and 7 are single strings. Field 6 repeats one string per insight segment,
		/// and field 8 repeats one nested KeyValue message per client info entry.
		/// </summary>
		public class ConnectArgs : IMessage
		{
			/// <summary>
			/// These hold the last size cache id seen and the size computed under it. CalculateSize
			/// compares ids by reference, so only the same object counts as a hit.
			/// </summary>
			private object cachedSizeId;
			private int cachedSize;
			public string GameId { get; set; }
			public string ConnectionId { get; set; }
			public string UserId { get; set; }
			public string Auth { get; set; }
			public string PartnerId { get; set; }
			public List<string> PlayerInsightSegments { get; set; }
			public string ClientAPI { get; set; }
			public List<KeyValue> ClientInfo { get; set; }

			public void Serialize(MessageWriter writer, object sizeCacheId)
			{
				if (GameId != null)
				{
					writer.WriteTag(1, WireFormatType.LengthDelimited);
					writer.WriteString(GameId);
				}
				if (ConnectionId != null)
				{
					writer.WriteTag(2, WireFormatType.LengthDelimited);
					writer.WriteString(ConnectionId);
				}
				if (UserId != null)
				{
					writer.WriteTag(3, WireFormatType.LengthDelimited);
					writer.WriteString(UserId);
				}
				if (Auth != null)
				{
					writer.WriteTag(4, WireFormatType.LengthDelimited);
					writer.WriteString(Auth);
				}
				if (PartnerId != null)
				{
					writer.WriteTag(5, WireFormatType.LengthDelimited);
					writer.WriteString(PartnerId);
				}
				// Each item of a repeated string gets its own tag, so two segments write tag 6
				// twice. An empty list writes nothing and reads back as null, not as an empty
				// list.
				if (PlayerInsightSegments != null)
					foreach (string item in PlayerInsightSegments)
					{
						writer.WriteTag(6, WireFormatType.LengthDelimited);
						writer.WriteString(item);
					}
				if (ClientAPI != null)
				{
					writer.WriteTag(7, WireFormatType.LengthDelimited);
					writer.WriteString(ClientAPI);
				}
				if (ClientInfo != null)
					foreach (KeyValue item in ClientInfo)
					{
						writer.WriteTag(8, WireFormatType.LengthDelimited);
						// WriteMessage asks the item's CalculateSize for its length prefix with
						// the same id, so during this pass it can reuse the size the outer
						// CalculateSize already cached in that KeyValue.
						writer.WriteMessage(item, sizeCacheId);
					}
			}

			public void Deserialize(MessageReader reader)
			{
				int field;
				WireFormatType wireType;
				while (reader.ReadHeader(out field, out wireType))
				{
					// Each case checks the wire type before reading. Reading a string where a
					// varint was sent would take the wrong number of bytes and misread everything
					// after it.
					switch (field)
					{
						case 1:
							if (wireType != WireFormatType.LengthDelimited)
								throw new ProtocolErrors.WrongWireTypeException(1, "GameId");
							GameId = reader.ReadString();
							break;
						case 2:
							if (wireType != WireFormatType.LengthDelimited)
								throw new ProtocolErrors.WrongWireTypeException(2, "ConnectionId");
							ConnectionId = reader.ReadString();
							break;
						case 3:
							if (wireType != WireFormatType.LengthDelimited)
								throw new ProtocolErrors.WrongWireTypeException(3, "UserId");
							UserId = reader.ReadString();
							break;
						case 4:
							if (wireType != WireFormatType.LengthDelimited)
								throw new ProtocolErrors.WrongWireTypeException(4, "Auth");
							Auth = reader.ReadString();
							break;
						case 5:
							if (wireType != WireFormatType.LengthDelimited)
								throw new ProtocolErrors.WrongWireTypeException(5, "PartnerId");
							PartnerId = reader.ReadString();
							break;
						case 6:
							if (wireType != WireFormatType.LengthDelimited)
								throw new ProtocolErrors.WrongWireTypeException(6, "PlayerInsightSegments");
							// The list is made on the first item, so a message without segments
							// leaves the property null.
							if (PlayerInsightSegments == null)
								PlayerInsightSegments = new List<string>();
							PlayerInsightSegments.Add(reader.ReadString());
							break;
						case 7:
							if (wireType != WireFormatType.LengthDelimited)
								throw new ProtocolErrors.WrongWireTypeException(7, "ClientAPI");
							ClientAPI = reader.ReadString();
							break;
						case 8:
							if (wireType != WireFormatType.LengthDelimited)
								throw new ProtocolErrors.WrongWireTypeException(8, "ClientInfo");
							if (ClientInfo == null)
								ClientInfo = new List<KeyValue>();
							// ReadMessage parses each entry from its own length-delimited bytes,
							// and each new KeyValue is appended in the order the entries arrive.
							ClientInfo.Add(reader.ReadMessage(new KeyValue()));
							break;
						default:
							// Unknown field numbers are skipped, so data with extra fields still
							// reads.
							reader.Skip(field, wireType);
							break;
					}
				}
			}

			public int CalculateSize(object sizeCacheId)
			{
				// With the same id as last time, the earlier total comes back without looking at
				// the fields. So a field changed between CalculateSize and Serialize under one id
				// leaves a wrong length prefix.
				if (cachedSizeId == sizeCacheId)
					return cachedSize;
				int size = 0;
				if (GameId != null)
					size += WireSize.GetTagSize(1) + WireSize.GetStringSize(GameId);
				if (ConnectionId != null)
					size += WireSize.GetTagSize(2) + WireSize.GetStringSize(ConnectionId);
				if (UserId != null)
					size += WireSize.GetTagSize(3) + WireSize.GetStringSize(UserId);
				if (Auth != null)
					size += WireSize.GetTagSize(4) + WireSize.GetStringSize(Auth);
				if (PartnerId != null)
					size += WireSize.GetTagSize(5) + WireSize.GetStringSize(PartnerId);
				if (PlayerInsightSegments != null)
					foreach (string item in PlayerInsightSegments)
						size += WireSize.GetTagSize(6) + WireSize.GetStringSize(item);
				if (ClientAPI != null)
					size += WireSize.GetTagSize(7) + WireSize.GetStringSize(ClientAPI);
				if (ClientInfo != null)
					foreach (KeyValue item in ClientInfo)
						size += WireSize.GetTagSize(8) + WireSize.GetMessageSize(item, sizeCacheId);
				// The total is stored only after every field has been counted, so a call that
				// throws part-way leaves the earlier cached values in place.
				cachedSizeId = sizeCacheId;
				cachedSize = size;
				return size;
			}
		}

		public partial class RegistrationError
		{

			public void Serialize(MessageWriter writer, object sizeCacheId)
			{
				// An ErrorCode of 0 is left out and reads back as 0 anyway. Fields 3 to 6 hold the
				// username, password, email and captcha complaints that ToError passes on.
				if (ErrorCode != 0)
				{
					writer.WriteTag(1, WireFormatType.Varint);
					writer.WriteInt32(ErrorCode);
				}
				if (Message != null)
				{
					writer.WriteTag(2, WireFormatType.LengthDelimited);
					writer.WriteString(Message);
				}
				if (UsernameError != null)
				{
					writer.WriteTag(3, WireFormatType.LengthDelimited);
					writer.WriteString(UsernameError);
				}
				if (passwordError != null)
				{
					writer.WriteTag(4, WireFormatType.LengthDelimited);
					writer.WriteString(passwordError);
				}
				if (emailError != null)
				{
					writer.WriteTag(5, WireFormatType.LengthDelimited);
					writer.WriteString(emailError);
				}
				if (captchaError != null)
				{
					writer.WriteTag(6, WireFormatType.LengthDelimited);
					writer.WriteString(captchaError);
				}
			}

			public void Deserialize(MessageReader reader)
			{
				int field;
				WireFormatType wireType;
				while (reader.ReadHeader(out field, out wireType))
				{
					switch (field)
					{
						case 1:
							// ErrorCode is the only varint here; the other fields are
							// length-delimited strings.
							if (wireType != WireFormatType.Varint)
								throw new ProtocolErrors.WrongWireTypeException(1, "ErrorCode");
							ErrorCode = reader.ReadInt32();
							break;
						case 2:
							if (wireType != WireFormatType.LengthDelimited)
								throw new ProtocolErrors.WrongWireTypeException(2, "Message");
							Message = reader.ReadString();
							break;
						case 3:
							if (wireType != WireFormatType.LengthDelimited)
								throw new ProtocolErrors.WrongWireTypeException(3, "UsernameError");
							UsernameError = reader.ReadString();
							break;
						case 4:
							if (wireType != WireFormatType.LengthDelimited)
								throw new ProtocolErrors.WrongWireTypeException(4, "PasswordError");
							passwordError = reader.ReadString();
							break;
						case 5:
							if (wireType != WireFormatType.LengthDelimited)
								throw new ProtocolErrors.WrongWireTypeException(5, "EmailError");
							emailError = reader.ReadString();
							break;
						case 6:
							if (wireType != WireFormatType.LengthDelimited)
								throw new ProtocolErrors.WrongWireTypeException(6, "CaptchaError");
							captchaError = reader.ReadString();
							break;
						default:
							reader.Skip(field, wireType);
							break;
					}
				}
			}

			public int CalculateSize(object sizeCacheId)
			{
				if (cachedSizeId == sizeCacheId)
					return cachedSize;
				int size = 0;
				// Sizes are counted under the same conditions as Serialize, so a left-out zero
				// code adds nothing.
				if (ErrorCode != 0)
					size += WireSize.GetTagSize(1) + WireSize.GetInt32Size(ErrorCode);
				if (Message != null)
					size += WireSize.GetTagSize(2) + WireSize.GetStringSize(Message);
				if (UsernameError != null)
					size += WireSize.GetTagSize(3) + WireSize.GetStringSize(UsernameError);
				if (passwordError != null)
					size += WireSize.GetTagSize(4) + WireSize.GetStringSize(passwordError);
				if (emailError != null)
					size += WireSize.GetTagSize(5) + WireSize.GetStringSize(emailError);
				if (captchaError != null)
					size += WireSize.GetTagSize(6) + WireSize.GetStringSize(captchaError);
				cachedSizeId = sizeCacheId;
				cachedSize = size;
				return size;
			}
		}

		public partial class AccessTokenConnectArgs
		{
			/// <summary>
			/// These are the inputs of an access-token connect. ClientInfo holds KeyValueEntry
			/// items, not plain KeyValue items as in ConnectArgs.
			/// </summary>
			private object cachedSizeId;
			private int cachedSize;
			public string GameId { get; set; }
			public string AccessToken { get; set; }
			public string PartnerId { get; set; }
			public List<string> PlayerInsightSegments { get; set; }
			public string ClientAPI { get; set; }
			public List<KeyValueEntry> ClientInfo { get; set; }
		}

		/// <summary>
		/// The address is a string in field 1 and the port a varint in field 2.
		/// </summary>
		public class ServerEndpoint : IProtoMessage
		{
			private object cachedSizeId;
			private int cachedSize;
			public string Address { get; set; }
			public int Port { get; set; }

			public void Serialize(MessageWriter writer, object sizeCacheId)
			{
				if (Address != null)
				{
					writer.WriteTag(1, WireFormatType.LengthDelimited);
					writer.WriteString(Address);
				}
				// Port 0 is not written, and a missing port reads back as 0, so the two cannot be
				// told apart after reading.
				if (Port != 0)
				{
					writer.WriteTag(2, WireFormatType.Varint);
					writer.WriteInt32(Port);
				}
			}

			public void Deserialize(MessageReader reader)
			{
				int field;
				WireFormatType wireType;
				while (reader.ReadHeader(out field, out wireType))
				{
					switch (field)
					{
						case 1:
							if (wireType != WireFormatType.LengthDelimited)
								throw new ProtocolErrors.WrongWireTypeException(1, "Address");
							Address = reader.ReadString();
							break;
						case 2:
							if (wireType != WireFormatType.Varint)
								throw new ProtocolErrors.WrongWireTypeException(2, "Port");
							Port = reader.ReadInt32();
							break;
						default:
							reader.Skip(field, wireType);
							break;
					}
				}
			}

			public int CalculateSize(object sizeCacheId)
			{
				if (cachedSizeId == sizeCacheId)
					return cachedSize;
				int size = 0;
				if (Address != null)
					size += WireSize.GetTagSize(1) + WireSize.GetStringSize(Address);
				// For example, port 8080 adds 3 bytes: a 1-byte tag and a 2-byte varint, since
				// 8080 is below 16384.
				if (Port != 0)
					size += WireSize.GetTagSize(2) + WireSize.GetInt32Size(Port);
				cachedSizeId = sizeCacheId;
				cachedSize = size;
				return size;
			}
		}

		/// <summary>
		/// A room search: the room type, repeated key/value search criteria, a result limit and
		/// offset as varints, and a flag for dev rooms.
		/// </summary>
		public class ListRoomsArgs : IProtoMessage
		{
			private object cachedSizeId;
			private int cachedSize;
			public string RoomType { get; set; }
			public List<KeyValueEntry> SearchCriteria { get; set; }
			public int ResultLimit { get; set; }
			public int ResultOffset { get; set; }
			public bool OnlyDevRooms { get; set; }

			public void Serialize(MessageWriter writer, object sizeCacheId)
			{
				if (RoomType != null)
				{
					writer.WriteTag(1, WireFormatType.LengthDelimited);
					writer.WriteString(RoomType);
				}
				if (SearchCriteria != null)
					foreach (KeyValueEntry item in SearchCriteria)
					{
						writer.WriteTag(2, WireFormatType.LengthDelimited);
						writer.WriteMessage(item, sizeCacheId);
					}
				// A zero limit or offset is not sent, so the other side sees that field as absent,
				// not as 0.
				if (ResultLimit != 0)
				{
					writer.WriteTag(3, WireFormatType.Varint);
					writer.WriteInt32(ResultLimit);
				}
				if (ResultOffset != 0)
				{
					writer.WriteTag(4, WireFormatType.Varint);
					writer.WriteInt32(ResultOffset);
				}
				// The flag is written only when true. False is protobuf's default and reads back
				// the same when absent.
				if (OnlyDevRooms)
				{
					writer.WriteTag(5, WireFormatType.Varint);
					writer.WriteBool(OnlyDevRooms);
				}
			}

			public void Deserialize(MessageReader reader)
			{
				int field;
				WireFormatType wireType;
				while (reader.ReadHeader(out field, out wireType))
				{
					switch (field)
					{
						case 1:
							if (wireType != WireFormatType.LengthDelimited)
								throw new ProtocolErrors.WrongWireTypeException(1, "RoomType");
							RoomType = reader.ReadString();
							break;
						case 2:
							if (wireType != WireFormatType.LengthDelimited)
								throw new ProtocolErrors.WrongWireTypeException(2, "SearchCriteria");
							if (SearchCriteria == null)
								SearchCriteria = new List<KeyValueEntry>();
							// Each criterion arrives as a nested KeyValueEntry message and is
							// appended in arrival order.
							SearchCriteria.Add(reader.ReadMessage(new KeyValueEntry()));
							break;
						case 3:
							if (wireType != WireFormatType.Varint)
								throw new ProtocolErrors.WrongWireTypeException(3, "ResultLimit");
							ResultLimit = reader.ReadInt32();
							break;
						case 4:
							if (wireType != WireFormatType.Varint)
								throw new ProtocolErrors.WrongWireTypeException(4, "ResultOffset");
							ResultOffset = reader.ReadInt32();
							break;
						case 5:
							if (wireType != WireFormatType.Varint)
								throw new ProtocolErrors.WrongWireTypeException(5, "OnlyDevRooms");
							OnlyDevRooms = reader.ReadBool();
							break;
						default:
							reader.Skip(field, wireType);
							break;
					}
				}
			}

			public int CalculateSize(object sizeCacheId)
			{
				if (cachedSizeId == sizeCacheId)
					return cachedSize;
				int size = 0;
				if (RoomType != null)
					size += WireSize.GetTagSize(1) + WireSize.GetStringSize(RoomType);
				if (SearchCriteria != null)
					foreach (KeyValueEntry item in SearchCriteria)
						size += WireSize.GetTagSize(2) + WireSize.GetMessageSize(item, sizeCacheId);
				if (ResultLimit != 0)
					size += WireSize.GetTagSize(3) + WireSize.GetInt32Size(ResultLimit);
				if (ResultOffset != 0)
					size += WireSize.GetTagSize(4) + WireSize.GetInt32Size(ResultOffset);
				// A true flag takes one byte after its one-byte tag, so it adds 2.
				if (OnlyDevRooms)
					size += WireSize.GetTagSize(5) + WireSize.GetBoolSize(OnlyDevRooms);
				cachedSizeId = sizeCacheId;
				cachedSize = size;
				return size;
			}
		}

		public partial class ListRoomsOutput
		{
			/// <summary>
			/// Each room is a tag 1 entry holding a nested RoomEntry. An answer without rooms
			/// leaves Rooms null after reading.
			/// </summary>
			private object cachedSizeId;
			private int cachedSize;
			public List<RoomEntry> Rooms { get; set; }

			public void Serialize(MessageWriter writer, object sizeCacheId)
			{
				if (Rooms != null)
					foreach (RoomEntry item in Rooms)
					{
						writer.WriteTag(1, WireFormatType.LengthDelimited);
						writer.WriteMessage(item, sizeCacheId);
					}
			}

			public void Deserialize(MessageReader reader)
			{
				int field;
				WireFormatType wireType;
				while (reader.ReadHeader(out field, out wireType))
				{
					switch (field)
					{
						case 1:
							if (wireType != WireFormatType.LengthDelimited)
								throw new ProtocolErrors.WrongWireTypeException(1, "Rooms");
							if (Rooms == null)
								Rooms = new List<RoomEntry>();
							Rooms.Add(reader.ReadMessage(new RoomEntry()));
							break;
						default:
							reader.Skip(field, wireType);
							break;
					}
				}
			}
		}

		public partial class RoomStatusUpdate
		{

			/// <summary>
			/// Counts field 1 (the room id string), field 2 (the player count) and field 3 (the
			/// closed flag), each only when it differs from its default.
			/// </summary>
			public int CalculateSize(object sizeCacheId)
			{
				if (cachedSizeId == sizeCacheId)
					return cachedSize;
				int size = 0;
				if (extendedRoomId != null)
					size += WireSize.GetTagSize(1) + WireSize.GetStringSize(extendedRoomId);
				// A negative count would take 10 bytes, because protobuf writes negative int32
				// values sign-extended to 64 bits.
				if (newPlayerCount != 0)
					size += WireSize.GetTagSize(2) + WireSize.GetInt32Size(newPlayerCount);
				if (closed)
					size += WireSize.GetTagSize(3) + WireSize.GetBoolSize(closed);
				cachedSizeId = sizeCacheId;
				cachedSize = size;
				return size;
			}
		}

		/// <summary>
		/// A named property whose value is a Msg_ValueObject. Because Msg_ValueObject.Properties
		/// holds more ObjectProperty items, the two classes form a tree of any depth.
		/// </summary>
		public class ObjectProperty : IProtoMessage
		{
			private object cachedSizeId;
			private int cachedSize;
			public string Name { get; set; }
			public Msg_ValueObject Value { get; set; }

			public void Serialize(MessageWriter writer, object sizeCacheId)
			{
				if (Name != null)
				{
					writer.WriteTag(1, WireFormatType.LengthDelimited);
					writer.WriteString(Name);
				}
				if (Value != null)
				{
					writer.WriteTag(2, WireFormatType.LengthDelimited);
					// The same id passes down the tree, so each nested value computes its size
					// once per pass, even though both the parent's CalculateSize and WriteMessage
					// ask for it.
					writer.WriteMessage(Value, sizeCacheId);
				}
			}

			public void Deserialize(MessageReader reader)
			{
				int field;
				WireFormatType wireType;
				while (reader.ReadHeader(out field, out wireType))
				{
					switch (field)
					{
						case 1:
							if (wireType != WireFormatType.LengthDelimited)
								throw new ProtocolErrors.WrongWireTypeException(1, "Name");
							Name = reader.ReadString();
							break;
						case 2:
							if (wireType != WireFormatType.LengthDelimited)
								throw new ProtocolErrors.WrongWireTypeException(2, "Value");
							Value = reader.ReadMessage(new Msg_ValueObject());
							break;
						default:
							reader.Skip(field, wireType);
							break;
					}
				}
			}

			public int CalculateSize(object sizeCacheId)
			{
				if (cachedSizeId == sizeCacheId)
					return cachedSize;
				int size = 0;
				if (Name != null)
					size += WireSize.GetTagSize(1) + WireSize.GetStringSize(Name);
				if (Value != null)
					size += WireSize.GetTagSize(2) + WireSize.GetMessageSize(Value, sizeCacheId);
				cachedSizeId = sizeCacheId;
				cachedSize = size;
				return size;
			}
		}

		/// <summary>
		/// A value tagged with a ValueType number beside string, int, long, bool and nested
		/// property fields. Each field is written only when it is non-null, nonzero or true, so 0,
		/// false and null all read back as defaults.
		/// </summary>
		public class Msg_ValueObject : IMessage
		{
			private object cachedSizeId;
			private int cachedSize;
			public int ValueType { get; set; }
			public string String { get; set; }
			public int Int { get; set; }
			public long Long { get; set; }
			public bool Bool { get; set; }
			public List<ObjectProperty> Properties { get; set; }

			public void Serialize(MessageWriter writer, object sizeCacheId)
			{
				if (ValueType != 0)
				{
					writer.WriteTag(1, WireFormatType.Varint);
					writer.WriteInt32(ValueType);
				}
				if (String != null)
				{
					writer.WriteTag(2, WireFormatType.LengthDelimited);
					writer.WriteString(String);
				}
				if (Int != 0)
				{
					writer.WriteTag(3, WireFormatType.Varint);
					writer.WriteInt32(Int);
				}
				// Long is written as a varint of up to 10 bytes. Small positive values take fewer,
				// for example 1 byte for values below 128.
				if (Long != 0)
				{
					writer.WriteTag(4, WireFormatType.Varint);
					writer.WriteInt64(Long);
				}
				if (Bool)
				{
					writer.WriteTag(5, WireFormatType.Varint);
					writer.WriteBool(Bool);
				}
				if (Properties != null)
					foreach (ObjectProperty item in Properties)
					{
						writer.WriteTag(6, WireFormatType.LengthDelimited);
						writer.WriteMessage(item, sizeCacheId);
					}
			}

			public void Deserialize(MessageReader reader)
			{
				int field;
				WireFormatType wireType;
				while (reader.ReadHeader(out field, out wireType))
				{
					switch (field)
					{
						case 1:
							if (wireType != WireFormatType.Varint)
								throw new ProtocolErrors.WrongWireTypeException(1, "ValueType");
							ValueType = reader.ReadInt32();
							break;
						case 2:
							if (wireType != WireFormatType.LengthDelimited)
								throw new ProtocolErrors.WrongWireTypeException(2, "String");
							String = reader.ReadString();
							break;
						case 3:
							if (wireType != WireFormatType.Varint)
								throw new ProtocolErrors.WrongWireTypeException(3, "Int");
							Int = reader.ReadInt32();
							break;
						case 4:
							if (wireType != WireFormatType.Varint)
								throw new ProtocolErrors.WrongWireTypeException(4, "Long");
							Long = reader.ReadInt64();
							break;
						case 5:
							if (wireType != WireFormatType.Varint)
								throw new ProtocolErrors.WrongWireTypeException(5, "Bool");
							Bool = reader.ReadBool();
							break;
						case 6:
							if (wireType != WireFormatType.LengthDelimited)
								throw new ProtocolErrors.WrongWireTypeException(6, "Properties");
							if (Properties == null)
								Properties = new List<ObjectProperty>();
							// Properties are appended in arrival order, and each parses its own
							// nested value, so a deep tree is read recursively.
							Properties.Add(reader.ReadMessage(new ObjectProperty()));
							break;
						default:
							reader.Skip(field, wireType);
							break;
					}
				}
			}

			public int CalculateSize(object sizeCacheId)
			{
				if (cachedSizeId == sizeCacheId)
					return cachedSize;
				int size = 0;
				if (ValueType != 0)
					size += WireSize.GetTagSize(1) + WireSize.GetInt32Size(ValueType);
				if (String != null)
					size += WireSize.GetTagSize(2) + WireSize.GetStringSize(String);
				// For example, Int = 5 adds 2 bytes (tag plus a 1-byte varint), while Int = -1
				// adds 11 (tag plus 10 bytes, because the value is sign-extended).
				if (Int != 0)
					size += WireSize.GetTagSize(3) + WireSize.GetInt32Size(Int);
				if (Long != 0)
					size += WireSize.GetTagSize(4) + WireSize.GetInt64Size(Long);
				if (Bool)
					size += WireSize.GetTagSize(5) + WireSize.GetBoolSize(Bool);
				// Each property's size includes its own nested value, counted recursively under
				// the same id.
				if (Properties != null)
					foreach (ObjectProperty item in Properties)
						size += WireSize.GetTagSize(6) + WireSize.GetMessageSize(item, sizeCacheId);
				cachedSizeId = sizeCacheId;
				cachedSize = size;
				return size;
			}
		}

		/// <summary>
		/// Paging arguments for reading the vault history: the page number and page size as
		/// unsigned varints. A value of 0 is not sent.
		/// </summary>
		public class PayVaultReadHistoryArgs : IProtoMessage
		{
			private object cachedSizeId;
			private int cachedSize;
			public uint Page { get; set; }
			public uint PageSize { get; set; }

			public void Serialize(MessageWriter writer, object sizeCacheId)
			{
				if (Page != 0)
				{
					writer.WriteTag(1, WireFormatType.Varint);
					writer.WriteUInt32(Page);
				}
				if (PageSize != 0)
				{
					writer.WriteTag(2, WireFormatType.Varint);
					writer.WriteUInt32(PageSize);
				}
			}

			public void Deserialize(MessageReader reader)
			{
				int field;
				WireFormatType wireType;
				while (reader.ReadHeader(out field, out wireType))
				{
					switch (field)
					{
						case 1:
							if (wireType != WireFormatType.Varint)
								throw new ProtocolErrors.WrongWireTypeException(1, "Page");
							Page = reader.ReadUInt32();
							break;
						case 2:
							if (wireType != WireFormatType.Varint)
								throw new ProtocolErrors.WrongWireTypeException(2, "PageSize");
							PageSize = reader.ReadUInt32();
							break;
						default:
							reader.Skip(field, wireType);
							break;
					}
				}
			}

			public int CalculateSize(object sizeCacheId)
			{
				if (cachedSizeId == sizeCacheId)
					return cachedSize;
				int size = 0;
				if (Page != 0)
					size += WireSize.GetTagSize(1) + WireSize.GetUInt32Size(Page);
				// For example, PageSize 100 adds 2 bytes, because 100 is below 128 and fits one
				// varint byte after the 1-byte tag.
				if (PageSize != 0)
					size += WireSize.GetTagSize(2) + WireSize.GetUInt32Size(PageSize);
				cachedSizeId = sizeCacheId;
				cachedSize = size;
				return size;
			}
		}

		public class PayVaultReadHistoryOutput : IProtoMessage
		{
			private object cachedSizeId;
			private int cachedSize;
			/// <summary>
			/// Each history entry arrives as its own tag 1 nested message; no entries leaves the
			/// list null.
			/// </summary>
			public List<PayVaultHistoryEntry> Entries { get; set; }

			public void Serialize(MessageWriter writer, object sizeCacheId)
			{
				if (Entries != null)
					foreach (PayVaultHistoryEntry item in Entries)
					{
						writer.WriteTag(1, WireFormatType.LengthDelimited);
						writer.WriteMessage(item, sizeCacheId);
					}
			}

			public void Deserialize(MessageReader reader)
			{
				int field;
				WireFormatType wireType;
				while (reader.ReadHeader(out field, out wireType))
				{
					switch (field)
					{
						case 1:
							if (wireType != WireFormatType.LengthDelimited)
								throw new ProtocolErrors.WrongWireTypeException(1, "Entries");
							if (Entries == null)
								Entries = new List<PayVaultHistoryEntry>();
							Entries.Add(reader.ReadMessage(new PayVaultHistoryEntry()));
							break;
						default:
							reader.Skip(field, wireType);
							break;
					}
				}
			}

			public int CalculateSize(object sizeCacheId)
			{
				if (cachedSizeId == sizeCacheId)
					return cachedSize;
				int size = 0;
				if (Entries != null)
					foreach (PayVaultHistoryEntry item in Entries)
						size += WireSize.GetTagSize(1) + WireSize.GetMessageSize(item, sizeCacheId);
				cachedSizeId = sizeCacheId;
				cachedSize = size;
				return size;
			}
		}

		public partial class PayVaultHistoryEntry
		{
			/// <summary>
			/// One vault history record: an amount, a type, a timestamp as a long, the item keys
			/// involved, a reason and the provider's transaction id and price.
			/// </summary>
			private object cachedSizeId;
			private int cachedSize;
			public int Amount { get; set; }
			public string Type { get; set; }
			public long Timestamp { get; set; }
			public List<string> ItemKeys { get; set; }
			public string Reason { get; set; }
			public string ProviderTransactionId { get; set; }
			public string ProviderPrice { get; set; }
		}

		public partial class identifier422
		{

			/// <summary>
			/// Field 1 is counted only when VaultContents is set, with its tag, its length prefix
			/// and its nested size under the same id.
			/// </summary>
			public int CalculateSize(object sizeCacheId)
			{
				if (cachedSizeId == sizeCacheId)
					return cachedSize;
				int size = 0;
				if (VaultContents != null)
					size += WireSize.GetTagSize(1) + WireSize.GetMessageSize(VaultContents, sizeCacheId);
				cachedSizeId = sizeCacheId;
				cachedSize = size;
				return size;
			}
		}

		public partial class Msg_ReceiveCurrency
		{
			private object cachedSizeId;
			private int cachedSize;
			/// <summary>
			/// The vault contents as one nested message in field 1, typed as PlayerObjectList,
			/// which is a PayVaultContents under another name.
			/// </summary>
			public PlayerObjectList VaultContents { get; set; }

			public void Serialize(MessageWriter writer, object sizeCacheId)
			{
				if (VaultContents != null)
				{
					writer.WriteTag(1, WireFormatType.LengthDelimited);
					writer.WriteMessage(VaultContents, sizeCacheId);
				}
			}

			public void Deserialize(MessageReader reader)
			{
				int field;
				WireFormatType wireType;
				while (reader.ReadHeader(out field, out wireType))
				{
					switch (field)
					{
						case 1:
							if (wireType != WireFormatType.LengthDelimited)
								throw new ProtocolErrors.WrongWireTypeException(1, "VaultContents");
							// A second field 1 replaces the first instead of merging with it.
							VaultContents = reader.ReadMessage(new PlayerObjectList());
							break;
						default:
							reader.Skip(field, wireType);
							break;
					}
				}
			}
		}

		/// <summary>
		/// A purchase request: the provider name as field 1, purchase arguments as KeyValue entries
		/// in field 2, and the items as Msg_KeyValuePair entries in field 3.
		/// </summary>
		public class BuyItemInput : IMessage
		{
			private object cachedSizeId;
			private int cachedSize;
			public string Provider { get; set; }
			public List<KeyValue> Arguments { get; set; }
			public List<Msg_KeyValuePair> Items { get; set; }

			public void Serialize(MessageWriter writer, object sizeCacheId)
			{
				if (Provider != null)
				{
					writer.WriteTag(1, WireFormatType.LengthDelimited);
					writer.WriteString(Provider);
				}
				if (Arguments != null)
					foreach (KeyValue item in Arguments)
					{
						writer.WriteTag(2, WireFormatType.LengthDelimited);
						writer.WriteMessage(item, sizeCacheId);
					}
				if (Items != null)
					foreach (Msg_KeyValuePair item in Items)
					{
						writer.WriteTag(3, WireFormatType.LengthDelimited);
						writer.WriteMessage(item, sizeCacheId);
					}
			}

			public void Deserialize(MessageReader reader)
			{
				int field;
				WireFormatType wireType;
				while (reader.ReadHeader(out field, out wireType))
				{
					switch (field)
					{
						case 1:
							if (wireType != WireFormatType.LengthDelimited)
								throw new ProtocolErrors.WrongWireTypeException(1, "Provider");
							Provider = reader.ReadString();
							break;
						case 2:
							if (wireType != WireFormatType.LengthDelimited)
								throw new ProtocolErrors.WrongWireTypeException(2, "PurchaseArguments");
							if (Arguments == null)
								Arguments = new List<KeyValue>();
							Arguments.Add(reader.ReadMessage(new KeyValue()));
							break;
						case 3:
							if (wireType != WireFormatType.LengthDelimited)
								throw new ProtocolErrors.WrongWireTypeException(3, "Items");
							if (Items == null)
								Items = new List<Msg_KeyValuePair>();
							Items.Add(reader.ReadMessage(new Msg_KeyValuePair()));
							break;
						default:
							reader.Skip(field, wireType);
							break;
					}
				}
			}

			public int CalculateSize(object sizeCacheId)
			{
				if (cachedSizeId == sizeCacheId)
					return cachedSize;
				int size = 0;
				if (Provider != null)
					size += WireSize.GetTagSize(1) + WireSize.GetStringSize(Provider);
				if (Arguments != null)
					foreach (KeyValue item in Arguments)
						size += WireSize.GetTagSize(2) + WireSize.GetMessageSize(item, sizeCacheId);
				// Each item adds its tag, length prefix and nested size, so n items add n tags.
				if (Items != null)
					foreach (Msg_KeyValuePair item in Items)
						size += WireSize.GetTagSize(3) + WireSize.GetMessageSize(item, sizeCacheId);
				cachedSizeId = sizeCacheId;
				cachedSize = size;
				return size;
			}
		}

		/// <summary>
		/// The game id and the username or email for a password recovery, both length-delimited
		/// strings. A null one is left out.
		/// </summary>
		public class SimpleRecoverPasswordArgs : IMessage
		{
			private object cachedSizeId;
			private int cachedSize;
			public string GameId { get; set; }
			public string UsernameOrEmail { get; set; }

			public void Serialize(MessageWriter writer, object sizeCacheId)
			{
				if (GameId != null)
				{
					writer.WriteTag(1, WireFormatType.LengthDelimited);
					writer.WriteString(GameId);
				}
				if (UsernameOrEmail != null)
				{
					writer.WriteTag(2, WireFormatType.LengthDelimited);
					writer.WriteString(UsernameOrEmail);
				}
			}

			public void Deserialize(MessageReader reader)
			{
				int field;
				WireFormatType wireType;
				while (reader.ReadHeader(out field, out wireType))
				{
					switch (field)
					{
						case 1:
							if (wireType != WireFormatType.LengthDelimited)
								throw new ProtocolErrors.WrongWireTypeException(1, "GameId");
							GameId = reader.ReadString();
							break;
						case 2:
							if (wireType != WireFormatType.LengthDelimited)
								throw new ProtocolErrors.WrongWireTypeException(2, "UsernameOrEmail");
							UsernameOrEmail = reader.ReadString();
							break;
						default:
							reader.Skip(field, wireType);
							break;
					}
				}
			}

			public int CalculateSize(object sizeCacheId)
			{
				if (cachedSizeId == sizeCacheId)
					return cachedSize;
				int size = 0;
				if (GameId != null)
					size += WireSize.GetTagSize(1) + WireSize.GetStringSize(GameId);
				if (UsernameOrEmail != null)
					size += WireSize.GetTagSize(2) + WireSize.GetStringSize(UsernameOrEmail);
				cachedSizeId = sizeCacheId;
				cachedSize = size;
				return size;
			}
		}

		public abstract partial class SimpleConnectCaller<T>
		{
			/// <summary>
			/// The connect inputs are public fields. ClientInfo is a dictionary here, unlike the
			/// KeyValue list of the messages. Convert turns the service's answer into the caller's
			/// result type T.
			/// </summary>
			public ApiChannel Channel;
			private bool inUse;
			private Callback<T> onSuccess;
			public string GameId;
			public string UsernameOrEmail;
			public string Password;
			public List<string> PlayerInsightSegments;
			public string ClientAPI;
			public Dictionary<string, string> ClientInfo;

			public abstract T Convert(SimpleConnectResponse output);
		}

		public abstract partial class BuyItemCaller<T>
		{
			/// <summary>
			/// The purchase inputs as public fields, with PurchaseArguments as a dictionary and
			/// Items already in message form. Convert turns the service's answer into the caller's
			/// result type T.
			/// </summary>
			public ApiChannel Channel;
			private bool inUse;
			private Callback<T> onSuccess;
			public string Provider;
			public Dictionary<string, string> PurchaseArguments;
			public List<Msg_KeyValuePair> Items;

			public abstract T Convert(BuyItemOutputInfo output);
		}

		public partial class RegistrationError
		{
			internal PlayerIORegistrationError ToError()
			{
				// The numeric code is cast to ErrorCode, so 5 gives InvalidRegistrationData. The
				// complaint for each field is carried over unchanged.
				return new PlayerIORegistrationError((ErrorCode)ErrorCode, Message, UsernameError, passwordError, emailError, captchaError);
			}
		}
	}

	public static class KeyValueEntryConverter
	{
		/// <summary>
		/// Builds KeyValueEntry items through KeyValue.ToList, so a null dictionary gives an empty
		/// list.
		/// </summary>
		public static List<ApiChannel.KeyValueEntry> Convert(Dictionary<string, string> values)
		{
			return ApiChannel.KeyValue.ToList<ApiChannel.KeyValueEntry>(values);
		}
	}

	public static class Converter
	{
		/// <summary>
		/// Builds plain KeyValue items the same way, for messages such as ConnectArgs and
		/// BuyItemInput whose lists hold the base type.
		/// </summary>
		public static List<ApiChannel.KeyValue> Convert(Dictionary<string, string> values)
		{
			return ApiChannel.KeyValue.ToList<ApiChannel.KeyValue>(values);
		}
	}
}
