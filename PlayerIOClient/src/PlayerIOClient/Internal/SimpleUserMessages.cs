using System;
using System.Collections.Generic;
using PlayerIOClient.Internal.MPB;

namespace PlayerIOClient.Internal {
	public abstract partial class ApiChannel {
		

		public abstract partial class identifier53<T> {
            public T Call() {
              return Convert(Channel.Call<identifier39, identifier46, PlayerIOError>(400, new identifier39() { 
                            identifier40 = this.GameId,
                            identifier41 = this.UsernameOrEmail,
                            identifier42 = this.Password,
                            identifier43 = this.PlayerInsightSegments,
                            identifier44 = this.ClientAPI,
                            identifier45 = KeyValueEntryConverter.Convert(this.ClientInfo),
                         }));
            }
            public void CallAsync(Callback<T>  onSuccess, Callback<PlayerIOError> onError) {
              if (!inUse) {
                inUse = true;
                this.onSuccess = onSuccess;
                Channel.Call<identifier39, identifier46, PlayerIOError>(400, new identifier39() { 
                            identifier40 = this.GameId,
                            identifier41 = this.UsernameOrEmail,
                            identifier42 = this.Password,
                            identifier43 = this.PlayerInsightSegments,
                            identifier44 = this.ClientAPI,
                            identifier45 = KeyValueEntryConverter.Convert(this.ClientInfo),
                         }, success, onError);
              } else throw new Exception("Caller already in use");
            }
            private void success(identifier46 output) {
              T result = Convert(output);
              if (this.onSuccess != null) {
                this.onSuccess(result);
              }
            }
          }
		public class identifier54: IProtoMessage {
          private string gameId;
          public string identifier55 {
            get { return this.gameId; }
            set { this.gameId = value; }
          }
          private int width;
          public int identifier56 {
            get { return this.width; }
            set { this.width = value; }
          }
          private int height;
          public int identifier57 {
            get { return this.height; }
            set { this.height = value; }
          }
          
