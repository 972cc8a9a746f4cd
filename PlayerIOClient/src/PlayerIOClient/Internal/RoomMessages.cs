/*
 * Defines the room request and response messages sent over ApiChannel, and the caller classes that
 * send them. Each message keeps its fields private. Serialize writes only fields that hold a
 * non-default value. Deserialize reads tagged fields back, checks their wire types and skips
 * unknown tags. CalculateSize reports the encoded length and caches it under a size-cache key
 * object. A caller copies its public fields into an args message, turns dictionaries into
 * KeyValueEntry lists through KeyValueEntryConverter, and passes the message to Channel.Call with
 * a fixed number; Call returns the converted output directly, while CallAsync sends it through a
 * private success method to the given callback.
 */
#pragma warning disable 1591
using System;
using System.Collections.Generic;

namespace PlayerIOClient.Internal
{
    public abstract partial class ApiChannel
    {
        public partial class ListRoomsOutput : PlayerIOClient.Internal.MPB.IProtoMessage
        {
            /// <summary>
            /// For each non-null room entry, adds the size of a field-1 tag and that entry's
            /// message size. sizeCacheId is passed down so the nested entries cache their sizes
            /// under the same key. The sum is then stored against sizeCacheId, and a later call
            /// with that same key object returns it without walking Rooms again, even if Rooms has
            /// changed since.
            /// </summary>
            public int CalculateSize(object sizeCacheId)
            {
                // Both operands are typed object, so == compares references: only the identical
                // key object hits the cache, and passing any other object forces a full recount.
                if (this.cachedSizeId == sizeCacheId) return cachedSize;
                int size = 0;
                // A null or empty list adds nothing and null elements are skipped, so an output
                // with no rooms has a size of zero.
                if (Rooms != null && Rooms.Count > 0)
                    foreach (PlayerIOClient.Internal.ApiChannel.RoomEntry listElem in Rooms)
                        if (listElem != null)
                        {
                            size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(1) +
                                PlayerIOClient.Internal.MPB.WireSize.GetMessageSize(listElem, sizeCacheId);
                        }
                // The key and size are stored only after the whole sum is done, so an exception
                // from a nested size call leaves the earlier cached pair in place.
                this.cachedSizeId = sizeCacheId;
                this.cachedSize = size;
                return size;
            }
        }
        /// <summary>
        /// One room in a listing, with id, room type, online user count and a repeated list of
        /// key/value room data entries on fields 1 to 4.
        /// </summary>
        public class RoomEntry : PlayerIOClient.Internal.MPB.IProtoMessage
        {
            /// <summary>
            /// Key object of the last CalculateSize call and the size computed for it; a later call
            /// with the same key object returns cachedSize without counting again.
            /// </summary>
            object cachedSizeId;
            int cachedSize;
            string id;
            string roomType;
            int onlineUsers;
            List<PlayerIOClient.Internal.ApiChannel.KeyValueEntry> roomData;
            public string Id { get { return id; } set { id = value; } }
            public string RoomType { get { return roomType; } set { roomType = value; } }
            public int OnlineUsers { get { return onlineUsers; } set { onlineUsers = value; } }
            public List<PlayerIOClient.Internal.ApiChannel.KeyValueEntry> RoomData { get { return roomData; } set { roomData = value; } }
            /// <summary>
            /// Writes fields in tag order 1 to 4, each as a tag and then its value. It leaves out
            /// null strings, a zero user count, null or empty lists and null list elements. These
            /// are the same conditions CalculateSize checks, so the counted size and the written
            /// bytes agree.
            /// </summary>
            public void Serialize(PlayerIOClient.Internal.MPB.MessageWriter writer, object sizeCacheId)
            {
                if (id != null)
                {
                    // Strings are written as length-delimited fields: a tag carrying that wire
                    // type, then WriteString.
                    writer.WriteTag(1, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
                    writer.WriteString(id);
                }
                if (roomType != null)
                {
                    writer.WriteTag(2, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
                    writer.WriteString(roomType);
                }
                // default(uint) is 0, and the int is compared with it after both are widened, so
                // this is a plain non-zero test; a negative count is still written.
                if (onlineUsers != default(uint))
                {
                    writer.WriteTag(3, PlayerIOClient.Internal.MPB.WireFormatType.Varint);
                    writer.WriteInt32(onlineUsers);
                }
                // Each non-null entry becomes its own tag-4 record, so the list goes out as
                // repeated fields and null entries do not appear in the output at all.
                if (roomData != null && roomData.Count > 0)
                    foreach (PlayerIOClient.Internal.ApiChannel.KeyValueEntry listElem in roomData)
                        if (listElem != null)
                        {
                            writer.WriteTag(4, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
                            // The outer sizeCacheId is passed to the nested write, so the entry is
                            // handled under the same cache key as the message that contains it.
                            writer.WriteMessage(listElem, sizeCacheId);
                        }
            }
            /// <summary>
            /// Reads headers until ReadHeader returns false and dispatches on the field number. A
            /// known field with the wrong wire type throws WrongWireTypeException with the field
            /// number and name. Unknown field numbers are skipped, so input with extra fields still
            /// parses. Nothing is cleared first: fields missing from the input keep the values the
            /// object already held, and a repeated scalar tag leaves the last value read.
            /// </summary>
            public void Deserialize(PlayerIOClient.Internal.MPB.MessageReader reader)
            {
                int tag;
                PlayerIOClient.Internal.MPB.WireFormatType type;
                // ReadHeader fills tag and type through out parameters. The loop ends only when it
                // returns false or when a case throws.
                while (reader.ReadHeader(out tag, out type))
                    switch (tag)
                    {
                        case 1:
                            // (uint)'\x0001' is the field number 1 written as a char literal; each
                            // case passes its own number the same way.
                            if (type == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
                                id = reader.ReadString();
                            else
                                throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException((uint)'\x0001', "Id");
                            break;
                        case 2:
                            if (type == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
                                roomType = reader.ReadString();
                            else
                                throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException((uint)'\x0002', "RoomType");
                            break;
                        case 3:
                            if (type == PlayerIOClient.Internal.MPB.WireFormatType.Varint)
                                onlineUsers = reader.ReadInt32();
                            else
                                throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException((uint)'\x0003', "OnlineUsers");
                            break;
                        case 4:
                            if (type == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
                            {
                                // The list is created when the first tag-4 record arrives, so a
                                // room with no data entries keeps roomData null rather than empty.
                                // Decoding into an object that already has a list appends to that
                                // list.
                                if (roomData == null)
                                    roomData = new List<PlayerIOClient.Internal.ApiChannel.KeyValueEntry>();
                                // Each record is read into a fresh KeyValueEntry and appended, so
                                // entries keep the order they had on the wire.
                                roomData.Add(reader.ReadMessage<PlayerIOClient.Internal.ApiChannel.KeyValueEntry>(new PlayerIOClient.Internal.ApiChannel.KeyValueEntry()));
                            }
                            else
                                throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException((uint)'\x0004', "RoomData");
                            break;
                        default:
                            // Skip receives the wire type so it can pass over the unknown field's
                            // payload, and the next ReadHeader starts at the following field.
                            reader.Skip(tag, type);
                            break;
                    }
            }
            /// <summary>
            /// Checks the same conditions as Serialize, field by field. Example: id set, roomType
            /// null, onlineUsers 0, and roomData with two entries, one of them null. The size is
            /// the tag-1 term plus GetStringSize(id), plus one tag-4 term with that entry's message
            /// size; roomType, the zero count and the null entry add nothing.
            /// </summary>
            public int CalculateSize(object sizeCacheId)
            {
                if (this.cachedSizeId == sizeCacheId) return cachedSize;
                int size = 0;
                if (id != null)
                    size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(1) +
                        PlayerIOClient.Internal.MPB.WireSize.GetStringSize(id);
                if (roomType != null)
                    size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(2) +
                        PlayerIOClient.Internal.MPB.WireSize.GetStringSize(roomType);
                // The same zero test as in Serialize. A field counted here but not written, or
                // written but not counted, would make the reported size differ from the bytes
                // written.
                if (onlineUsers != default(uint))
                    size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(3) +
                        PlayerIOClient.Internal.MPB.WireSize.GetInt32Size(onlineUsers);
                if (roomData != null && roomData.Count > 0)
                    foreach (PlayerIOClient.Internal.ApiChannel.KeyValueEntry listElem in roomData)
                        if (listElem != null)
                        {
                            size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(4) +
                                PlayerIOClient.Internal.MPB.WireSize.GetMessageSize(listElem, sizeCacheId);
                        }
                this.cachedSizeId = sizeCacheId;
                this.cachedSize = size;
                return size;
            }
        }
        /// <summary>
        /// Holds the query for a room listing in public fields and sends it through Channel.
        /// Subclasses supply Convert to turn the raw ListRoomsOutput into the result type T.
        /// Channel must be set before either call method, because both dereference it.
        /// </summary>
        public abstract class ListRoomsCaller<T>
        {
            public PlayerIOClient.Internal.ApiChannel Channel;
            /// <summary>
            /// CallAsync sets this and no code in this class clears it, so each instance serves at
            /// most one asynchronous call; Call does not check it.
            /// </summary>
            private bool inUse;
            /// <summary>
            /// The success callback saved by CallAsync, for success to invoke once the channel
            /// hands back the output.
            /// </summary>
            Callback<T> onSuccess;
            public string RoomType;
            public Dictionary<string, string> SearchCriteria;
            public int ResultLimit;
            public int ResultOffset;
            public bool OnlyDevRooms;
            /// <summary>
            /// Used on both paths: directly on the result of Call, and inside success for
            /// CallAsync.
            /// </summary>
            public abstract T Convert(PlayerIOClient.Internal.ApiChannel.ListRoomsOutput output);
            /// <summary>
            /// Builds a ListRoomsArgs from the current field values and sends it through the
            /// synchronous Channel.Call overload with the number 30. SearchCriteria is converted to
            /// KeyValueEntry items by KeyValueEntryConverter.Convert while the args are being
            /// built.
            /// </summary>
            public T Call()
            {
                // This overload takes no callbacks and returns the ListRoomsOutput, which Convert
                // maps to T before it is returned.
                return this.Convert(this.Channel.Call<PlayerIOClient.Internal.ApiChannel.ListRoomsArgs, PlayerIOClient.Internal.ApiChannel.ListRoomsOutput, PlayerIOClient.Internal.PlayerIOError>(30,
                    new PlayerIOClient.Internal.ApiChannel.ListRoomsArgs()
                    {
                        RoomType = this.RoomType,
                        SearchCriteria = KeyValueEntryConverter.Convert(this.SearchCriteria),
                        ResultLimit = this.ResultLimit,
                        ResultOffset = this.ResultOffset,
                        OnlyDevRooms = this.OnlyDevRooms
                    }));
            }
            /// <summary>
            /// Marks the caller as in use and stores onSuccess before starting the request, so
            /// success can find the callback whenever the channel calls it. The args and the number
            /// 30 are the same as in Call. onError goes straight to the channel, and nothing is
            /// returned here.
            /// </summary>
            public void CallAsync(
              Callback<T> onSuccess,
              Callback<PlayerIOClient.Internal.PlayerIOError> onError)
            {
                // A second CallAsync on the same instance throws before any request is sent,
                // because inUse stays true after the first call.
                if (this.inUse)
                    throw new Exception("Caller already in use");
                this.inUse = true;
                this.onSuccess = onSuccess;
                this.Channel.Call<PlayerIOClient.Internal.ApiChannel.ListRoomsArgs, PlayerIOClient.Internal.ApiChannel.ListRoomsOutput, PlayerIOClient.Internal.PlayerIOError>(30, new PlayerIOClient.Internal.ApiChannel.ListRoomsArgs()
                {
                    RoomType = this.RoomType,
                    SearchCriteria = KeyValueEntryConverter.Convert(this.SearchCriteria),
                    ResultLimit = this.ResultLimit,
                    ResultOffset = this.ResultOffset,
                    OnlyDevRooms = this.OnlyDevRooms
                }, new Callback<PlayerIOClient.Internal.ApiChannel.ListRoomsOutput>(this.success), onError);
            }
            /// <summary>
            /// Runs Convert before it checks onSuccess. Convert therefore runs, and any exception
            /// it throws surfaces, even when no success callback was given.
            /// </summary>
            private void success(PlayerIOClient.Internal.ApiChannel.ListRoomsOutput output)
            {
                T obj = this.Convert(output);
                if (this.onSuccess == null)
                    return;
                this.onSuccess(obj);
            }
        }
        /// <summary>
        /// Request to create or join a room, with room id, type, a visibility flag, room data and
        /// join data as repeated key/value entries, and a dev-room flag, on fields 1 to 6.
        /// </summary>
        public class CreateJoinRoomArgs : PlayerIOClient.Internal.MPB.IProtoMessage
        {
            object cachedSizeId;
            int cachedSize;
            string roomId;
            string roomType;
            bool visible;
            List<PlayerIOClient.Internal.ApiChannel.KeyValueEntry> roomData;
            List<PlayerIOClient.Internal.ApiChannel.KeyValueEntry> joinData;
            bool isDevRoom;
            public string RoomId { get { return roomId; } set { roomId = value; } }
            public string RoomType { get { return roomType; } set { roomType = value; } }
            public bool Visible { get { return visible; } set { visible = value; } }
            public List<PlayerIOClient.Internal.ApiChannel.KeyValueEntry> RoomData { get { return roomData; } set { roomData = value; } }
            public List<PlayerIOClient.Internal.ApiChannel.KeyValueEntry> JoinData { get { return joinData; } set { joinData = value; } }
            public bool IsDevRoom { get { return isDevRoom; } set { isDevRoom = value; } }
            /// <summary>
            /// Writes fields in tag order. False booleans, null strings, null or empty lists and
            /// null list elements are left out. A request with Visible and IsDevRoom both false
            /// therefore carries neither flag, and decoding it into a fresh object leaves both
            /// false.
            /// </summary>
            public void Serialize(PlayerIOClient.Internal.MPB.MessageWriter writer, object sizeCacheId)
            {
                if (roomId != null)
                {
                    writer.WriteTag(1, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
                    writer.WriteString(roomId);
                }
                if (roomType != null)
                {
                    writer.WriteTag(2, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
                    writer.WriteString(roomType);
                }
                // default(bool) is false, so only a true flag is written, as a varint through
                // WriteBool.
                if (visible != default(bool))
                {
                    writer.WriteTag(3, PlayerIOClient.Internal.MPB.WireFormatType.Varint);
                    writer.WriteBool(visible);
                }
                // RoomData goes out as repeated tag-4 records and JoinData as tag-5 records. Only
                // these field numbers keep the two lists apart, and Deserialize uses them to put
                // each entry back in the right list.
                if (roomData != null && roomData.Count > 0)
                    foreach (PlayerIOClient.Internal.ApiChannel.KeyValueEntry listElem in roomData)
                        if (listElem != null)
                        {
                            writer.WriteTag(4, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
                            writer.WriteMessage(listElem, sizeCacheId);
                        }
                if (joinData != null && joinData.Count > 0)
                    foreach (PlayerIOClient.Internal.ApiChannel.KeyValueEntry listElem in joinData)
                        if (listElem != null)
                        {
                            writer.WriteTag(5, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
                            writer.WriteMessage(listElem, sizeCacheId);
                        }
                if (isDevRoom != default(bool))
                {
                    writer.WriteTag(6, PlayerIOClient.Internal.MPB.WireFormatType.Varint);
                    writer.WriteBool(isDevRoom);
                }
            }
            /// <summary>
            /// Uses the same loop as the other messages. Tags 4 and 5 each append to their own
            /// list, created on first use. The two flags are read with ReadBool under the varint
            /// wire type, and unknown tags are skipped.
            /// </summary>
            public void Deserialize(PlayerIOClient.Internal.MPB.MessageReader reader)
            {
                int tag;
                PlayerIOClient.Internal.MPB.WireFormatType type;
                while (reader.ReadHeader(out tag, out type))
                    switch (tag)
                    {
                        case 1:
                            if (type == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
                                roomId = reader.ReadString();
                            else
                                throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException((uint)'\x0001', "RoomId");
                            break;
                        case 2:
                            if (type == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
                                roomType = reader.ReadString();
                            else
                                throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException((uint)'\x0002', "RoomType");
                            break;
                        case 3:
                            if (type == PlayerIOClient.Internal.MPB.WireFormatType.Varint)
                                visible = reader.ReadBool();
                            else
                                throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException((uint)'\x0003', "Visible");
                            break;
                        case 4:
                            if (type == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
                            {
                                if (roomData == null)
                                    roomData = new List<PlayerIOClient.Internal.ApiChannel.KeyValueEntry>();
                                roomData.Add(reader.ReadMessage<PlayerIOClient.Internal.ApiChannel.KeyValueEntry>(new PlayerIOClient.Internal.ApiChannel.KeyValueEntry()));
                            }
                            else
                                throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException((uint)'\x0004', "RoomData");
                            break;
                        case 5:
                            if (type == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
                            {
                                if (joinData == null)
                                    joinData = new List<PlayerIOClient.Internal.ApiChannel.KeyValueEntry>();
                                joinData.Add(reader.ReadMessage<PlayerIOClient.Internal.ApiChannel.KeyValueEntry>(new PlayerIOClient.Internal.ApiChannel.KeyValueEntry()));
                            }
                            else
                                throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException((uint)'\x0005', "JoinData");
                            break;
                        case 6:
                            if (type == PlayerIOClient.Internal.MPB.WireFormatType.Varint)
                                isDevRoom = reader.ReadBool();
                            else
                                throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException((uint)'\x0006', "IsDevRoom");
                            break;
                        default:
                            reader.Skip(tag, type);
                            break;
                    }
            }
            /// <summary>
            /// Adds the tag size and value size for each field Serialize would write, using the
            /// same skip rules, then caches the sum under sizeCacheId. Example: with only roomType
            /// set and Visible true, the size is the tag-2 term plus GetStringSize(roomType), plus
            /// the tag-3 term plus GetBoolSize(true); every other field adds zero.
            /// </summary>
            public int CalculateSize(object sizeCacheId)
            {
                if (this.cachedSizeId == sizeCacheId) return cachedSize;
                int size = 0;
                if (roomId != null)
                    size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(1) +
                        PlayerIOClient.Internal.MPB.WireSize.GetStringSize(roomId);
                if (roomType != null)
                    size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(2) +
                        PlayerIOClient.Internal.MPB.WireSize.GetStringSize(roomType);
                if (visible != default(bool))
                    size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(3) +
                        PlayerIOClient.Internal.MPB.WireSize.GetBoolSize(visible);
                if (roomData != null && roomData.Count > 0)
                    foreach (PlayerIOClient.Internal.ApiChannel.KeyValueEntry listElem in roomData)
                        if (listElem != null)
                        {
                            size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(4) +
                                PlayerIOClient.Internal.MPB.WireSize.GetMessageSize(listElem, sizeCacheId);
                        }
                if (joinData != null && joinData.Count > 0)
                    foreach (PlayerIOClient.Internal.ApiChannel.KeyValueEntry listElem in joinData)
                        if (listElem != null)
                        {
                            size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(5) +
                                PlayerIOClient.Internal.MPB.WireSize.GetMessageSize(listElem, sizeCacheId);
                        }
                if (isDevRoom != default(bool))
                    size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(6) +
                        PlayerIOClient.Internal.MPB.WireSize.GetBoolSize(isDevRoom);
                this.cachedSizeId = sizeCacheId;
                this.cachedSize = size;
                return size;
            }
        }
        /// <summary>
        /// Response to a create-or-join request, with room id, join key and a repeated list of
        /// ServerEndpoint entries on fields 1 to 3.
        /// </summary>
        public class CreateJoinRoomOutput : PlayerIOClient.Internal.MPB.IProtoMessage
        {
            object cachedSizeId;
            int cachedSize;
            string roomId;
            string joinKey;
            List<PlayerIOClient.Internal.ApiChannel.ServerEndpoint> endpoints;
            public string RoomId { get { return roomId; } set { roomId = value; } }
            public string JoinKey { get { return joinKey; } set { joinKey = value; } }
            public List<PlayerIOClient.Internal.ApiChannel.ServerEndpoint> Endpoints { get { return endpoints; } set { endpoints = value; } }
            public void Serialize(PlayerIOClient.Internal.MPB.MessageWriter writer, object sizeCacheId)
            {
                if (roomId != null)
                {
                    writer.WriteTag(1, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
                    writer.WriteString(roomId);
                }
                if (joinKey != null)
                {
                    writer.WriteTag(2, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
                    writer.WriteString(joinKey);
                }
                // Each non-null endpoint is written as its own tag-3 message. A null list and an
                // empty list both encode to nothing, so a reader cannot tell them apart.
                if (endpoints != null && endpoints.Count > 0)
                    foreach (PlayerIOClient.Internal.ApiChannel.ServerEndpoint listElem in endpoints)
                        if (listElem != null)
                        {
                            writer.WriteTag(3, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
                            writer.WriteMessage(listElem, sizeCacheId);
                        }
            }
            public void Deserialize(PlayerIOClient.Internal.MPB.MessageReader reader)
            {
                int tag;
                PlayerIOClient.Internal.MPB.WireFormatType type;
                while (reader.ReadHeader(out tag, out type))
                    switch (tag)
                    {
                        case 1:
                            if (type == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
                                roomId = reader.ReadString();
                            else
                                throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException((uint)'\x0001', "RoomId");
                            break;
                        case 2:
                            if (type == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
                                joinKey = reader.ReadString();
                            else
                                throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException((uint)'\x0002', "JoinKey");
                            break;
                        case 3:
                            if (type == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
                            {
                                // endpoints stays null when the response has no tag-3 records, so
                                // code that reads Endpoints must allow for null as well as an
                                // empty list.
                                if (endpoints == null)
                                    endpoints = new List<PlayerIOClient.Internal.ApiChannel.ServerEndpoint>();
                                endpoints.Add(reader.ReadMessage<PlayerIOClient.Internal.ApiChannel.ServerEndpoint>(new PlayerIOClient.Internal.ApiChannel.ServerEndpoint()));
                            }
                            else
                                throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException((uint)'\x0003', "Endpoints");
                            break;
                        default:
                            reader.Skip(tag, type);
                            break;
                    }
            }
            /// <summary>
            /// Counts the same three fields Serialize writes, under the same null and empty checks,
            /// and returns the cached size when given the same key object again.
            /// </summary>
            public int CalculateSize(object sizeCacheId)
            {
                if (this.cachedSizeId == sizeCacheId) return cachedSize;
                int size = 0;
                if (roomId != null)
                    size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(1) +
                        PlayerIOClient.Internal.MPB.WireSize.GetStringSize(roomId);
                if (joinKey != null)
                    size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(2) +
                        PlayerIOClient.Internal.MPB.WireSize.GetStringSize(joinKey);
                if (endpoints != null && endpoints.Count > 0)
                    foreach (PlayerIOClient.Internal.ApiChannel.ServerEndpoint listElem in endpoints)
                        if (listElem != null)
                        {
                            size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(3) +
                                PlayerIOClient.Internal.MPB.WireSize.GetMessageSize(listElem, sizeCacheId);
                        }
                this.cachedSizeId = sizeCacheId;
                this.cachedSize = size;
                return size;
            }
        }
        /// <summary>
        /// Follows the same pattern as ListRoomsCaller but uses the number 27 and a
        /// CreateJoinRoomArgs built from the fields below. Subclasses map CreateJoinRoomOutput to T
        /// through Convert.
        /// </summary>
        public abstract class CreateJoinRoomCaller<T>
        {
            public PlayerIOClient.Internal.ApiChannel Channel;
            private bool inUse;
            Callback<T> onSuccess;
            public string RoomId;
            public string RoomType;
            public bool Visible;
            /// <summary>
            /// Both dictionaries pass through KeyValueEntryConverter.Convert when a call is made,
            /// and become the tag-4 and tag-5 lists of the args message.
            /// </summary>
            public Dictionary<string, string> RoomData;
            public Dictionary<string, string> JoinData;
            public bool IsDevRoom;
            public abstract T Convert(PlayerIOClient.Internal.ApiChannel.CreateJoinRoomOutput output);
            /// <summary>
            /// The synchronous path: builds the args, sends them with 27 and returns Convert of the
            /// output. It does not check or set inUse.
            /// </summary>
            public T Call()
            {
                return this.Convert(this.Channel.Call<PlayerIOClient.Internal.ApiChannel.CreateJoinRoomArgs, PlayerIOClient.Internal.ApiChannel.CreateJoinRoomOutput, PlayerIOClient.Internal.PlayerIOError>(27,
                    new PlayerIOClient.Internal.ApiChannel.CreateJoinRoomArgs()
                    {
                        RoomId = this.RoomId,
                        RoomType = this.RoomType,
                        Visible = this.Visible,
                        RoomData = KeyValueEntryConverter.Convert(this.RoomData),
                        JoinData = KeyValueEntryConverter.Convert(this.JoinData),
                        IsDevRoom = this.IsDevRoom
                    }));
            }
            /// <summary>
            /// Guarded by inUse like the other callers: the first call sets it and stores
            /// onSuccess, and any later CallAsync on this instance throws. The request matches the
            /// one in Call, and success is registered with the channel as its success callback.
            /// </summary>
            public void CallAsync(
              Callback<T> onSuccess,
              Callback<PlayerIOClient.Internal.PlayerIOError> onError)
            {
                if (this.inUse)
                    throw new Exception("Caller already in use");
                this.inUse = true;
                this.onSuccess = onSuccess;
                this.Channel.Call<PlayerIOClient.Internal.ApiChannel.CreateJoinRoomArgs, PlayerIOClient.Internal.ApiChannel.CreateJoinRoomOutput, PlayerIOClient.Internal.PlayerIOError>(27, new PlayerIOClient.Internal.ApiChannel.CreateJoinRoomArgs()
                {
                    RoomId = this.RoomId,
                    RoomType = this.RoomType,
                    Visible = this.Visible,
                    RoomData = KeyValueEntryConverter.Convert(this.RoomData),
                    JoinData = KeyValueEntryConverter.Convert(this.JoinData),
                    IsDevRoom = this.IsDevRoom
                }, new Callback<PlayerIOClient.Internal.ApiChannel.CreateJoinRoomOutput>(this.success), onError);
            }
            /// <summary>
            /// Convert runs first; when onSuccess is null its result is dropped.
            /// </summary>
            private void success(PlayerIOClient.Internal.ApiChannel.CreateJoinRoomOutput output)
            {
                T obj = this.Convert(output);
                if (this.onSuccess == null)
                    return;
                this.onSuccess(obj);
            }
        }
        /// <summary>
        /// Update request for an existing room, with an extended room id, visibility carried as an
        /// int rather than a bool, and room data entries, on fields 1 to 3.
        /// </summary>
        public class UpdateRoomArgs : PlayerIOClient.Internal.MPB.IProtoMessage
        {
            object cachedSizeId;
            int cachedSize;
            string extendedRoomId;
            /// <summary>
            /// An int, written as a varint int32. A value of 0 is never sent, so a reader cannot
            /// tell 0 from a missing field.
            /// </summary>
            int visible;
            List<PlayerIOClient.Internal.ApiChannel.KeyValueEntry> roomData;
            public string ExtendedRoomId { get { return extendedRoomId; } set { extendedRoomId = value; } }
            public int Visible { get { return visible; } set { visible = value; } }
            public List<PlayerIOClient.Internal.ApiChannel.KeyValueEntry> RoomData { get { return roomData; } set { roomData = value; } }
            public void Serialize(PlayerIOClient.Internal.MPB.MessageWriter writer, object sizeCacheId)
            {
                if (extendedRoomId != null)
                {
                    writer.WriteTag(1, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
                    writer.WriteString(extendedRoomId);
                }
                // The same zero test as in RoomEntry: any non-zero value, negative ones included,
                // is written.
                if (visible != default(uint))
                {
                    writer.WriteTag(2, PlayerIOClient.Internal.MPB.WireFormatType.Varint);
                    writer.WriteInt32(visible);
                }
                // Here room data entries are written as repeated tag-3 records, not tag 4 as in
                // CreateJoinRoomArgs, because each message numbers its own fields.
                if (roomData != null && roomData.Count > 0)
                    foreach (PlayerIOClient.Internal.ApiChannel.KeyValueEntry listElem in roomData)
                        if (listElem != null)
                        {
                            writer.WriteTag(3, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
                            writer.WriteMessage(listElem, sizeCacheId);
                        }
            }
            /// <summary>
            /// Reads fields 1 to 3 with wire-type checks. The room data list is created on first
            /// use, and unknown tags are skipped.
            /// </summary>
            public void Deserialize(PlayerIOClient.Internal.MPB.MessageReader reader)
            {
                int tag;
                PlayerIOClient.Internal.MPB.WireFormatType type;
                while (reader.ReadHeader(out tag, out type))
                    switch (tag)
                    {
                        case 1:
                            if (type == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
                                extendedRoomId = reader.ReadString();
                            else
                                throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException((uint)'\x0001', "ExtendedRoomId");
                            break;
                        case 2:
                            if (type == PlayerIOClient.Internal.MPB.WireFormatType.Varint)
                                visible = reader.ReadInt32();
                            else
                                throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException((uint)'\x0002', "Visible");
                            break;
                        case 3:
                            if (type == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
                            {
                                if (roomData == null)
                                    roomData = new List<PlayerIOClient.Internal.ApiChannel.KeyValueEntry>();
                                roomData.Add(reader.ReadMessage<PlayerIOClient.Internal.ApiChannel.KeyValueEntry>(new PlayerIOClient.Internal.ApiChannel.KeyValueEntry()));
                            }
                            else
                                throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException((uint)'\x0003', "RoomData");
                            break;
                        default:
                            reader.Skip(tag, type);
                            break;
                    }
            }
            /// <summary>
            /// Example: ExtendedRoomId set, Visible 0 and a RoomData list of three non-null
            /// entries. The size is the tag-1 term plus GetStringSize(extendedRoomId), no Visible
            /// term, and three tag-3 terms, each with its entry's message size.
            /// </summary>
            public int CalculateSize(object sizeCacheId)
            {
                if (this.cachedSizeId == sizeCacheId) return cachedSize;
                int size = 0;
                if (extendedRoomId != null)
                    size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(1) +
                        PlayerIOClient.Internal.MPB.WireSize.GetStringSize(extendedRoomId);
                if (visible != default(uint))
                    size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(2) +
                        PlayerIOClient.Internal.MPB.WireSize.GetInt32Size(visible);
                if (roomData != null && roomData.Count > 0)
                    foreach (PlayerIOClient.Internal.ApiChannel.KeyValueEntry listElem in roomData)
                        if (listElem != null)
                        {
                            size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(3) +
                                PlayerIOClient.Internal.MPB.WireSize.GetMessageSize(listElem, sizeCacheId);
                        }
                this.cachedSizeId = sizeCacheId;
                this.cachedSize = size;
                return size;
            }
        }
        /// <summary>
        /// A response with no fields: Serialize writes nothing, Deserialize reads and discards
        /// every field it finds, and the size is always zero.
        /// </summary>
        public class UpdateRoomOutput : PlayerIOClient.Internal.MPB.IProtoMessage
        {
            object cachedSizeId;
            int cachedSize;
            public void Serialize(PlayerIOClient.Internal.MPB.MessageWriter writer, object sizeCacheId)
            {
            }
            public void Deserialize(PlayerIOClient.Internal.MPB.MessageReader reader)
            {
                int tag;
                PlayerIOClient.Internal.MPB.WireFormatType type;
                // Each header is passed to Skip, so whatever the response carries is consumed and
                // ignored.
                while (reader.ReadHeader(out tag, out type))
                {
                    reader.Skip(tag, type);
                }
            }
            /// <summary>
            /// Always returns 0, but still stores the key and size in the same way as the other
            /// messages.
            /// </summary>
            public int CalculateSize(object sizeCacheId)
            {
                if (this.cachedSizeId == sizeCacheId) return cachedSize;
                int size = 0;
                this.cachedSizeId = sizeCacheId;
                this.cachedSize = size;
                return size;
            }
        }
        /// <summary>
        /// A non-generic caller for the number 53. It has no Convert, Call returns nothing, and the
        /// async success callback takes no arguments, because UpdateRoomOutput carries no data.
        /// </summary>
        public class UpdateRoomCaller
        {
            public PlayerIOClient.Internal.ApiChannel Channel;
            private bool inUse;
            /// <summary>
            /// The parameterless callback that CallAsync stores and success invokes.
            /// </summary>
            Callback onSuccess;
            public string ExtendedRoomId;
            public int Visible;
            public Dictionary<string, string> RoomData;
            /// <summary>
            /// Sends the update synchronously and discards the returned UpdateRoomOutput. It does
            /// not check or set inUse.
            /// </summary>
            public void Call()
            {
                this.Channel.Call<PlayerIOClient.Internal.ApiChannel.UpdateRoomArgs, PlayerIOClient.Internal.ApiChannel.UpdateRoomOutput, PlayerIOClient.Internal.PlayerIOError>(53,
                    new PlayerIOClient.Internal.ApiChannel.UpdateRoomArgs()
                    {
                        ExtendedRoomId = this.ExtendedRoomId,
                        Visible = this.Visible,
                        RoomData = KeyValueEntryConverter.Convert(this.RoomData)
                    });
            }
            /// <summary>
            /// Builds the same args as Call one step at a time, after the inUse check and after
            /// storing onSuccess. A second CallAsync on this instance throws.
            /// </summary>
            public void CallAsync(
              Callback onSuccess,
              Callback<PlayerIOClient.Internal.PlayerIOError> onError)
            {
                if (this.inUse)
                    throw new Exception("Caller already in use");
                this.inUse = true;
                this.onSuccess = onSuccess;
                int index = 53;
                PlayerIOClient.Internal.ApiChannel.UpdateRoomArgs data = new PlayerIOClient.Internal.ApiChannel.UpdateRoomArgs();
                data.ExtendedRoomId = this.ExtendedRoomId;
                data.Visible = this.Visible;
                // RoomData goes through KeyValueEntryConverter.Convert before it is set on the
                // args, as in the other callers.
                data.RoomData = KeyValueEntryConverter.Convert(this.RoomData);
                this.Channel.Call<PlayerIOClient.Internal.ApiChannel.UpdateRoomArgs, PlayerIOClient.Internal.ApiChannel.UpdateRoomOutput, PlayerIOClient.Internal.PlayerIOError>(index, data, new Callback<PlayerIOClient.Internal.ApiChannel.UpdateRoomOutput>(this.success), onError);
            }
            /// <summary>
            /// Ignores the output, so only the fact that the call succeeded reaches onSuccess.
            /// Nothing happens when onSuccess is null.
            /// </summary>
            private void success(PlayerIOClient.Internal.ApiChannel.UpdateRoomOutput output)
            {
                if (this.onSuccess == null)
                    return;
                this.onSuccess();
            }
        }
        public partial class RoomStatusUpdate : PlayerIOClient.Internal.MPB.IProtoMessage
        {
            object cachedSizeId;
            int cachedSize;
            /// <summary>
            /// A room status change: extended room id, a new player count and a closed flag, on
            /// fields 1 to 3.
            /// </summary>
            string extendedRoomId;
            int newPlayerCount;
            bool closed;
            public string ExtendedRoomId { get { return extendedRoomId; } set { extendedRoomId = value; } }
            public int NewPlayerCount { get { return newPlayerCount; } set { newPlayerCount = value; } }
            public bool Closed { get { return closed; } set { closed = value; } }
            /// <summary>
            /// Writes the id, then a non-zero player count as a varint int32, then the closed flag
            /// only when it is true. A status with count 0 and closed false carries just the id.
            /// </summary>
            public void Serialize(PlayerIOClient.Internal.MPB.MessageWriter writer, object sizeCacheId)
            {
                if (extendedRoomId != null)
                {
                    writer.WriteTag(1, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
                    writer.WriteString(extendedRoomId);
                }
                // default(uint) is 0, so a count that drops to zero is not written. A reader then
                // keeps whatever count it already held.
                if (newPlayerCount != default(uint))
                {
                    writer.WriteTag(2, PlayerIOClient.Internal.MPB.WireFormatType.Varint);
                    writer.WriteInt32(newPlayerCount);
                }
                if (closed != default(bool))
                {
                    writer.WriteTag(3, PlayerIOClient.Internal.MPB.WireFormatType.Varint);
                    writer.WriteBool(closed);
                }
            }
            /// <summary>
            /// Reads fields 1 to 3 with wire-type checks and skips unknown tags. Fields missing
            /// from the input keep their current values, so decoding into a fresh instance is what
            /// gives null, zero and false for them.
            /// </summary>
            public void Deserialize(PlayerIOClient.Internal.MPB.MessageReader reader)
            {
                int tag;
                PlayerIOClient.Internal.MPB.WireFormatType type;
                while (reader.ReadHeader(out tag, out type))
                    switch (tag)
                    {
                        case 1:
                            if (type == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
                                extendedRoomId = reader.ReadString();
                            else
                                throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException((uint)'\x0001', "ExtendedRoomId");
                            break;
                        case 2:
                            if (type == PlayerIOClient.Internal.MPB.WireFormatType.Varint)
                                newPlayerCount = reader.ReadInt32();
                            else
                                throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException((uint)'\x0002', "NewPlayerCount");
                            break;
                        case 3:
                            if (type == PlayerIOClient.Internal.MPB.WireFormatType.Varint)
                                closed = reader.ReadBool();
                            else
                                throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException((uint)'\x0003', "Closed");
                            break;
                        default:
                            reader.Skip(tag, type);
                            break;
                    }
            }
        }
    }
}
#pragma warning restore 1591
