/*
 * Defines wire messages and call wrappers for three account operations on an ApiChannel:
 * connecting with a username or email and password, fetching a captcha, and registering a user.
 * Each message class writes its set fields as numbered, tagged entries through MessageWriter,
 * reads them back in any order through MessageReader, and adds up their encoded size in
 * CalculateSize, which caches the total for each sizeCacheId object. The caller classes copy their
 * public fields into a new request message, send it with Channel.Call under a fixed numeric code,
 * and pass the response through Convert to get the result type T. CallAsync hands the channel a
 * private success method, which converts the response before calling the stored callback.
 */
using System;
using System.Collections.Generic;
using PlayerIOClient.Internal.MPB;

namespace PlayerIOClient.Internal {
	public abstract partial class ApiChannel {
		

		public abstract partial class SimpleConnectCaller<T> {
            /// <summary>
            /// Blocking form: builds a new SimpleConnectRequest from the caller's fields on every
            /// call, sends it under code 400 and returns Convert of the SimpleConnectResponse, so
            /// the return value is whatever the subclass makes of the response. ClientInfo passes
            /// through KeyValueEntryConverter.Convert before it goes into the request.
            /// </summary>
            public T Call() {
              return Convert(Channel.Call<SimpleConnectRequest, SimpleConnectResponse, PlayerIOError>(400, new SimpleConnectRequest() { 
                            GameIdArg = this.GameId,
                            UsernameOrEmailArg = this.UsernameOrEmail,
                            PasswordArg = this.Password,
                            PlayerInsightSegmentsArg = this.PlayerInsightSegments,
                            ClientAPIArg = this.ClientAPI,
                            ClientInfoArg = KeyValueEntryConverter.Convert(this.ClientInfo),
                         }));
            }
            /// <summary>
            /// Non-blocking form of Call with the same request contents. The inUse check lets a
            /// send start only while the flag is false, and the flag is set before the request goes
            /// out, so any later CallAsync on this instance throws "Caller already in use" while
            /// the flag stays set. onError goes to the channel unchanged; success is passed instead
            /// of onSuccess so the response is converted first.
            /// </summary>
            public void CallAsync(Callback<T>  onSuccess, Callback<PlayerIOError> onError) {
              if (!inUse) {
                inUse = true;
                this.onSuccess = onSuccess;
                Channel.Call<SimpleConnectRequest, SimpleConnectResponse, PlayerIOError>(400, new SimpleConnectRequest() { 
                            GameIdArg = this.GameId,
                            UsernameOrEmailArg = this.UsernameOrEmail,
                            PasswordArg = this.Password,
                            PlayerInsightSegmentsArg = this.PlayerInsightSegments,
                            ClientAPIArg = this.ClientAPI,
                            ClientInfoArg = KeyValueEntryConverter.Convert(this.ClientInfo),
                         }, success, onError);
              } else throw new Exception("Caller already in use");
            }
            /// <summary>
            /// Runs when the channel reports success: Convert runs even when no onSuccess was
            /// given, so an exception from Convert surfaces here, and a null callback just drops
            /// the converted result.
            /// </summary>
            private void success(SimpleConnectResponse output) {
              T result = Convert(output);
              if (this.onSuccess != null) {
                this.onSuccess(result);
              }
            }
          }
		/// <summary>
		/// Request message for the captcha call: GameId is field 1 as a length-delimited string,
		/// and Width and Height are fields 2 and 3 as varint int32 values.
		/// </summary>
		public class GetCaptchaArgs: IProtoMessage {
          private string gameId;
          public string GameId {
            get { return this.gameId; }
            set { this.gameId = value; }
          }
          private int width;
          public int Width {
            get { return this.width; }
            set { this.width = value; }
          }
          private int height;
          public int Height {
            get { return this.height; }
            set { this.height = value; }
          }
          
