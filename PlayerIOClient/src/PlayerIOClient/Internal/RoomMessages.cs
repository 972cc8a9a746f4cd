#pragma warning disable 1591
using System;
using System.Collections.Generic;

namespace PlayerIOClient.Internal
{
    public abstract partial class ApiChannel
    {
        public partial class identifier165 : PlayerIOClient.Internal.MPB.IProtoMessage
        {
            public int CalculateSize(object sizeCacheId)
            {
                if (this.cachedSizeId == sizeCacheId) return cachedSize;
                int size = 0;
                if (identifier166 != null && identifier166.Count > 0)
                    foreach (PlayerIOClient.Internal.ApiChannel.identifier167 listElem in identifier166)
                        if (listElem != null)
                        {
                            size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(1) +
                                PlayerIOClient.Internal.MPB.WireSize.GetMessageSize(listElem, sizeCacheId);
                        }
                this.cachedSizeId = sizeCacheId;
                this.cachedSize = size;
                return size;
            }
        }
        public class identifier167 : PlayerIOClient.Internal.MPB.IProtoMessage
        {
            object cachedSizeId;
            int cachedSize;
            string id;
            string roomType;
            int onlineUsers;
            List<PlayerIOClient.Internal.ApiChannel.KeyValueEntry> roomData;
            public string identifier168 { get { return id; } set { id = value; } }
            public string identifier169 { get { return roomType; } set { roomType = value; } }
            public int identifier170 { get { return onlineUsers; } set { onlineUsers = value; } }
            public List<PlayerIOClient.Internal.ApiChannel.KeyValueEntry> identifier171 { get { return roomData; } set { roomData = value; } }
            public void Serialize(PlayerIOClient.Internal.MPB.MessageWriter writer, object sizeCacheId)
            {
                if (id != null)
                {
                    writer.WriteTag(1, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
                    writer.WriteString(id);
                }
                if (roomType != null)
                {
                    writer.WriteTag(2, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
                    writer.WriteString(roomType);
                }
                if (onlineUsers != default(uint))
                {
                    writer.WriteTag(3, PlayerIOClient.Internal.MPB.WireFormatType.Varint);
                    writer.WriteInt32(onlineUsers);
                }
                if (roomData != null && roomData.Count > 0)
                    foreach (PlayerIOClient.Internal.ApiChannel.KeyValueEntry listElem in roomData)
                        if (listElem != null)
                        {
                            writer.WriteTag(4, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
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
                                if (roomData == null)
                                    roomData = new List<PlayerIOClient.Internal.ApiChannel.KeyValueEntry>();
                                roomData.Add(reader.ReadMessage<PlayerIOClient.Internal.ApiChannel.KeyValueEntry>(new PlayerIOClient.Internal.ApiChannel.KeyValueEntry()));
                            }
                            else
                                throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException((uint)'\x0004', "RoomData");
                            break;
                        default:
                            reader.Skip(tag, type);
                            break;
                    }
            }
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
        public abstract class identifier172<T>
        {
            public PlayerIOClient.Internal.ApiChannel Channel;
            private bool inUse;
            Callback<T> onSuccess;
            public string RoomType;
            public Dictionary<string, string> SearchCriteria;
            public int ResultLimit;
            public int ResultOffset;
            public bool OnlyDevRooms;
            public abstract T Convert(PlayerIOClient.Internal.ApiChannel.identifier165 output);
            public T Call()
            {
                return this.Convert(this.Channel.Call<PlayerIOClient.Internal.ApiChannel.identifier159, PlayerIOClient.Internal.ApiChannel.identifier165, PlayerIOClient.Internal.PlayerIOError>(30,
                    new PlayerIOClient.Internal.ApiChannel.identifier159()
                    {
                        identifier160 = this.RoomType,
                        identifier161 = KeyValueEntryConverter.Convert(this.SearchCriteria),
                        identifier162 = this.ResultLimit,
                        identifier163 = this.ResultOffset,
                        identifier164 = this.OnlyDevRooms
                    }));
            }
            public void CallAsync(
              Callback<T> onSuccess,
              Callback<PlayerIOClient.Internal.PlayerIOError> onError)
            {
                if (this.inUse)
                    throw new Exception("Caller already in use");
                this.inUse = true;
                this.onSuccess = onSuccess;
                this.Channel.Call<PlayerIOClient.Internal.ApiChannel.identifier159, PlayerIOClient.Internal.ApiChannel.identifier165, PlayerIOClient.Internal.PlayerIOError>(30, new PlayerIOClient.Internal.ApiChannel.identifier159()
                {
                    identifier160 = this.RoomType,
                    identifier161 = KeyValueEntryConverter.Convert(this.SearchCriteria),
                    identifier162 = this.ResultLimit,
                    identifier163 = this.ResultOffset,
                    identifier164 = this.OnlyDevRooms
                }, new Callback<PlayerIOClient.Internal.ApiChannel.identifier165>(this.success), onError);
            }
            private void success(PlayerIOClient.Internal.ApiChannel.identifier165 output)
            {
                T obj = this.Convert(output);
                if (this.onSuccess == null)
                    return;
                this.onSuccess(obj);
            }
        }
        public class identifier173 : PlayerIOClient.Internal.MPB.IProtoMessage
        {
            object cachedSizeId;
            int cachedSize;
            string roomId;
            string roomType;
            bool visible;
            List<PlayerIOClient.Internal.ApiChannel.KeyValueEntry> roomData;
            List<PlayerIOClient.Internal.ApiChannel.KeyValueEntry> joinData;
            bool isDevRoom;
            public string identifier174 { get { return roomId; } set { roomId = value; } }
            public string identifier175 { get { return roomType; } set { roomType = value; } }
            public bool identifier176 { get { return visible; } set { visible = value; } }
            public List<PlayerIOClient.Internal.ApiChannel.KeyValueEntry> identifier177 { get { return roomData; } set { roomData = value; } }
            public List<PlayerIOClient.Internal.ApiChannel.KeyValueEntry> identifier178 { get { return joinData; } set { joinData = value; } }
            public bool identifier179 { get { return isDevRoom; } set { isDevRoom = value; } }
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
                if (visible != default(bool))
                {
                    writer.WriteTag(3, PlayerIOClient.Internal.MPB.WireFormatType.Varint);
                    writer.WriteBool(visible);
                }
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
        public class identifier180 : PlayerIOClient.Internal.MPB.IProtoMessage
        {
            object cachedSizeId;
            int cachedSize;
            string roomId;
            string joinKey;
            List<PlayerIOClient.Internal.ApiChannel.identifier155> endpoints;
            public string identifier181 { get { return roomId; } set { roomId = value; } }
            public string identifier182 { get { return joinKey; } set { joinKey = value; } }
            public List<PlayerIOClient.Internal.ApiChannel.identifier155> identifier183 { get { return endpoints; } set { endpoints = value; } }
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
                if (endpoints != null && endpoints.Count > 0)
                    foreach (PlayerIOClient.Internal.ApiChannel.identifier155 listElem in endpoints)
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
                                if (endpoints == null)
                                    endpoints = new List<PlayerIOClient.Internal.ApiChannel.identifier155>();
                                endpoints.Add(reader.ReadMessage<PlayerIOClient.Internal.ApiChannel.identifier155>(new PlayerIOClient.Internal.ApiChannel.identifier155()));
                            }
                            else
                                throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException((uint)'\x0003', "Endpoints");
                            break;
                        default:
                            reader.Skip(tag, type);
                            break;
                    }
            }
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
                    foreach (PlayerIOClient.Internal.ApiChannel.identifier155 listElem in endpoints)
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
        public abstract class identifier184<T>
        {
            public PlayerIOClient.Internal.ApiChannel Channel;
            private bool inUse;
            Callback<T> onSuccess;
            public string RoomId;
            public string RoomType;
            public bool Visible;
            public Dictionary<string, string> RoomData;
            public Dictionary<string, string> JoinData;
            public bool IsDevRoom;
            public abstract T Convert(PlayerIOClient.Internal.ApiChannel.identifier180 output);
            public T Call()
            {
                return this.Convert(this.Channel.Call<PlayerIOClient.Internal.ApiChannel.identifier173, PlayerIOClient.Internal.ApiChannel.identifier180, PlayerIOClient.Internal.PlayerIOError>(27,
                    new PlayerIOClient.Internal.ApiChannel.identifier173()
                    {
                        identifier174 = this.RoomId,
                        identifier175 = this.RoomType,
                        identifier176 = this.Visible,
                        identifier177 = KeyValueEntryConverter.Convert(this.RoomData),
                        identifier178 = KeyValueEntryConverter.Convert(this.JoinData),
                        identifier179 = this.IsDevRoom
                    }));
            }
            public void CallAsync(
              Callback<T> onSuccess,
              Callback<PlayerIOClient.Internal.PlayerIOError> onError)
            {
                if (this.inUse)
                    throw new Exception("Caller already in use");
                this.inUse = true;
                this.onSuccess = onSuccess;
                this.Channel.Call<PlayerIOClient.Internal.ApiChannel.identifier173, PlayerIOClient.Internal.ApiChannel.identifier180, PlayerIOClient.Internal.PlayerIOError>(27, new PlayerIOClient.Internal.ApiChannel.identifier173()
                {
                    identifier174 = this.RoomId,
                    identifier175 = this.RoomType,
                    identifier176 = this.Visible,
                    identifier177 = KeyValueEntryConverter.Convert(this.RoomData),
                    identifier178 = KeyValueEntryConverter.Convert(this.JoinData),
                    identifier179 = this.IsDevRoom
                }, new Callback<PlayerIOClient.Internal.ApiChannel.identifier180>(this.success), onError);
            }
            private void success(PlayerIOClient.Internal.ApiChannel.identifier180 output)
            {
                T obj = this.Convert(output);
                if (this.onSuccess == null)
                    return;
                this.onSuccess(obj);
            }
        }
        public class identifier185 : PlayerIOClient.Internal.MPB.IProtoMessage
        {
            object cachedSizeId;
            int cachedSize;
            string extendedRoomId;
            int visible;
            List<PlayerIOClient.Internal.ApiChannel.KeyValueEntry> roomData;
            public string identifier186 { get { return extendedRoomId; } set { extendedRoomId = value; } }
            public int identifier187 { get { return visible; } set { visible = value; } }
            public List<PlayerIOClient.Internal.ApiChannel.KeyValueEntry> identifier188 { get { return roomData; } set { roomData = value; } }
            public void Serialize(PlayerIOClient.Internal.MPB.MessageWriter writer, object sizeCacheId)
            {
                if (extendedRoomId != null)
                {
                    writer.WriteTag(1, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
                    writer.WriteString(extendedRoomId);
                }
                if (visible != default(uint))
                {
                    writer.WriteTag(2, PlayerIOClient.Internal.MPB.WireFormatType.Varint);
                    writer.WriteInt32(visible);
                }
                if (roomData != null && roomData.Count > 0)
                    foreach (PlayerIOClient.Internal.ApiChannel.KeyValueEntry listElem in roomData)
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
        public class identifier189 : PlayerIOClient.Internal.MPB.IProtoMessage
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
                while (reader.ReadHeader(out tag, out type))
                {
                    reader.Skip(tag, type);
                }
            }
            public int CalculateSize(object sizeCacheId)
            {
                if (this.cachedSizeId == sizeCacheId) return cachedSize;
                int size = 0;
                this.cachedSizeId = sizeCacheId;
                this.cachedSize = size;
                return size;
            }
        }
        public class identifier190
        {
            public PlayerIOClient.Internal.ApiChannel Channel;
            private bool inUse;
            Callback onSuccess;
            public string ExtendedRoomId;
            public int Visible;
            public Dictionary<string, string> RoomData;
            public void Call()
            {
                this.Channel.Call<PlayerIOClient.Internal.ApiChannel.identifier185, PlayerIOClient.Internal.ApiChannel.identifier189, PlayerIOClient.Internal.PlayerIOError>(53,
                    new PlayerIOClient.Internal.ApiChannel.identifier185()
                    {
                        identifier186 = this.ExtendedRoomId,
                        identifier187 = this.Visible,
                        identifier188 = KeyValueEntryConverter.Convert(this.RoomData)
                    });
            }
            public void CallAsync(
              Callback onSuccess,
              Callback<PlayerIOClient.Internal.PlayerIOError> onError)
            {
                if (this.inUse)
                    throw new Exception("Caller already in use");
                this.inUse = true;
                this.onSuccess = onSuccess;
                int index = 53;
                PlayerIOClient.Internal.ApiChannel.identifier185 data = new PlayerIOClient.Internal.ApiChannel.identifier185();
                data.identifier186 = this.ExtendedRoomId;
                data.identifier187 = this.Visible;
                data.identifier188 = KeyValueEntryConverter.Convert(this.RoomData);
                this.Channel.Call<PlayerIOClient.Internal.ApiChannel.identifier185, PlayerIOClient.Internal.ApiChannel.identifier189, PlayerIOClient.Internal.PlayerIOError>(index, data, new Callback<PlayerIOClient.Internal.ApiChannel.identifier189>(this.success), onError);
            }
            private void success(PlayerIOClient.Internal.ApiChannel.identifier189 output)
            {
                if (this.onSuccess == null)
                    return;
                this.onSuccess();
            }
        }
        public partial class identifier191 : PlayerIOClient.Internal.MPB.IProtoMessage
        {
            object cachedSizeId;
            int cachedSize;
            string extendedRoomId;
            int newPlayerCount;
            bool closed;
            public string identifier192 { get { return extendedRoomId; } set { extendedRoomId = value; } }
            public int identifier193 { get { return newPlayerCount; } set { newPlayerCount = value; } }
            public bool identifier194 { get { return closed; } set { closed = value; } }
            public void Serialize(PlayerIOClient.Internal.MPB.MessageWriter writer, object sizeCacheId)
            {
                if (extendedRoomId != null)
                {
                    writer.WriteTag(1, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
                    writer.WriteString(extendedRoomId);
                }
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