          public void Serialize(MessageWriter writer, object sizeCacheId) {
            if (this.identifier55 != null) {
              writer.WriteTag(1, WireFormatType.LengthDelimited);
              writer.WriteString(this.identifier55);
            }
            if (this.identifier56 != default(int)) {
              writer.WriteTag(2, WireFormatType.Varint);
              writer.WriteInt32(this.identifier56);
            }
            if (this.identifier57 != default(int)) {
              writer.WriteTag(3, WireFormatType.Varint);
              writer.WriteInt32(this.identifier57);
            }
          }
          
          
          public void Deserialize(MessageReader reader) {
            int num;
            WireFormatType wireType;
            while (reader.ReadHeader(out num, out wireType)) {
              int num2 = num;
              switch (num2) {
              case 1:
                if (wireType == WireFormatType.LengthDelimited) {
                  this.identifier55 = reader.ReadString();
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(1, "GameId");
              case 2:
                if (wireType == WireFormatType.Varint) {
                  this.identifier56 = reader.ReadInt32();
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(2, "Width");
              case 3:
                if (wireType == WireFormatType.Varint) {
                  this.identifier57 = reader.ReadInt32();
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(3, "Height");
              default:
                reader.Skip(num, wireType);
                break;
              }
            }
          }
          
          
          private object cachedSizeId;
          
          private int cachedSize;
          
          public int CalculateSize(object sizeCacheId) {
            if (this.cachedSizeId == sizeCacheId) {
              return this.cachedSize;
            }
            int num = 0;
            if (this.identifier55 != null) {
              num += WireSize.GetTagSize(1) + WireSize.GetStringSize(this.identifier55);
            }
            if (this.identifier56 != default(int)) {
              num += WireSize.GetTagSize(2) + WireSize.GetInt32Size(this.identifier56);
            }
            if (this.identifier57 != default(int)) {
              num += WireSize.GetTagSize(3) + WireSize.GetInt32Size(this.identifier57);
            }
            this.cachedSizeId = sizeCacheId;
            this.cachedSize = num;
            return num;
          }
        }
		public class identifier58: IProtoMessage {
          private string captchaKey;
          public string identifier59 {
            get { return this.captchaKey; }
            set { this.captchaKey = value; }
          }
          private string captchaImageUrl;
          public string identifier60 {
            get { return this.captchaImageUrl; }
            set { this.captchaImageUrl = value; }
          }
          
          public void Serialize(MessageWriter writer, object sizeCacheId) {
            if (this.identifier59 != null) {
              writer.WriteTag(1, WireFormatType.LengthDelimited);
              writer.WriteString(this.identifier59);
            }
            if (this.identifier60 != null) {
              writer.WriteTag(2, WireFormatType.LengthDelimited);
              writer.WriteString(this.identifier60);
            }
          }
          
          
          public void Deserialize(MessageReader reader) {
            int num;
            WireFormatType wireType;
            while (reader.ReadHeader(out num, out wireType)) {
              int num2 = num;
              switch (num2) {
              case 1:
                if (wireType == WireFormatType.LengthDelimited) {
                  this.identifier59 = reader.ReadString();
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(1, "CaptchaKey");
              case 2:
                if (wireType == WireFormatType.LengthDelimited) {
                  this.identifier60 = reader.ReadString();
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
          
          public int CalculateSize(object sizeCacheId) {
            if (this.cachedSizeId == sizeCacheId) {
              return this.cachedSize;
            }
            int num = 0;
            if (this.identifier59 != null) {
              num += WireSize.GetTagSize(1) + WireSize.GetStringSize(this.identifier59);
            }
            if (this.identifier60 != null) {
              num += WireSize.GetTagSize(2) + WireSize.GetStringSize(this.identifier60);
            }
            this.cachedSizeId = sizeCacheId;
            this.cachedSize = num;
            return num;
          }
        }
        public abstract class identifier61<T> {
            public ApiChannel Channel;
            bool inUse = false;
            Callback<T> onSuccess;
            public string GameId;
            public int Width;
            public int Height;
            public abstract T Convert(identifier58 output);
            public T Call() {
              return Convert(Channel.Call<identifier54, identifier58, PlayerIOError>(415, new identifier54() { 
                            identifier55 = this.GameId,
                            identifier56 = this.Width,
                            identifier57 = this.Height,
                         }));
            }
            public void CallAsync(Callback<T>  onSuccess, Callback<PlayerIOError> onError) {
              if (!inUse) {
                inUse = true;
                this.onSuccess = onSuccess;
                Channel.Call<identifier54, identifier58, PlayerIOError>(415, new identifier54() { 
                            identifier55 = this.GameId,
                            identifier56 = this.Width,
                            identifier57 = this.Height,
                         }, success, onError);
              } else throw new Exception("Caller already in use");
            }
            private void success(identifier58 output) {
              T result = Convert(output);
              if (this.onSuccess != null) {
                this.onSuccess(result);
              }
            }
          }
		public class identifier62: IProtoMessage {
          private string gameId;
          public string identifier63 {
            get { return this.gameId; }
            set { this.gameId = value; }
          }
          private string username;
          public string identifier64 {
            get { return this.username; }
            set { this.username = value; }
          }
          private string password;
          public string identifier65 {
            get { return this.password; }
            set { this.password = value; }
          }
          private string email;
          public string identifier66 {
            get { return this.email; }
            set { this.email = value; }
          }
          private string captchaKey;
          public string identifier67 {
            get { return this.captchaKey; }
            set { this.captchaKey = value; }
          }
          private string captchaValue;
          public string identifier68 {
            get { return this.captchaValue; }
            set { this.captchaValue = value; }
          }
          private System.Collections.Generic.List<KeyValueEntry> extraData;
          public System.Collections.Generic.List<KeyValueEntry> identifier69 {
            get { return this.extraData; }
            set { this.extraData = value; }
          }
          private string partnerId;
          public string identifier70 {
            get { return this.partnerId; }
            set { this.partnerId = value; }
          }
          private System.Collections.Generic.List<string> playerInsightSegments;
          public System.Collections.Generic.List<string> identifier71 {
            get { return this.playerInsightSegments; }
            set { this.playerInsightSegments = value; }
          }
          private string clientAPI;
          public string identifier72 {
            get { return this.clientAPI; }
            set { this.clientAPI = value; }
          }
          private System.Collections.Generic.List<KeyValueEntry> clientInfo;
          public System.Collections.Generic.List<KeyValueEntry> identifier73 {
            get { return this.clientInfo; }
            set { this.clientInfo = value; }
          }
          
          public void Serialize(MessageWriter writer, object sizeCacheId) {
            if (this.identifier63 != null) {
              writer.WriteTag(1, WireFormatType.LengthDelimited);
              writer.WriteString(this.identifier63);
            }
            if (this.identifier64 != null) {
              writer.WriteTag(2, WireFormatType.LengthDelimited);
              writer.WriteString(this.identifier64);
            }
            if (this.identifier65 != null) {
              writer.WriteTag(3, WireFormatType.LengthDelimited);
              writer.WriteString(this.identifier65);
            }
            if (this.identifier66 != null) {
              writer.WriteTag(4, WireFormatType.LengthDelimited);
              writer.WriteString(this.identifier66);
            }
            if (this.identifier67 != null) {
              writer.WriteTag(6, WireFormatType.LengthDelimited);
              writer.WriteString(this.identifier67);
            }
            if (this.identifier68 != null) {
              writer.WriteTag(7, WireFormatType.LengthDelimited);
              writer.WriteString(this.identifier68);
            }
            if (this.identifier69 != null && this.identifier69.Count > 0) {
              System.Collections.Generic.List<KeyValueEntry>.Enumerator enumerator = this.identifier69.GetEnumerator();
              while (enumerator.MoveNext()) {
                KeyValueEntry extraDataItem = enumerator.Current;
                if (extraDataItem != null) {
                  writer.WriteTag(5, WireFormatType.LengthDelimited);
                  writer.WriteMessage(extraDataItem, sizeCacheId);
                }
              }
            }
            if (this.identifier70 != null) {
              writer.WriteTag(8, WireFormatType.LengthDelimited);
              writer.WriteString(this.identifier70);
            }
            if (this.identifier71 != null && this.identifier71.Count > 0) {
              System.Collections.Generic.List<string>.Enumerator enumerator2 = this.identifier71.GetEnumerator();
              while (enumerator2.MoveNext()) {
                string text = enumerator2.Current;
                if (text != null) {
                  writer.WriteTag(9, WireFormatType.LengthDelimited);
                  writer.WriteString(text);
                }
              }
            }
            if (this.identifier72 != null) {
              writer.WriteTag(10, WireFormatType.LengthDelimited);
              writer.WriteString(this.identifier72);
            }
            if (this.identifier73 != null && this.identifier73.Count > 0) {
              System.Collections.Generic.List<KeyValueEntry>.Enumerator enumerator3 = this.identifier73.GetEnumerator();
              while (enumerator3.MoveNext()) {
                KeyValueEntry clientInfoItem = enumerator3.Current;
                if (clientInfoItem != null) {
                  writer.WriteTag(11, WireFormatType.LengthDelimited);
                  writer.WriteMessage(clientInfoItem, sizeCacheId);
                }
              }
            }
          }
          
          
          public void Deserialize(MessageReader reader) {
            int num;
            WireFormatType wireType;
            while (reader.ReadHeader(out num, out wireType)) {
              int num2 = num;
              switch (num2) {
              case 1:
                if (wireType == WireFormatType.LengthDelimited) {
                  this.identifier63 = reader.ReadString();
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(1, "GameId");
              case 2:
                if (wireType == WireFormatType.LengthDelimited) {
                  this.identifier64 = reader.ReadString();
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(2, "Username");
              case 3:
                if (wireType == WireFormatType.LengthDelimited) {
                  this.identifier65 = reader.ReadString();
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(3, "Password");
              case 4:
                if (wireType == WireFormatType.LengthDelimited) {
                  this.identifier66 = reader.ReadString();
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(4, "Email");
              case 6:
                if (wireType == WireFormatType.LengthDelimited) {
                  this.identifier67 = reader.ReadString();
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(6, "CaptchaKey");
              case 7:
                if (wireType == WireFormatType.LengthDelimited) {
                  this.identifier68 = reader.ReadString();
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(7, "CaptchaValue");
              case 5:
                if (wireType == WireFormatType.LengthDelimited) {
                  if (this.identifier69 == null) {
                    this.identifier69 = new System.Collections.Generic.List<KeyValueEntry>();
                  }
                  this.identifier69.Add(reader.ReadMessage<KeyValueEntry>(new KeyValueEntry()));
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(5, "ExtraData");
              case 8:
                if (wireType == WireFormatType.LengthDelimited) {
                  this.identifier70 = reader.ReadString();
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(8, "PartnerId");
              case 9:
                if (wireType == WireFormatType.LengthDelimited) {
                  if (this.identifier71 == null) {
                    this.identifier71 = new System.Collections.Generic.List<string>();
                  }
                  this.identifier71.Add(reader.ReadString());
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(9, "PlayerInsightSegments");
              case 10:
                if (wireType == WireFormatType.LengthDelimited) {
                  this.identifier72 = reader.ReadString();
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(10, "ClientAPI");
              case 11:
                if (wireType == WireFormatType.LengthDelimited) {
                  if (this.identifier73 == null) {
                    this.identifier73 = new System.Collections.Generic.List<KeyValueEntry>();
                  }
                  this.identifier73.Add(reader.ReadMessage<KeyValueEntry>(new KeyValueEntry()));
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
          
          public int CalculateSize(object sizeCacheId) {
            if (this.cachedSizeId == sizeCacheId) {
              return this.cachedSize;
            }
            int num = 0;
            if (this.identifier63 != null) {
              num += WireSize.GetTagSize(1) + WireSize.GetStringSize(this.identifier63);
            }
            if (this.identifier64 != null) {
              num += WireSize.GetTagSize(2) + WireSize.GetStringSize(this.identifier64);
            }
            if (this.identifier65 != null) {
              num += WireSize.GetTagSize(3) + WireSize.GetStringSize(this.identifier65);
            }
            if (this.identifier66 != null) {
              num += WireSize.GetTagSize(4) + WireSize.GetStringSize(this.identifier66);
            }
            if (this.identifier67 != null) {
              num += WireSize.GetTagSize(6) + WireSize.GetStringSize(this.identifier67);
            }
            if (this.identifier68 != null) {
              num += WireSize.GetTagSize(7) + WireSize.GetStringSize(this.identifier68);
            }
            if (this.identifier69 != null && this.identifier69.Count > 0) {
              System.Collections.Generic.List<KeyValueEntry>.Enumerator enumerator = this.identifier69.GetEnumerator();
              while (enumerator.MoveNext()) {
                KeyValueEntry value = enumerator.Current;
                if (value != null) {
                  num += WireSize.GetTagSize(5) + WireSize.GetMessageSize(value, sizeCacheId);
                }
              }
            }
            if (this.identifier70 != null) {
              num += WireSize.GetTagSize(8) + WireSize.GetStringSize(this.identifier70);
            }
            if (this.identifier71 != null && this.identifier71.Count > 0) {
              System.Collections.Generic.List<string>.Enumerator enumerator2 = this.identifier71.GetEnumerator();
              while (enumerator2.MoveNext()) {
                string value2 = enumerator2.Current;
                if (value2 != null) {
                  num += WireSize.GetTagSize(9) + WireSize.GetStringSize(value2);
                }
              }
            }
            if (this.identifier72 != null) {
              num += WireSize.GetTagSize(10) + WireSize.GetStringSize(this.identifier72);
            }
            if (this.identifier73 != null && this.identifier73.Count > 0) {
              System.Collections.Generic.List<KeyValueEntry>.Enumerator enumerator3 = this.identifier73.GetEnumerator();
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
		public partial class identifier81: IProtoMessage {
          private int cr;
          public int identifier82 {
            get { return this.cr; }
            set { this.cr = value; }
          }
          private string cs;
          public string identifier83 {
            get { return this.cs; }
            set { this.cs = value; }
          }
          private string ct;
          public string identifier84 {
            get { return this.ct; }
            set { this.ct = value; }
          }
          private string cu;
          private string cv;
          private string cw;
          
          private object cachedSizeId;
          
          private int cachedSize;
        }
		public class identifier74: IProtoMessage {
          private string token;
          public string identifier75 {
            get { return this.token; }
            set { this.token = value; }
          }
          private string userId;
          public string identifier76 {
            get { return this.userId; }
            set { this.userId = value; }
          }
          private bool showBranding;
          public bool identifier77 {
            get { return this.showBranding; }
            set { this.showBranding = value; }
          }
          private string gameFSRedirectMap;
          public string identifier78 {
            get { return this.gameFSRedirectMap; }
            set { this.gameFSRedirectMap = value; }
          }
          private string partnerId;
          public string identifier79 {
            get { return this.partnerId; }
            set { this.partnerId = value; }
          }
          private InsightState playerInsightState;
          public InsightState identifier80 {
            get { return this.playerInsightState; }
            set { this.playerInsightState = value; }
          }
          
          public void Serialize(MessageWriter writer, object sizeCacheId) {
            if (this.identifier75 != null) {
              writer.WriteTag(1, WireFormatType.LengthDelimited);
              writer.WriteString(this.identifier75);
            }
            if (this.identifier76 != null) {
              writer.WriteTag(2, WireFormatType.LengthDelimited);
              writer.WriteString(this.identifier76);
            }
            if (this.identifier77 != default(bool)) {
              writer.WriteTag(3, WireFormatType.Varint);
              writer.WriteBool(this.identifier77);
            }
            if (this.identifier78 != null) {
              writer.WriteTag(4, WireFormatType.LengthDelimited);
              writer.WriteString(this.identifier78);
            }
            if (this.identifier79 != null) {
              writer.WriteTag(5, WireFormatType.LengthDelimited);
              writer.WriteString(this.identifier79);
            }
            if (this.identifier80 != null) {
              writer.WriteTag(6, WireFormatType.LengthDelimited);
              writer.WriteMessage(this.identifier80, sizeCacheId);
            }
          }
          
          
          public void Deserialize(MessageReader reader) {
            int num;
            WireFormatType wireType;
            while (reader.ReadHeader(out num, out wireType)) {
              int num2 = num;
              switch (num2) {
              case 1:
                if (wireType == WireFormatType.LengthDelimited) {
                  this.identifier75 = reader.ReadString();
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(1, "Token");
              case 2:
                if (wireType == WireFormatType.LengthDelimited) {
                  this.identifier76 = reader.ReadString();
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(2, "UserId");
              case 3:
                if (wireType == WireFormatType.Varint) {
                  this.identifier77 = reader.ReadBool();
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(3, "ShowBranding");
              case 4:
                if (wireType == WireFormatType.LengthDelimited) {
                  this.identifier78 = reader.ReadString();
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(4, "GameFSRedirectMap");
              case 5:
                if (wireType == WireFormatType.LengthDelimited) {
                  this.identifier79 = reader.ReadString();
                  break;
                }
                throw new ProtocolErrors.WrongWireTypeException(5, "PartnerId");
              case 6:
                if (wireType == WireFormatType.LengthDelimited) {
                  this.identifier80 = reader.ReadMessage<InsightState>(new InsightState());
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
          
          public int CalculateSize(object sizeCacheId) {
            if (this.cachedSizeId == sizeCacheId) {
              return this.cachedSize;
            }
            int num = 0;
            if (this.identifier75 != null) {
              num += WireSize.GetTagSize(1) + WireSize.GetStringSize(this.identifier75);
            }
            if (this.identifier76 != null) {
              num += WireSize.GetTagSize(2) + WireSize.GetStringSize(this.identifier76);
            }
            if (this.identifier77 != default(bool)) {
              num += WireSize.GetTagSize(3) + WireSize.GetBoolSize(this.identifier77);
            }
            if (this.identifier78 != null) {
              num += WireSize.GetTagSize(4) + WireSize.GetStringSize(this.identifier78);
            }
            if (this.identifier79 != null) {
              num += WireSize.GetTagSize(5) + WireSize.GetStringSize(this.identifier79);
            }
            if (this.identifier80 != null) {
              num += WireSize.GetTagSize(6) + WireSize.GetMessageSize(this.identifier80, sizeCacheId);
            }
            this.cachedSizeId = sizeCacheId;
            this.cachedSize = num;
            return num;
          }
        }
	}
}