          /// <summary>
          /// Writes only fields that differ from their defaults: a null GameId or a zero Width or
          /// Height produces no bytes, and a reader then leaves those properties at null or 0, so
          /// leaving them out reads back as the same values. An empty GameId is not null and is
          /// still written. With GameId set, Width 320 and Height 0, the output is tag 1 with the
          /// string, then tag 2 with 320, and nothing for field 3.
          /// </summary>
          public void Serialize(MessageWriter writer, object sizeCacheId) {
            if (this.GameId != null) {
              writer.WriteTag(1, WireFormatType.LengthDelimited);
              writer.WriteString(this.GameId);
            }
            if (this.Width != default(int)) {
              writer.WriteTag(2, WireFormatType.Varint);
              writer.WriteInt32(this.Width);
            }
            if (this.Height != default(int)) {
              writer.WriteTag(3, WireFormatType.Varint);
              writer.WriteInt32(this.Height);
            }
          }
          
          
          /// <summary>
          /// Reads headers until ReadHeader returns false and switches on the field number, so
          /// fields may arrive in any order, and if a field repeats, the last value wins. A known
          /// number with the wrong wire type throws WrongWireTypeException with the field's number
          /// and name. Fields missing from the input keep the value the object already had, so
          /// reading into a reused instance can mix old and new data.
          /// </summary>
          public void Deserialize(MessageReader reader) {
            int num;
            WireFormatType wireType;
            while (reader.ReadHeader(out num, out wireType)) {
              int num2 = num;
              switch (num2) {
              case 1:
                if (wireType == WireFormatType.LengthDelimited) {
                  this.GameId = reader.ReadString();
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(1, "GameId");
              case 2:
                if (wireType == WireFormatType.Varint) {
                  this.Width = reader.ReadInt32();
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(2, "Width");
              case 3:
                if (wireType == WireFormatType.Varint) {
                  this.Height = reader.ReadInt32();
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(3, "Height");
              default:
                // Unknown field numbers are skipped by their wire type, so the loop carries on at
                // the next header instead of failing on fields this class does not know.
                reader.Skip(num, wireType);
                break;
              }
            }
          }
          
          
          /// <summary>
          /// cachedSizeId and cachedSize together hold the result of CalculateSize; the id is
          /// compared by reference, not by value.
          /// </summary>
          private object cachedSizeId;
          
          private int cachedSize;
          
          /// <summary>
          /// Returns the cached total when called again with the same sizeCacheId object, so a
          /// sizing pass and a writing pass that share one id compute each message once. The sum
          /// follows Serialize term by term: tag size plus value size for each field Serialize
          /// would write, and nothing for the fields it skips. If a property changes after sizing,
          /// another call with the same id still returns the old total; a new id object forces a
          /// recount. Any field added to Serialize needs the matching term here, or the two
          /// disagree on the message length.
          /// </summary>
          public int CalculateSize(object sizeCacheId) {
            if (this.cachedSizeId == sizeCacheId) {
              return this.cachedSize;
            }
            int num = 0;
            if (this.GameId != null) {
              num += WireSize.GetTagSize(1) + WireSize.GetStringSize(this.GameId);
            }
            if (this.Width != default(int)) {
              num += WireSize.GetTagSize(2) + WireSize.GetInt32Size(this.Width);
            }
            if (this.Height != default(int)) {
              num += WireSize.GetTagSize(3) + WireSize.GetInt32Size(this.Height);
            }
            this.cachedSizeId = sizeCacheId;
            this.cachedSize = num;
            return num;
          }
        }
		/// <summary>
		/// Response of the captcha call: a key string in field 1 and an image URL string in field
		/// 2, both length-delimited.
		/// </summary>
		public class GetCaptchaOutput: IProtoMessage {
          private string captchaKey;
          public string CaptchaKey {
            get { return this.captchaKey; }
            set { this.captchaKey = value; }
          }
          private string captchaImageUrl;
          public string CaptchaImageUrl {
            get { return this.captchaImageUrl; }
            set { this.captchaImageUrl = value; }
          }
          
          /// <summary>
          /// Each string is written only when it is not null; an empty string still gets its tag
          /// and entry.
          /// </summary>
          public void Serialize(MessageWriter writer, object sizeCacheId) {
            if (this.CaptchaKey != null) {
              writer.WriteTag(1, WireFormatType.LengthDelimited);
              writer.WriteString(this.CaptchaKey);
            }
            if (this.CaptchaImageUrl != null) {
              writer.WriteTag(2, WireFormatType.LengthDelimited);
              writer.WriteString(this.CaptchaImageUrl);
            }
          }
          
          
          /// <summary>
          /// Both fields are strings, so any wire type other than length-delimited on field 1 or 2
          /// throws, and other field numbers are skipped.
          /// </summary>
          public void Deserialize(MessageReader reader) {
            int num;
            WireFormatType wireType;
            while (reader.ReadHeader(out num, out wireType)) {
              int num2 = num;
              switch (num2) {
              case 1:
                if (wireType == WireFormatType.LengthDelimited) {
                  this.CaptchaKey = reader.ReadString();
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(1, "CaptchaKey");
              case 2:
                if (wireType == WireFormatType.LengthDelimited) {
                  this.CaptchaImageUrl = reader.ReadString();
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(2, "CaptchaImageUrl");
              default:
                reader.Skip(num, wireType);
                break;
              }
            }
          }
          
          
          private object cachedSizeId;
          
          private int cachedSize;
          
          /// <summary>
          /// Adds tag size plus string size for each string that is not null, and caches the total
          /// per sizeCacheId in the same way as GetCaptchaArgs.
          /// </summary>
          public int CalculateSize(object sizeCacheId) {
            if (this.cachedSizeId == sizeCacheId) {
              return this.cachedSize;
            }
            int num = 0;
            if (this.CaptchaKey != null) {
              num += WireSize.GetTagSize(1) + WireSize.GetStringSize(this.CaptchaKey);
            }
            if (this.CaptchaImageUrl != null) {
              num += WireSize.GetTagSize(2) + WireSize.GetStringSize(this.CaptchaImageUrl);
            }
            this.cachedSizeId = sizeCacheId;
            this.cachedSize = num;
            return num;
          }
        }
        /// <summary>
        /// Makes one captcha request: GameId, Width and Height are copied into a new GetCaptchaArgs
        /// on each send, and the subclass's Convert turns the GetCaptchaOutput into T.
        /// </summary>
        public abstract class GetCaptchaCaller<T> {
            public ApiChannel Channel;
            /// <summary>
            /// Nothing in this class sets inUse back to false, so each instance can start at most
            /// one CallAsync and a second one throws. The blocking Call neither checks nor sets the
            /// flag.
            /// </summary>
            bool inUse = false;
            /// <summary>
            /// CallAsync stores the caller's callback here for the private success method, because
            /// Channel.Call is given success and not the callback itself.
            /// </summary>
            Callback<T> onSuccess;
            public string GameId;
            /// <summary>
            /// Width and Height default to 0, and when left at 0 they are not written into the
            /// request at all.
            /// </summary>
            public int Width;
            public int Height;
            public abstract T Convert(GetCaptchaOutput output);
            /// <summary>
            /// Sends under code 415 and returns Convert of the response; Channel is used directly,
            /// so it must be set before this is called.
            /// </summary>
            public T Call() {
              return Convert(Channel.Call<GetCaptchaArgs, GetCaptchaOutput, PlayerIOError>(415, new GetCaptchaArgs() { 
                            GameId = this.GameId,
                            Width = this.Width,
                            Height = this.Height,
                         }));
            }
            /// <summary>
            /// The instance is marked used before the request goes out, so a request that later
            /// fails through onError still leaves the instance unable to start another.
            /// </summary>
            public void CallAsync(Callback<T>  onSuccess, Callback<PlayerIOError> onError) {
              if (!inUse) {
                inUse = true;
                this.onSuccess = onSuccess;
                Channel.Call<GetCaptchaArgs, GetCaptchaOutput, PlayerIOError>(415, new GetCaptchaArgs() { 
                            GameId = this.GameId,
                            Width = this.Width,
                            Height = this.Height,
                         }, success, onError);
              } else throw new Exception("Caller already in use");
            }
            /// <summary>
            /// Converts before checking for a callback, so Convert runs on every successful
            /// response whether or not onSuccess was given.
            /// </summary>
            private void success(GetCaptchaOutput output) {
              T result = Convert(output);
              if (this.onSuccess != null) {
                this.onSuccess(result);
              }
            }
          }
		/// <summary>
		/// Registration request: strings for game id, username, password, email, captcha key and
		/// answer, partner id and client API, plus three repeated fields: ExtraData and ClientInfo
		/// as KeyValueEntry messages and PlayerInsightSegments as strings.
		/// </summary>
		public class SimpleRegisterArgs: IProtoMessage {
          private string gameId;
          public string GameId {
            get { return this.gameId; }
            set { this.gameId = value; }
          }
          private string username;
          public string Username {
            get { return this.username; }
            set { this.username = value; }
          }
          private string password;
          public string Password {
            get { return this.password; }
            set { this.password = value; }
          }
          private string email;
          public string Email {
            get { return this.email; }
            set { this.email = value; }
          }
          private string captchaKey;
          public string CaptchaKey {
            get { return this.captchaKey; }
            set { this.captchaKey = value; }
          }
          private string captchaValue;
          public string CaptchaValue {
            get { return this.captchaValue; }
            set { this.captchaValue = value; }
          }
          private System.Collections.Generic.List<KeyValueEntry> extraData;
          public System.Collections.Generic.List<KeyValueEntry> ExtraData {
            get { return this.extraData; }
            set { this.extraData = value; }
          }
          private string partnerId;
          public string PartnerId {
            get { return this.partnerId; }
            set { this.partnerId = value; }
          }
          private System.Collections.Generic.List<string> playerInsightSegments;
          public System.Collections.Generic.List<string> PlayerInsightSegments {
            get { return this.playerInsightSegments; }
            set { this.playerInsightSegments = value; }
          }
          private string clientAPI;
          public string ClientAPI {
            get { return this.clientAPI; }
            set { this.clientAPI = value; }
          }
          private System.Collections.Generic.List<KeyValueEntry> clientInfo;
          public System.Collections.Generic.List<KeyValueEntry> ClientInfo {
            get { return this.clientInfo; }
            set { this.clientInfo = value; }
          }
          
          /// <summary>
          /// Field numbers go out in the order 1, 2, 3, 4, 6, 7, 5, 8, 9, 10, 11, so CaptchaKey and
          /// CaptchaValue come before ExtraData. The reader switches on the number, so this order
          /// does not affect parsing. Null strings are left out and empty strings are written.
          /// </summary>
          public void Serialize(MessageWriter writer, object sizeCacheId) {
            if (this.GameId != null) {
              writer.WriteTag(1, WireFormatType.LengthDelimited);
              writer.WriteString(this.GameId);
            }
            if (this.Username != null) {
              writer.WriteTag(2, WireFormatType.LengthDelimited);
              writer.WriteString(this.Username);
            }
            if (this.Password != null) {
              writer.WriteTag(3, WireFormatType.LengthDelimited);
              writer.WriteString(this.Password);
            }
            if (this.Email != null) {
              writer.WriteTag(4, WireFormatType.LengthDelimited);
              writer.WriteString(this.Email);
            }
            if (this.CaptchaKey != null) {
              writer.WriteTag(6, WireFormatType.LengthDelimited);
              writer.WriteString(this.CaptchaKey);
            }
            if (this.CaptchaValue != null) {
              writer.WriteTag(7, WireFormatType.LengthDelimited);
              writer.WriteString(this.CaptchaValue);
            }
            // Each list item that is not null is written as its own tag 5 record followed by the
            // nested message, so three entries give three tag 5 records and a null item is
            // dropped. A null list and an empty list both write nothing. sizeCacheId is passed
            // down to match the id CalculateSize used for the same items.
            if (this.ExtraData != null && this.ExtraData.Count > 0) {
              System.Collections.Generic.List<KeyValueEntry>.Enumerator enumerator = this.ExtraData.GetEnumerator();
              while (enumerator.MoveNext()) {
                KeyValueEntry extraDataItem = enumerator.Current;
                if (extraDataItem != null) {
                  writer.WriteTag(5, WireFormatType.LengthDelimited);
                  writer.WriteMessage(extraDataItem, sizeCacheId);
                }
              }
            }
            if (this.PartnerId != null) {
              writer.WriteTag(8, WireFormatType.LengthDelimited);
              writer.WriteString(this.PartnerId);
            }
            // Segments repeat tag 9 once for each string that is not null; a null or empty list
            // writes nothing.
            if (this.PlayerInsightSegments != null && this.PlayerInsightSegments.Count > 0) {
              System.Collections.Generic.List<string>.Enumerator enumerator2 = this.PlayerInsightSegments.GetEnumerator();
              while (enumerator2.MoveNext()) {
                string text = enumerator2.Current;
                if (text != null) {
                  writer.WriteTag(9, WireFormatType.LengthDelimited);
                  writer.WriteString(text);
                }
              }
            }
            if (this.ClientAPI != null) {
              writer.WriteTag(10, WireFormatType.LengthDelimited);
              writer.WriteString(this.ClientAPI);
            }
            // ClientInfo follows the same pattern as ExtraData, under tag 11.
            if (this.ClientInfo != null && this.ClientInfo.Count > 0) {
              System.Collections.Generic.List<KeyValueEntry>.Enumerator enumerator3 = this.ClientInfo.GetEnumerator();
              while (enumerator3.MoveNext()) {
                KeyValueEntry clientInfoItem = enumerator3.Current;
                if (clientInfoItem != null) {
                  writer.WriteTag(11, WireFormatType.LengthDelimited);
                  writer.WriteMessage(clientInfoItem, sizeCacheId);
                }
              }
            }
          }
          
          
          /// <summary>
          /// Single string fields keep the last occurrence, while the three repeated fields add up:
          /// each tag 5, 9 or 11 entry appends one item. The lists are not cleared first, so
          /// reading into an instance that already has items adds to them.
          /// </summary>
          public void Deserialize(MessageReader reader) {
            int num;
            WireFormatType wireType;
            while (reader.ReadHeader(out num, out wireType)) {
              int num2 = num;
              switch (num2) {
              case 1:
                if (wireType == WireFormatType.LengthDelimited) {
                  this.GameId = reader.ReadString();
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(1, "GameId");
              case 2:
                if (wireType == WireFormatType.LengthDelimited) {
                  this.Username = reader.ReadString();
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(2, "Username");
              case 3:
                if (wireType == WireFormatType.LengthDelimited) {
                  this.Password = reader.ReadString();
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(3, "Password");
              case 4:
                if (wireType == WireFormatType.LengthDelimited) {
                  this.Email = reader.ReadString();
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(4, "Email");
              case 6:
                if (wireType == WireFormatType.LengthDelimited) {
                  this.CaptchaKey = reader.ReadString();
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(6, "CaptchaKey");
              case 7:
                if (wireType == WireFormatType.LengthDelimited) {
                  this.CaptchaValue = reader.ReadString();
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(7, "CaptchaValue");
              case 5:
                if (wireType == WireFormatType.LengthDelimited) {
                  // The list is created on its first entry, so a list that never appears in the
                  // input stays null rather than empty. This matches Serialize writing nothing for
                  // an empty list.
                  if (this.ExtraData == null) {
                    this.ExtraData = new System.Collections.Generic.List<KeyValueEntry>();
                  }
                  // Each entry is read into a new KeyValueEntry passed to ReadMessage, and the
                  // filled entry is appended.
                  this.ExtraData.Add(reader.ReadMessage<KeyValueEntry>(new KeyValueEntry()));
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(5, "ExtraData");
              case 8:
                if (wireType == WireFormatType.LengthDelimited) {
                  this.PartnerId = reader.ReadString();
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(8, "PartnerId");
              case 9:
                if (wireType == WireFormatType.LengthDelimited) {
                  if (this.PlayerInsightSegments == null) {
                    this.PlayerInsightSegments = new System.Collections.Generic.List<string>();
                  }
                  this.PlayerInsightSegments.Add(reader.ReadString());
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(9, "PlayerInsightSegments");
              case 10:
                if (wireType == WireFormatType.LengthDelimited) {
                  this.ClientAPI = reader.ReadString();
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(10, "ClientAPI");
              case 11:
                if (wireType == WireFormatType.LengthDelimited) {
                  if (this.ClientInfo == null) {
                    this.ClientInfo = new System.Collections.Generic.List<KeyValueEntry>();
                  }
                  this.ClientInfo.Add(reader.ReadMessage<KeyValueEntry>(new KeyValueEntry()));
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(11, "ClientInfo");
              default:
                reader.Skip(num, wireType);
                break;
              }
            }
          }
          
          
          private object cachedSizeId;
          
          private int cachedSize;
          
          /// <summary>
          /// Follows Serialize term by term. For repeated fields, every item that is not null adds
          /// its own tag size plus its item size, so two ExtraData entries count GetTagSize(5)
          /// twice. The same sizeCacheId is passed to the nested message size calls.
          /// </summary>
          public int CalculateSize(object sizeCacheId) {
            if (this.cachedSizeId == sizeCacheId) {
              return this.cachedSize;
            }
            int num = 0;
            if (this.GameId != null) {
              num += WireSize.GetTagSize(1) + WireSize.GetStringSize(this.GameId);
            }
            if (this.Username != null) {
              num += WireSize.GetTagSize(2) + WireSize.GetStringSize(this.Username);
            }
            if (this.Password != null) {
              num += WireSize.GetTagSize(3) + WireSize.GetStringSize(this.Password);
            }
            if (this.Email != null) {
              num += WireSize.GetTagSize(4) + WireSize.GetStringSize(this.Email);
            }
            if (this.CaptchaKey != null) {
              num += WireSize.GetTagSize(6) + WireSize.GetStringSize(this.CaptchaKey);
            }
            if (this.CaptchaValue != null) {
              num += WireSize.GetTagSize(7) + WireSize.GetStringSize(this.CaptchaValue);
            }
            if (this.ExtraData != null && this.ExtraData.Count > 0) {
              System.Collections.Generic.List<KeyValueEntry>.Enumerator enumerator = this.ExtraData.GetEnumerator();
              while (enumerator.MoveNext()) {
                KeyValueEntry value = enumerator.Current;
                if (value != null) {
                  num += WireSize.GetTagSize(5) + WireSize.GetMessageSize(value, sizeCacheId);
                }
              }
            }
            if (this.PartnerId != null) {
              num += WireSize.GetTagSize(8) + WireSize.GetStringSize(this.PartnerId);
            }
            if (this.PlayerInsightSegments != null && this.PlayerInsightSegments.Count > 0) {
              System.Collections.Generic.List<string>.Enumerator enumerator2 = this.PlayerInsightSegments.GetEnumerator();
              while (enumerator2.MoveNext()) {
                string value2 = enumerator2.Current;
                if (value2 != null) {
                  num += WireSize.GetTagSize(9) + WireSize.GetStringSize(value2);
                }
              }
            }
            if (this.ClientAPI != null) {
              num += WireSize.GetTagSize(10) + WireSize.GetStringSize(this.ClientAPI);
            }
            if (this.ClientInfo != null && this.ClientInfo.Count > 0) {
              System.Collections.Generic.List<KeyValueEntry>.Enumerator enumerator3 = this.ClientInfo.GetEnumerator();
              while (enumerator3.MoveNext()) {
                KeyValueEntry value3 = enumerator3.Current;
                if (value3 != null) {
                  num += WireSize.GetTagSize(11) + WireSize.GetMessageSize(value3, sizeCacheId);
                }
              }
            }
            this.cachedSizeId = sizeCacheId;
            this.cachedSize = num;
            return num;
          }
        }
		public partial class RegistrationError: IProtoMessage {
          private int errorCode;
          public int ErrorCode {
            get { return this.errorCode; }
            set { this.errorCode = value; }
          }
          private string message;
          public string Message {
            get { return this.message; }
            set { this.message = value; }
          }
          private string usernameError;
          public string UsernameError {
            get { return this.usernameError; }
            set { this.usernameError = value; }
          }
          private string passwordError;
          private string emailError;
          private string captchaError;
          
          private object cachedSizeId;
          
          private int cachedSize;
        }
		/// <summary>
		/// Registration response: token and user id strings, a ShowBranding flag, a
		/// GameFSRedirectMap string, a partner id, and a nested InsightState message in field 6.
		/// </summary>
		public class SimpleRegisterOutput: IProtoMessage {
          private string token;
          public string Token {
            get { return this.token; }
            set { this.token = value; }
          }
          private string userId;
          public string UserId {
            get { return this.userId; }
            set { this.userId = value; }
          }
          private bool showBranding;
          public bool ShowBranding {
            get { return this.showBranding; }
            set { this.showBranding = value; }
          }
          private string gameFSRedirectMap;
          public string GameFSRedirectMap {
            get { return this.gameFSRedirectMap; }
            set { this.gameFSRedirectMap = value; }
          }
          private string partnerId;
          public string PartnerId {
            get { return this.partnerId; }
            set { this.partnerId = value; }
          }
          private InsightState playerInsightState;
          public InsightState PlayerInsightState {
            get { return this.playerInsightState; }
            set { this.playerInsightState = value; }
          }
          
          /// <summary>
          /// ShowBranding is written only when true, since false equals default(bool), and a reader
          /// then keeps false. PlayerInsightState is written as a nested message under tag 6 when
          /// it is not null, with sizeCacheId passed down for its length.
          /// </summary>
          public void Serialize(MessageWriter writer, object sizeCacheId) {
            if (this.Token != null) {
              writer.WriteTag(1, WireFormatType.LengthDelimited);
              writer.WriteString(this.Token);
            }
            if (this.UserId != null) {
              writer.WriteTag(2, WireFormatType.LengthDelimited);
              writer.WriteString(this.UserId);
            }
            if (this.ShowBranding != default(bool)) {
              writer.WriteTag(3, WireFormatType.Varint);
              writer.WriteBool(this.ShowBranding);
            }
            if (this.GameFSRedirectMap != null) {
              writer.WriteTag(4, WireFormatType.LengthDelimited);
              writer.WriteString(this.GameFSRedirectMap);
            }
            if (this.PartnerId != null) {
              writer.WriteTag(5, WireFormatType.LengthDelimited);
              writer.WriteString(this.PartnerId);
            }
            if (this.PlayerInsightState != null) {
              writer.WriteTag(6, WireFormatType.LengthDelimited);
              writer.WriteMessage(this.PlayerInsightState, sizeCacheId);
            }
          }
          
          
          /// <summary>
          /// Field 6 is a single message, unlike the repeated fields of SimpleRegisterArgs: each
          /// occurrence is read into a new InsightState and replaces the previous one instead of
          /// being merged into it.
          /// </summary>
          public void Deserialize(MessageReader reader) {
            int num;
            WireFormatType wireType;
            while (reader.ReadHeader(out num, out wireType)) {
              int num2 = num;
              switch (num2) {
              case 1:
                if (wireType == WireFormatType.LengthDelimited) {
                  this.Token = reader.ReadString();
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(1, "Token");
              case 2:
                if (wireType == WireFormatType.LengthDelimited) {
                  this.UserId = reader.ReadString();
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(2, "UserId");
              case 3:
                if (wireType == WireFormatType.Varint) {
                  this.ShowBranding = reader.ReadBool();
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(3, "ShowBranding");
              case 4:
                if (wireType == WireFormatType.LengthDelimited) {
                  this.GameFSRedirectMap = reader.ReadString();
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(4, "GameFSRedirectMap");
              case 5:
                if (wireType == WireFormatType.LengthDelimited) {
                  this.PartnerId = reader.ReadString();
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(5, "PartnerId");
              case 6:
                if (wireType == WireFormatType.LengthDelimited) {
                  this.PlayerInsightState = reader.ReadMessage<InsightState>(new InsightState());
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(6, "PlayerInsightState");
              default:
                reader.Skip(num, wireType);
                break;
              }
            }
          }
          
          
          private object cachedSizeId;
          
          private int cachedSize;
          
          /// <summary>
          /// Follows Serialize: GetBoolSize is counted only when ShowBranding is true, and the
          /// nested InsightState size is taken with the same sizeCacheId. The total is cached per
          /// id, as in the other messages.
          /// </summary>
          public int CalculateSize(object sizeCacheId) {
            if (this.cachedSizeId == sizeCacheId) {
              return this.cachedSize;
            }
            int num = 0;
            if (this.Token != null) {
              num += WireSize.GetTagSize(1) + WireSize.GetStringSize(this.Token);
            }
            if (this.UserId != null) {
              num += WireSize.GetTagSize(2) + WireSize.GetStringSize(this.UserId);
            }
            if (this.ShowBranding != default(bool)) {
              num += WireSize.GetTagSize(3) + WireSize.GetBoolSize(this.ShowBranding);
            }
            if (this.GameFSRedirectMap != null) {
              num += WireSize.GetTagSize(4) + WireSize.GetStringSize(this.GameFSRedirectMap);
            }
            if (this.PartnerId != null) {
              num += WireSize.GetTagSize(5) + WireSize.GetStringSize(this.PartnerId);
            }
            if (this.PlayerInsightState != null) {
              num += WireSize.GetTagSize(6) + WireSize.GetMessageSize(this.PlayerInsightState, sizeCacheId);
            }
            this.cachedSizeId = sizeCacheId;
            this.cachedSize = num;
            return num;
          }
        }
	}
}
