/*
 * Defines the protocol-buffer style messages for the API channel's connect handshake, plus the
 * helper that sends the connect request. Each message class keeps its fields behind plain
 * properties and has three operations. Serialize writes every non-default field as a numbered tag
 * and value. Deserialize reads tags until the reader reports no more and fills the matching
 * properties. CalculateSize sums the bytes Serialize would emit and remembers the result against a
 * caller-supplied cache id. Nested messages such as PlayerInsightState and KeyValue get the same
 * id, and ConnectCall sends its public fields as ConnectArgs with method number 10, turning the
 * ConnectOutput reply into a result through a subclass's Convert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PlayerIOClient;
using PlayerIOClient.Internal.MPB;
using ApiChannel = PlayerIOClient.Internal.ApiChannel;
using MessageWriter = PlayerIOClient.Internal.MPB.MessageWriter;
using MessageReader = PlayerIOClient.Internal.MPB.MessageReader;
using WireType = PlayerIOClient.Internal.MPB.WireFormatType;

namespace PlayerIOClient.Internal 
{
    public abstract partial class ApiChannel
    {
        public partial class KeyValue : IMessage
        {
            /// <summary>
            /// Returns the encoded byte count of this pair and stores it against sizeCacheId, so a
            /// later call with the same id object returns the stored count without recomputing. A
            /// caller that edits Key or Value must pass a new id, or it gets the earlier size back.
            /// </summary>
            public int CalculateSize(object sizeCacheId)
            {
                // Uses reference equality on object, so only the very same id instance hits the
                // cache, not an equal-looking value.
                if (cachedSizeId == sizeCacheId)
                {
                    return cachedSize;
                }
                // Each present field costs its tag plus its length-prefixed string. For example,
                // Key "ab" with Value null gives GetTagSize(1) + GetStringSize("ab"), which under
                // the protobuf wire format is 1 + (1 + 2) = 4 bytes.
                int size = 0;
                if (Key != null)
                {
                    size += SizeCalculator.GetTagSize(1) + SizeCalculator.GetStringSize(Key);
                }
                if (Value != null)
                {
                    size += SizeCalculator.GetTagSize(2) + SizeCalculator.GetStringSize(Value);
                }
                // The id and the size are stored as a pair, so the early return at the top always
                // hands back a size computed for that id.
                cachedSizeId = sizeCacheId;
                cachedSize = size;
                return size;
            }

            public KeyValue()
            {
            }
        }

        /// <summary>
        /// Reply of the connect call: session token, user id, branding flag, redirect map, partner
        /// id and optional insight state, carried as fields 1 to 6.
        /// </summary>
        public class ConnectOutput : IMessage
        {
            /// <summary>
            /// Identity of the last sizeCacheId passed to CalculateSize; null until the first
            /// calculation.
            /// </summary>
            private object cachedSizeId;
            /// <summary>
            /// Byte count computed under cachedSizeId; it is only correct while that id is reused
            /// on an unchanged message.
            /// </summary>
            private int cachedSize;
            private string token;
            private string userId;
            private bool showBranding;
            private string gameFSRedirectMap;
            private string partnerId;
            /// <summary>
            /// Nested message written as field 6; null means the field is absent on the wire.
            /// </summary>
            private ApiChannel.PlayerInsightState playerInsightState;

            public string Token
            {
                get { return token; }
                set { token = value; }
            }

            public string UserId
            {
                get { return userId; }
                set { userId = value; }
            }

            public bool ShowBranding
            {
                get { return showBranding; }
                set { showBranding = value; }
            }

            public string GameFSRedirectMap
            {
                get { return gameFSRedirectMap; }
                set { gameFSRedirectMap = value; }
            }

            public string PartnerId
            {
                get { return partnerId; }
                set { partnerId = value; }
            }

            public ApiChannel.PlayerInsightState PlayerInsightState
            {
                get { return playerInsightState; }
                set { playerInsightState = value; }
            }

            /// <summary>
            /// Writes fields in ascending tag order, skipping null strings, a false ShowBranding
            /// and a null PlayerInsightState, so a default-constructed instance writes nothing. The
            /// skip conditions must stay identical to those in CalculateSize, because that count
            /// describes exactly what is emitted here.
            /// </summary>
            public void Serialize(MessageWriter writer, object sizeCacheId)
            {
                if (Token != null)
                {
                    writer.WriteTag(1, WireType.LengthDelimited);
                    writer.WriteString(Token);
                }
                if (UserId != null)
                {
                    writer.WriteTag(2, WireType.LengthDelimited);
                    writer.WriteString(UserId);
                }
                // Only true is written. False is the value Deserialize leaves in place when field
                // 3 is missing, so omitting it loses nothing.
                if (ShowBranding)
                {
                    writer.WriteTag(3, WireType.Varint);
                    writer.WriteBool(ShowBranding);
                }
                if (GameFSRedirectMap != null)
                {
                    writer.WriteTag(4, WireType.LengthDelimited);
                    writer.WriteString(GameFSRedirectMap);
                }
                if (PartnerId != null)
                {
                    writer.WriteTag(5, WireType.LengthDelimited);
                    writer.WriteString(PartnerId);
                }
                if (PlayerInsightState != null)
                {
                    writer.WriteTag(6, WireType.LengthDelimited);
                    // Hands the nested message the same sizeCacheId this message was given.
                    writer.WriteMessage(PlayerInsightState, sizeCacheId);
                }
            }

            /// <summary>
            /// Reads header after header until ReadHeader returns false and assigns each known
            /// field. A repeated scalar tag overwrites the earlier value, so the last occurrence
            /// wins. Fields are not cleared first, so reading into a used instance keeps any value
            /// the stream does not mention.
            /// </summary>
            public void Deserialize(MessageReader reader)
            {
                int field;
                WireType wireType;
                while (reader.ReadHeader(out field, out wireType))
                {
                    switch (field)
                    {
                        case 1:
                            // A known field number with the wrong wire type throws instead of
                            // being skipped, since its payload cannot be read as the expected
                            // type.
                            if (wireType != WireType.LengthDelimited)
                            {
                                throw new ProtocolBufferException.UnexpectedWireTypeException(1, "Token");
                            }
                            Token = reader.ReadString();
                            break;
                        case 2:
                            if (wireType != WireType.LengthDelimited)
                            {
                                throw new ProtocolBufferException.UnexpectedWireTypeException(2, "UserId");
                            }
                            UserId = reader.ReadString();
                            break;
                        case 3:
                            if (wireType != WireType.Varint)
                            {
                                throw new ProtocolBufferException.UnexpectedWireTypeException(3, "ShowBranding");
                            }
                            ShowBranding = reader.ReadBool();
                            break;
                        case 4:
                            if (wireType != WireType.LengthDelimited)
                            {
                                throw new ProtocolBufferException.UnexpectedWireTypeException(4, "GameFSRedirectMap");
                            }
                            GameFSRedirectMap = reader.ReadString();
                            break;
                        case 5:
                            if (wireType != WireType.LengthDelimited)
                            {
                                throw new ProtocolBufferException.UnexpectedWireTypeException(5, "PartnerId");
                            }
                            PartnerId = reader.ReadString();
                            break;
                        case 6:
                            if (wireType != WireType.LengthDelimited)
                            {
                                throw new ProtocolBufferException.UnexpectedWireTypeException(6, "PlayerInsightState");
                            }
                            // Each field-6 occurrence builds a fresh PlayerInsightState and
                            // replaces the previous one, rather than merging into it.
                            PlayerInsightState = reader.ReadMessage<ApiChannel.PlayerInsightState>(new ApiChannel.PlayerInsightState());
                            break;
                        default:
                            // Unknown field numbers are skipped according to their wire type, so a
                            // reply with extra fields still parses.
                            reader.Skip(field, wireType);
                            break;
                    }
                }
            }

            /// <summary>
            /// Adds tag size plus value size for exactly the fields Serialize writes, under the
            /// same conditions. For example, Token "abc" with ShowBranding true and everything else
            /// null gives (1 + 1 + 3) + (1 + 1) = 7 bytes under the protobuf wire format.
            /// </summary>
            public int CalculateSize(object sizeCacheId)
            {
                if (cachedSizeId == sizeCacheId)
                {
                    return cachedSize;
                }
                int size = 0;
                if (Token != null)
                {
                    size += SizeCalculator.GetTagSize(1) + SizeCalculator.GetStringSize(Token);
                }
                if (UserId != null)
                {
                    size += SizeCalculator.GetTagSize(2) + SizeCalculator.GetStringSize(UserId);
                }
                if (ShowBranding)
                {
                    size += SizeCalculator.GetTagSize(3) + SizeCalculator.GetBoolSize(ShowBranding);
                }
                if (GameFSRedirectMap != null)
                {
                    size += SizeCalculator.GetTagSize(4) + SizeCalculator.GetStringSize(GameFSRedirectMap);
                }
                if (PartnerId != null)
                {
                    size += SizeCalculator.GetTagSize(5) + SizeCalculator.GetStringSize(PartnerId);
                }
                if (PlayerInsightState != null)
                {
                    // The nested size is requested with the same id as this message's own
                    // calculation.
                    size += SizeCalculator.GetTagSize(6) + SizeCalculator.GetMessageSize(PlayerInsightState, sizeCacheId);
                }
                cachedSizeId = sizeCacheId;
                cachedSize = size;
                return size;
            }

            /// <summary>
            /// Every field starts at null or false, the same values Serialize treats as absent.
            /// </summary>
            public ConnectOutput()
            {
            }
        }

        /// <summary>
        /// Insight payload: an online-player count as field 1, and any number of key/value
        /// segments, each written as its own field-2 entry.
        /// </summary>
        public class PlayerInsightState : IMessage
        {
            private object cachedSizeId;
            private int cachedSize;
            private int playersOnline;
            /// <summary>
            /// May be null or hold null entries. Serialize and CalculateSize both skip nulls, so
            /// null entries never reach the wire.
            /// </summary>
            private List<ApiChannel.KeyValue> segments;

            public int PlayersOnline
            {
                get { return playersOnline; }
                set { playersOnline = value; }
            }

            public List<ApiChannel.KeyValue> Segments
            {
                get { return segments; }
                set { segments = value; }
            }

            /// <summary>
            /// Writes PlayersOnline only when it is non-zero, then one field-2 tag and nested
            /// message for each non-null segment, in list order. A list of three entries with one
            /// null yields two field-2 entries; an empty or null list writes nothing.
            /// </summary>
            public void Serialize(MessageWriter writer, object sizeCacheId)
            {
                if (PlayersOnline != 0)
                {
                    writer.WriteTag(1, WireType.Varint);
                    // Zero is the value Deserialize leaves when field 1 is absent, so skipping it
                    // here still round-trips to the same value.
                    writer.WriteInt32(PlayersOnline);
                }
                if (Segments != null && Segments.Count > 0)
                {
                    foreach (ApiChannel.KeyValue segment in Segments)
                    {
                        if (segment != null)
                        {
                            writer.WriteTag(2, WireType.LengthDelimited);
                            writer.WriteMessage(segment, sizeCacheId);
                        }
                    }
                }
            }

            /// <summary>
            /// Fills PlayersOnline with the last field-1 value seen. Each field-2 entry is appended
            /// as a new KeyValue in stream order, onto any list the instance already held.
            /// </summary>
            public void Deserialize(MessageReader reader)
            {
                int field;
                WireType wireType;
                while (reader.ReadHeader(out field, out wireType))
                {
                    switch (field)
                    {
                        case 1:
                            if (wireType != WireType.Varint)
                            {
                                throw new ProtocolBufferException.UnexpectedWireTypeException(1, "PlayersOnline");
                            }
                            PlayersOnline = reader.ReadInt32();
                            break;
                        case 2:
                            if (wireType != WireType.LengthDelimited)
                            {
                                throw new ProtocolBufferException.UnexpectedWireTypeException(2, "Segments");
                            }
                            // The list is created lazily, so a message with no segments leaves
                            // Segments null rather than empty; readers must allow for null.
                            if (Segments == null)
                            {
                                Segments = new List<ApiChannel.KeyValue>();
                            }
                            Segments.Add(reader.ReadMessage<ApiChannel.KeyValue>(new ApiChannel.KeyValue()));
                            break;
                        default:
                            reader.Skip(field, wireType);
                            break;
                    }
                }
            }

            /// <summary>
            /// Mirrors Serialize: counts tag plus Int32 size only for a non-zero PlayersOnline,
            /// then one tag and nested message size for each non-null segment, passing the shared
            /// id to each.
            /// </summary>
            public int CalculateSize(object sizeCacheId)
            {
                if (cachedSizeId == sizeCacheId)
                {
                    return cachedSize;
                }
                int size = 0;
                if (PlayersOnline != 0)
                {
                    size += SizeCalculator.GetTagSize(1) + SizeCalculator.GetInt32Size(PlayersOnline);
                }
                if (Segments != null && Segments.Count > 0)
                {
                    foreach (ApiChannel.KeyValue segment in Segments)
                    {
                        // This null check must match the one in Serialize, or the size would
                        // include entries that are never written.
                        if (segment != null)
                        {
                            size += SizeCalculator.GetTagSize(2) + SizeCalculator.GetMessageSize(segment, sizeCacheId);
                        }
                    }
                }
                cachedSizeId = sizeCacheId;
                cachedSize = size;
                return size;
            }

            public PlayerInsightState()
            {
            }
        }

        /// <summary>
        /// Error reply carrying a numeric code as field 1 and a text message as field 2.
        /// </summary>
        public class ApiError : IMessage
        {
            private object cachedSizeId;
            private int cachedSize;
            private int errorCode;
            private string message;

            public int ErrorCode
            {
                get { return errorCode; }
                set { errorCode = value; }
            }

            public string Message
            {
                get { return message; }
                set { message = value; }
            }

            /// <summary>
            /// A zero ErrorCode and a null Message are left out, so an instance with neither set
            /// serializes to zero bytes.
            /// </summary>
            public void Serialize(MessageWriter writer, object sizeCacheId)
            {
                if (ErrorCode != 0)
                {
                    writer.WriteTag(1, WireType.Varint);
                    writer.WriteInt32(ErrorCode);
                }
                if (Message != null)
                {
                    writer.WriteTag(2, WireType.LengthDelimited);
                    writer.WriteString(Message);
                }
            }

            /// <summary>
            /// Fills ErrorCode and Message from the stream. An absent field keeps whatever the
            /// instance already held, which is 0 or null for a fresh instance.
            /// </summary>
            public void Deserialize(MessageReader reader)
            {
                int field;
                WireType wireType;
                while (reader.ReadHeader(out field, out wireType))
                {
                    switch (field)
                    {
                        case 1:
                            if (wireType != WireType.Varint)
                            {
                                throw new ProtocolBufferException.UnexpectedWireTypeException(1, "ErrorCode");
                            }
                            ErrorCode = reader.ReadInt32();
                            break;
                        case 2:
                            if (wireType != WireType.LengthDelimited)
                            {
                                throw new ProtocolBufferException.UnexpectedWireTypeException(2, "Message");
                            }
                            Message = reader.ReadString();
                            break;
                        default:
                            reader.Skip(field, wireType);
                            break;
                    }
                }
            }

            /// <summary>
            /// Uses the same conditions as Serialize. Code 5 with message "bad" comes to (1 + 1) +
            /// (1 + 1 + 3) = 7 bytes under the protobuf wire format.
            /// </summary>
            public int CalculateSize(object sizeCacheId)
            {
                if (cachedSizeId == sizeCacheId)
                {
                    return cachedSize;
                }
                int size = 0;
                if (ErrorCode != 0)
                {
                    size += SizeCalculator.GetTagSize(1) + SizeCalculator.GetInt32Size(ErrorCode);
                }
                if (Message != null)
                {
                    size += SizeCalculator.GetTagSize(2) + SizeCalculator.GetStringSize(Message);
                }
                cachedSizeId = sizeCacheId;
                cachedSize = size;
                return size;
            }

            public ApiError()
            {
            }
        }

        /// <summary>
        /// Builder for the connect request. The caller fills the public fields, then runs Call for
        /// a blocking result or CallAsync for a callback, and a subclass turns ConnectOutput into T
        /// through Convert.
        /// </summary>
        public abstract class ConnectCall<T>
        {
            /// <summary>
            /// Channel that performs the request; it must be set before Call or CallAsync.
            /// </summary>
            public ApiChannel Channel;
            /// <summary>
            /// Set by CallAsync and never cleared in this class, so one instance supports a single
            /// asynchronous call. Call neither checks nor sets it.
            /// </summary>
            private bool inUse;
            /// <summary>
            /// Saved for success, because the channel is given that method rather than the caller's
            /// delegate.
            /// </summary>
            private Callback<T> onSuccess;
            public string GameId;
            public string ConnectionId;
            public string UserId;
            public string Auth;
            public string PartnerId;
            public List<string> PlayerInsightSegments;
            public string ClientAPI;
            /// <summary>
            /// Passed through Converter.Convert each time the args are built, rather than assigned
            /// directly.
            /// </summary>
            public Dictionary<string, string> ClientInfo;

            /// <summary>
            /// Implemented by subclasses to map the raw reply to the caller's result type. It runs
            /// directly in Call and inside success on the asynchronous path.
            /// </summary>
            public abstract T Convert(ApiChannel.ConnectOutput output);

            /// <summary>
            /// Builds fresh ConnectArgs from the current field values on every call, sends them as
            /// method 10 through Channel.Call with PlayerIOError as the error type, and passes the
            /// reply straight to Convert.
            /// </summary>
            public T Call()
            {
                ApiChannel.ConnectArgs args = new ApiChannel.ConnectArgs
                {
                    GameId = GameId,
                    ConnectionId = ConnectionId,
                    UserId = UserId,
                    Auth = Auth,
                    PartnerId = PartnerId,
                    PlayerInsightSegments = PlayerInsightSegments,
                    ClientAPI = ClientAPI,
                    ClientInfo = Converter.Convert(ClientInfo)
                };
                // CallAsync passes the same number 10, so both paths must change together.
                return Convert(Channel.Call<ApiChannel.ConnectArgs, ApiChannel.ConnectOutput, PlayerIOError>(10, args));
            }

            /// <summary>
            /// Throws if this instance has already started an asynchronous call, then records
            /// onSuccess and sends the same args as Call. The reply goes to success, which converts
            /// it, while onError is handed straight to the channel.
            /// </summary>
            public void CallAsync(Callback<T> onSuccess, Callback<PlayerIOError> onError)
            {
                if (inUse)
                {
                    throw new Exception("Caller already in use");
                }
                // Set before the request is sent, so a second call made while the first is still
                // in flight also throws.
                inUse = true;
                this.onSuccess = onSuccess;

                // Built exactly as in Call; a field added to one construction must be added to the
                // other, or the two paths send different requests.
                ApiChannel.ConnectArgs args = new ApiChannel.ConnectArgs
                {
                    GameId = GameId,
                    ConnectionId = ConnectionId,
                    UserId = UserId,
                    Auth = Auth,
                    PartnerId = PartnerId,
                    PlayerInsightSegments = PlayerInsightSegments,
                    ClientAPI = ClientAPI,
                    ClientInfo = Converter.Convert(ClientInfo)
                };
                // Registering success instead of onSuccess lets the reply be converted to T before
                // the caller sees it.
                Channel.Call<ApiChannel.ConnectArgs, ApiChannel.ConnectOutput, PlayerIOError>(10, args, new Callback<ApiChannel.ConnectOutput>(success), onError);
            }

            /// <summary>
            /// Converts the reply first, then invokes the stored callback only if one was given, so
            /// Convert still runs when onSuccess is null.
            /// </summary>
            private void success(ApiChannel.ConnectOutput output)
            {
                T result = Convert(output);
                if (onSuccess != null)
                {
                    onSuccess.Invoke(result);
                }
            }

            /// <summary>
            /// Protected: instances come only from subclasses that supply Convert.
            /// </summary>
            protected ConnectCall()
            {
            }
        }

        /// <summary>
        /// Request for a simple connect: game id, login name or email, password, repeated insight
        /// segment strings, client API name and repeated client-info pairs, as fields 1 to 6.
        /// </summary>
        public class SimpleConnectArgs : IMessage
        {
            private object cachedSizeId;
            private int cachedSize;
            private string gameId;
            private string usernameOrEmail;
            private string password;
            /// <summary>
            /// Repeated field 4; each non-null string is written as its own entry.
            /// </summary>
            private List<string> playerInsightSegments;
            private string clientApi;
            /// <summary>
            /// Repeated field 6; each non-null pair is written as its own nested entry.
            /// </summary>
            private List<ApiChannel.KeyValue> clientInfo;

            public string GameId
            {
                get { return gameId; }
                set { gameId = value; }
            }

            public string UsernameOrEmail
            {
                get { return usernameOrEmail; }
                set { usernameOrEmail = value; }
            }

            public string Password
            {
                get { return password; }
                set { password = value; }
            }

            public List<string> PlayerInsightSegments
            {
                get { return playerInsightSegments; }
                set { playerInsightSegments = value; }
            }

            public string ClientAPI
            {
                get { return clientApi; }
                set { clientApi = value; }
            }

            public List<ApiChannel.KeyValue> ClientInfo
            {
                get { return clientInfo; }
                set { clientInfo = value; }
            }

            /// <summary>
            /// Writes scalar strings when they are non-null, and repeated fields as one tag per
            /// non-null element, in list order. For example, segments ["a", null, "b"] produce two
            /// field-4 entries, and an empty list produces none.
            /// </summary>
            public void Serialize(MessageWriter writer, object sizeCacheId)
            {
                if (GameId != null)
                {
                    writer.WriteTag(1, WireType.LengthDelimited);
                    writer.WriteString(GameId);
                }
                if (UsernameOrEmail != null)
                {
                    writer.WriteTag(2, WireType.LengthDelimited);
                    writer.WriteString(UsernameOrEmail);
                }
                if (Password != null)
                {
                    writer.WriteTag(3, WireType.LengthDelimited);
                    writer.WriteString(Password);
                }
                // The Count check only avoids an empty loop; an empty list writes nothing either
                // way.
                if (PlayerInsightSegments != null && PlayerInsightSegments.Count > 0)
                {
                    foreach (string segment in PlayerInsightSegments)
                    {
                        if (segment != null)
                        {
                            writer.WriteTag(4, WireType.LengthDelimited);
                            writer.WriteString(segment);
                        }
                    }
                }
                if (ClientAPI != null)
                {
                    writer.WriteTag(5, WireType.LengthDelimited);
                    writer.WriteString(ClientAPI);
                }
                if (ClientInfo != null && ClientInfo.Count > 0)
                {
                    foreach (ApiChannel.KeyValue info in ClientInfo)
                    {
                        if (info != null)
                        {
                            writer.WriteTag(6, WireType.LengthDelimited);
                            writer.WriteMessage(info, sizeCacheId);
                        }
                    }
                }
            }

            /// <summary>
            /// Appends repeated fields 4 and 6, creating each list on first use, so absent repeated
            /// fields stay null. Scalar strings are overwritten by any later occurrence, and
            /// unknown tags are skipped.
            /// </summary>
            public void Deserialize(MessageReader reader)
            {
                int field;
                WireType wireType;
                while (reader.ReadHeader(out field, out wireType))
                {
                    switch (field)
                    {
                        case 1:
                            if (wireType != WireType.LengthDelimited)
                            {
                                throw new ProtocolBufferException.UnexpectedWireTypeException(1, "GameId");
                            }
                            GameId = reader.ReadString();
                            break;
                        case 2:
                            if (wireType != WireType.LengthDelimited)
                            {
                                throw new ProtocolBufferException.UnexpectedWireTypeException(2, "UsernameOrEmail");
                            }
                            UsernameOrEmail = reader.ReadString();
                            break;
                        case 3:
                            if (wireType != WireType.LengthDelimited)
                            {
                                throw new ProtocolBufferException.UnexpectedWireTypeException(3, "Password");
                            }
                            Password = reader.ReadString();
                            break;
                        case 4:
                            if (wireType != WireType.LengthDelimited)
                            {
                                throw new ProtocolBufferException.UnexpectedWireTypeException(4, "PlayerInsightSegments");
                            }
                            // Lazy creation means no field-4 entry leaves PlayerInsightSegments
                            // null; entries read into a reused instance are added after the
                            // existing ones.
                            if (PlayerInsightSegments == null)
                            {
                                PlayerInsightSegments = new List<string>();
                            }
                            PlayerInsightSegments.Add(reader.ReadString());
                            break;
                        case 5:
                            if (wireType != WireType.LengthDelimited)
                            {
                                throw new ProtocolBufferException.UnexpectedWireTypeException(5, "ClientAPI");
                            }
                            ClientAPI = reader.ReadString();
                            break;
                        case 6:
                            if (wireType != WireType.LengthDelimited)
                            {
                                throw new ProtocolBufferException.UnexpectedWireTypeException(6, "ClientInfo");
                            }
                            if (ClientInfo == null)
                            {
                                ClientInfo = new List<ApiChannel.KeyValue>();
                            }
                            ClientInfo.Add(reader.ReadMessage<ApiChannel.KeyValue>(new ApiChannel.KeyValue()));
                            break;
                        default:
                            reader.Skip(field, wireType);
                            break;
                    }
                }
            }

            /// <summary>
            /// Counts each element of the repeated fields separately with its own tag, matching
            /// Serialize. Segments ["a", "b"] alone give 2 × (1 + 1 + 1) = 6 bytes under the
            /// protobuf wire format.
            /// </summary>
            public int CalculateSize(object sizeCacheId)
            {
                if (cachedSizeId == sizeCacheId)
                {
                    return cachedSize;
                }
                int size = 0;
                if (GameId != null)
                {
                    size += SizeCalculator.GetTagSize(1) + SizeCalculator.GetStringSize(GameId);
                }
                if (UsernameOrEmail != null)
                {
                    size += SizeCalculator.GetTagSize(2) + SizeCalculator.GetStringSize(UsernameOrEmail);
                }
                if (Password != null)
                {
                    size += SizeCalculator.GetTagSize(3) + SizeCalculator.GetStringSize(Password);
                }
                if (PlayerInsightSegments != null && PlayerInsightSegments.Count > 0)
                {
                    foreach (string segment in PlayerInsightSegments)
                    {
                        if (segment != null)
                        {
                            size += SizeCalculator.GetTagSize(4) + SizeCalculator.GetStringSize(segment);
                        }
                    }
                }
                if (ClientAPI != null)
                {
                    size += SizeCalculator.GetTagSize(5) + SizeCalculator.GetStringSize(ClientAPI);
                }
                if (ClientInfo != null && ClientInfo.Count > 0)
                {
                    foreach (ApiChannel.KeyValue info in ClientInfo)
                    {
                        if (info != null)
                        {
                            // Sized with the shared id, the same id Serialize hands to
                            // WriteMessage for this pair.
                            size += SizeCalculator.GetTagSize(6) + SizeCalculator.GetMessageSize(info, sizeCacheId);
                        }
                    }
                }
                cachedSizeId = sizeCacheId;
                cachedSize = size;
                return size;
            }

            public SimpleConnectArgs()
            {
            }
        }

        /// <summary>
        /// Reply of the simple connect. It uses the same six field numbers, wire types and omission
        /// rules as ConnectOutput, so the same bytes decode into either class.
        /// </summary>
        public class SimpleConnectOutput : IMessage
        {
            private object cachedSizeId;
            private int cachedSize;
            private string token;
            private string userId;
            private bool showBranding;
            private string gameFSRedirectMap;
            private string partnerId;
            private ApiChannel.PlayerInsightState playerInsightState;

            public string Token
            {
                get { return token; }
                set { token = value; }
            }

            public string UserId
            {
                get { return userId; }
                set { userId = value; }
            }

            public bool ShowBranding
            {
                get { return showBranding; }
                set { showBranding = value; }
            }

            public string GameFSRedirectMap
            {
                get { return gameFSRedirectMap; }
                set { gameFSRedirectMap = value; }
            }

            public string PartnerId
            {
                get { return partnerId; }
                set { partnerId = value; }
            }

            public ApiChannel.PlayerInsightState PlayerInsightState
            {
                get { return playerInsightState; }
                set { playerInsightState = value; }
            }

            /// <summary>
            /// Same omission rules as ConnectOutput: null strings, a false ShowBranding and a null
            /// PlayerInsightState are not written.
            /// </summary>
            public void Serialize(MessageWriter writer, object sizeCacheId)
            {
                if (Token != null)
                {
                    writer.WriteTag(1, WireType.LengthDelimited);
                    writer.WriteString(Token);
                }
                if (UserId != null)
                {
                    writer.WriteTag(2, WireType.LengthDelimited);
                    writer.WriteString(UserId);
                }
                if (ShowBranding)
                {
                    writer.WriteTag(3, WireType.Varint);
                    writer.WriteBool(ShowBranding);
                }
                if (GameFSRedirectMap != null)
                {
                    writer.WriteTag(4, WireType.LengthDelimited);
                    writer.WriteString(GameFSRedirectMap);
                }
                if (PartnerId != null)
                {
                    writer.WriteTag(5, WireType.LengthDelimited);
                    writer.WriteString(PartnerId);
                }
                if (PlayerInsightState != null)
                {
                    writer.WriteTag(6, WireType.LengthDelimited);
                    writer.WriteMessage(PlayerInsightState, sizeCacheId);
                }
            }

            /// <summary>
            /// Reads until the stream ends. A wrong wire type on a known field throws, unknown
            /// fields are skipped, and a repeated field 6 replaces the earlier nested state.
            /// </summary>
            public void Deserialize(MessageReader reader)
            {
                int field;
                WireType wireType;
                while (reader.ReadHeader(out field, out wireType))
                {
                    switch (field)
                    {
                        case 1:
                            if (wireType != WireType.LengthDelimited)
                            {
                                throw new ProtocolBufferException.UnexpectedWireTypeException(1, "Token");
                            }
                            Token = reader.ReadString();
                            break;
                        case 2:
                            if (wireType != WireType.LengthDelimited)
                            {
                                throw new ProtocolBufferException.UnexpectedWireTypeException(2, "UserId");
                            }
                            UserId = reader.ReadString();
                            break;
                        case 3:
                            if (wireType != WireType.Varint)
                            {
                                throw new ProtocolBufferException.UnexpectedWireTypeException(3, "ShowBranding");
                            }
                            ShowBranding = reader.ReadBool();
                            break;
                        case 4:
                            if (wireType != WireType.LengthDelimited)
                            {
                                throw new ProtocolBufferException.UnexpectedWireTypeException(4, "GameFSRedirectMap");
                            }
                            GameFSRedirectMap = reader.ReadString();
                            break;
                        case 5:
                            if (wireType != WireType.LengthDelimited)
                            {
                                throw new ProtocolBufferException.UnexpectedWireTypeException(5, "PartnerId");
                            }
                            PartnerId = reader.ReadString();
                            break;
                        case 6:
                            if (wireType != WireType.LengthDelimited)
                            {
                                throw new ProtocolBufferException.UnexpectedWireTypeException(6, "PlayerInsightState");
                            }
                            // A fresh nested instance is read each time, so only the last field-6
                            // entry survives.
                            PlayerInsightState = reader.ReadMessage<ApiChannel.PlayerInsightState>(new ApiChannel.PlayerInsightState());
                            break;
                        default:
                            reader.Skip(field, wireType);
                            break;
                    }
                }
            }

            /// <summary>
            /// Uses exactly the conditions of Serialize above, so the count equals the bytes
            /// Serialize produces for the same id and unchanged fields.
            /// </summary>
            public int CalculateSize(object sizeCacheId)
            {
                if (cachedSizeId == sizeCacheId)
                {
                    return cachedSize;
                }
                int size = 0;
                if (Token != null)
                {
                    size += SizeCalculator.GetTagSize(1) + SizeCalculator.GetStringSize(Token);
                }
                if (UserId != null)
                {
                    size += SizeCalculator.GetTagSize(2) + SizeCalculator.GetStringSize(UserId);
                }
                if (ShowBranding)
                {
                    size += SizeCalculator.GetTagSize(3) + SizeCalculator.GetBoolSize(ShowBranding);
                }
                if (GameFSRedirectMap != null)
                {
                    size += SizeCalculator.GetTagSize(4) + SizeCalculator.GetStringSize(GameFSRedirectMap);
                }
                if (PartnerId != null)
                {
                    size += SizeCalculator.GetTagSize(5) + SizeCalculator.GetStringSize(PartnerId);
                }
                if (PlayerInsightState != null)
                {
                    size += SizeCalculator.GetTagSize(6) + SizeCalculator.GetMessageSize(PlayerInsightState, sizeCacheId);
                }
                cachedSizeId = sizeCacheId;
                cachedSize = size;
                return size;
            }

            public SimpleConnectOutput()
            {
            }
        }

        public abstract partial class SimpleConnectCall<T>
        {
            /// <summary>
            /// Channel used for the simple connect request; it must be set before the request is
            /// made.
            /// </summary>
            public ApiChannel Channel;
            private bool inUse;
            private Callback<T> onSuccess;
            public string GameId;
            public string UsernameOrEmail;
            public string Password;
            public List<string> PlayerInsightSegments;
            public string ClientAPI;
            /// <summary>
            /// Client details given as a dictionary here; SimpleConnectArgs carries them as a list
            /// of KeyValue pairs.
            /// </summary>
            public Dictionary<string, string> ClientInfo;

            /// <summary>
            /// Implemented by subclasses to map the raw SimpleConnectOutput to the caller's result
            /// type T.
            /// </summary>
            public abstract T Convert(ApiChannel.SimpleConnectOutput output);
        }
    }
}
