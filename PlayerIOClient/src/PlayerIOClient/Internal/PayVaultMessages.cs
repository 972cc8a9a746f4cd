namespace PlayerIOClient.Internal {
	public abstract partial class ApiChannel {
		public partial class identifier391 : PlayerIOClient.Internal.MPB.IProtoMessage {
			public void Serialize(PlayerIOClient.Internal.MPB.MessageWriter writer, object sizeCacheId) {
				if (identifier392 != 0) {
					writer.WriteTag(1, PlayerIOClient.Internal.MPB.WireFormatType.Varint);
					writer.WriteInt32(identifier392);
				}
				if (identifier393 != (string)null) {
					writer.WriteTag(2, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(identifier393);
				}
				if (identifier394 != 0L) {
					writer.WriteTag(3, PlayerIOClient.Internal.MPB.WireFormatType.Varint);
					writer.WriteInt64(identifier394);
				}
				if (null != identifier395 && identifier395.Count > 0) {
					foreach (string itemKey in identifier395) {
						if (itemKey != (string)null) {
							writer.WriteTag(4, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
							writer.WriteString(itemKey);
						}
					}
				}
				if (identifier396 != (string)null) {
					writer.WriteTag(5, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(identifier396);
				}
				if (identifier397 != (string)null) {
					writer.WriteTag(6, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(identifier397);
				}
				if (identifier398 != (string)null) {
					writer.WriteTag(7, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(identifier398);
				}
			}
			public void Deserialize(PlayerIOClient.Internal.MPB.MessageReader reader) {
				int fieldNumber;
				PlayerIOClient.Internal.MPB.WireFormatType wireType;
				while (reader.ReadHeader(out fieldNumber, out wireType)) {
					int field = fieldNumber;
					switch (field) {
					case 1:
						if (wireType != PlayerIOClient.Internal.MPB.WireFormatType.Varint) {
							throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(1, "Amount");
						}
						identifier392 = reader.ReadInt32();
						break;
					case 2:
						if (wireType != PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited) {
							throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(2, "Type");
						}
						identifier393 = reader.ReadString();
						break;
					case 3:
						if (wireType != PlayerIOClient.Internal.MPB.WireFormatType.Varint) {
							throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(3, "Timestamp");
						}
						identifier394 = reader.ReadInt64();
						break;
					case 4:
						if (wireType != PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited) {
							throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(4, "ItemKeys");
						}
						if (null == identifier395) {
							identifier395 = new System.Collections.Generic.List<string>();
						}
						identifier395.Add(reader.ReadString());
						break;
					case 5:
						if (wireType != PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited) {
							throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(5, "Reason");
						}
						identifier396 = reader.ReadString();
						break;
					case 6:
						if (wireType != PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited) {
							throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(6, "ProviderTransactionId");
						}
						identifier397 = reader.ReadString();
						break;
					case 7:
						if (wireType != PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited) {
							throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(7, "ProviderPrice");
						}
						identifier398 = reader.ReadString();
						break;
					default:
						reader.Skip(fieldNumber, wireType);
						break;
					}
				}
			}
			public int CalculateSize(object sizeCacheId) {
				if (cachedSizeId == sizeCacheId) {
					return cachedSize;
				}
				int size = 0;
				if (identifier392 != 0) {
					size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(1) + PlayerIOClient.Internal.MPB.WireSize.GetInt32Size(identifier392);
				}
				if (identifier393 != (string)null) {
					size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(2) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(identifier393);
				}
				if (identifier394 != 0L) {
					size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(3) + PlayerIOClient.Internal.MPB.WireSize.GetInt64Size(identifier394);
				}
				if (null != identifier395 && identifier395.Count > 0) {
					foreach (string itemKey in identifier395) {
						if (itemKey != (string)null) {
							size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(4) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(itemKey);
						}
					}
				}
				if (identifier396 != (string)null) {
					size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(5) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(identifier396);
				}
				if (identifier397 != (string)null) {
					size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(6) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(identifier397);
				}
				if (identifier398 != (string)null) {
					size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(7) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(identifier398);
				}
				cachedSizeId = sizeCacheId;
				cachedSize = size;
				return size;
			}
		}

		public abstract class identifier399<T> {
			public ApiChannel Channel;
			private bool inUse;
			private Callback<T> onSuccess;
			public uint Page;
			public uint PageSize;
			public abstract T Convert(ApiChannel.identifier389 output);
			public T Call() {
				return Convert(Channel.Call<ApiChannel.identifier386, ApiChannel.identifier389, PlayerIOError>(160, new ApiChannel.identifier386{ identifier387 = this.Page, identifier388 = this.PageSize }));
			}
			public void CallAsync(Callback<T> onSuccess, Callback<PlayerIOError> onError) {
				if (inUse) {
					throw new System.Exception("Caller already in use");
				}
				inUse = true;
				this.onSuccess = onSuccess;
				Channel.Call<ApiChannel.identifier386, ApiChannel.identifier389, PlayerIOError>(160, new ApiChannel.identifier386{ identifier387 = this.Page, identifier388 = this.PageSize }, new Callback<ApiChannel.identifier389>(success), onError);
			}
			private void success(ApiChannel.identifier389 output) {
				T result = Convert(output);
				if (onSuccess != (Callback<T>)null) {
					onSuccess(result);
				}
			}
		}

		public class identifier400 : PlayerIOClient.Internal.MPB.IProtoMessage {
			private object cachedSizeId;
			private int cachedSize;
			private string lastVersion;
			public string identifier401 {
				get {
					return lastVersion;
				}
				set {
					lastVersion = value;
				}
			}
			public void Serialize(PlayerIOClient.Internal.MPB.MessageWriter writer, object sizeCacheId) {
				if (identifier401 != (string)null) {
					writer.WriteTag(1, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(identifier401);
				}
			}

			public void Deserialize(PlayerIOClient.Internal.MPB.MessageReader reader) {
				int fieldNumber;
				PlayerIOClient.Internal.MPB.WireFormatType wireType;
				while (reader.ReadHeader(out fieldNumber, out wireType)) {
					int field = fieldNumber;
					switch (field) {
					case 1:
						if (wireType != PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited) {
							throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(1, "LastVersion");
						}
						identifier401 = reader.ReadString();
						break;
					default:
						reader.Skip(fieldNumber, wireType);
						break;
					}
				}
			}
			public int CalculateSize(object sizeCacheId) {
				if (cachedSizeId == sizeCacheId) {
					return cachedSize;
				}
				int size = 0;
				if (identifier401 != (string)null) {
					size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(1) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(identifier401);
				}
				cachedSizeId = sizeCacheId;
				cachedSize = size;
				return size;
			}
		}

		public class identifier402 : PlayerIOClient.Internal.MPB.IProtoMessage {
			public ApiChannel.identifier404 identifier403 {
				get {
					return vaultContents;
				}
				set {
					vaultContents = value;
				}
			}
			private object cachedSizeId;
			private int cachedSize;
			public void Serialize(PlayerIOClient.Internal.MPB.MessageWriter writer, object sizeCacheId) {
				if (identifier403 != null) {
					writer.WriteTag(1, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteMessage(identifier403, sizeCacheId);
				}
			}
			public void Deserialize(PlayerIOClient.Internal.MPB.MessageReader reader) {
				int fieldNumber;
				PlayerIOClient.Internal.MPB.WireFormatType wireType;
				while (reader.ReadHeader(out fieldNumber, out wireType)) {
					int field = fieldNumber;
					switch (field) {
					case 1:
						if (wireType != PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited) {
							throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(1, "VaultContents");
						}
						identifier403 = reader.ReadMessage<ApiChannel.identifier404>(new ApiChannel.identifier404());
						break;
					default:
						reader.Skip(fieldNumber, wireType);
						break;
					}
				}
			}
			public int CalculateSize(object sizeCacheId) {
				if (cachedSizeId == sizeCacheId) {
					return cachedSize;
				}
				int size = 0;
				if (identifier403 != null) {
					size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(1) + PlayerIOClient.Internal.MPB.WireSize.GetMessageSize(identifier403, sizeCacheId);
				}
				cachedSizeId = sizeCacheId;
				cachedSize = size;
				return size;
			}
			private ApiChannel.identifier404 vaultContents;
		}

		public class identifier404 : PlayerIOClient.Internal.MPB.IProtoMessage {
			private object cachedSizeId;
			private int cachedSize;
			private string version;
			private int coins;
			private System.Collections.Generic.List<ApiChannel.identifier408> items;
			public string identifier405 {
				get {
					return version;
				}
				set {
					version = value;
				}
			}
			public int identifier406 {
				get {
					return coins;
				}
				set {
					coins = value;
				}
			}
			public System.Collections.Generic.List<ApiChannel.identifier408> identifier407 {
				get {
					return items;
				}
				set {
					items = value;
				}
			}
			public void Serialize(PlayerIOClient.Internal.MPB.MessageWriter writer, object sizeCacheId) {
				if (identifier405 != (string)null) {
					writer.WriteTag(1, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(identifier405);
				}
				if (identifier406 != 0) {
					writer.WriteTag(2, PlayerIOClient.Internal.MPB.WireFormatType.Varint);
					writer.WriteInt32(identifier406);
				}
				if (null != identifier407 && identifier407.Count > 0) {
					foreach (ApiChannel.identifier408 item in identifier407) {
						if (item != null) {
							writer.WriteTag(3, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
							writer.WriteMessage(item, sizeCacheId);
						}
					}
				}
			}
			public void Deserialize(PlayerIOClient.Internal.MPB.MessageReader reader) {
				int fieldNumber;
				PlayerIOClient.Internal.MPB.WireFormatType wireType;
				while (reader.ReadHeader(out fieldNumber, out wireType)) {
					int field = fieldNumber;
					switch (field) {
					case 1:
						if (wireType != PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited) {
							throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(1, "Version");
						}
						identifier405 = reader.ReadString();
						break;
					case 2:
						if (wireType != PlayerIOClient.Internal.MPB.WireFormatType.Varint) {
							throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(2, "Coins");
						}
						identifier406 = reader.ReadInt32();
						break;
					case 3:
						if (wireType != PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited) {
							throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(3, "Items");
						}
						if (null == identifier407) {
							identifier407 = new System.Collections.Generic.List<ApiChannel.identifier408>();
						}
						identifier407.Add(reader.ReadMessage<ApiChannel.identifier408>(new ApiChannel.identifier408()));
						break;
					default:
						reader.Skip(fieldNumber, wireType);
						break;
					}
				}
			}
			public int CalculateSize(object sizeCacheId) {
				if (cachedSizeId == sizeCacheId) {
					return cachedSize;
				}
				int size = 0;
				if (identifier405 != (string)null) {
					size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(1) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(identifier405);
				}
				if (identifier406 != 0) {
					size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(2) + PlayerIOClient.Internal.MPB.WireSize.GetInt32Size(identifier406);
				}
				if (null != identifier407 && identifier407.Count > 0) {
					foreach (ApiChannel.identifier408 item in identifier407) {
						if (item != null) {
							size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(3) + PlayerIOClient.Internal.MPB.WireSize.GetMessageSize(item, sizeCacheId);
						}
					}
				}
				cachedSizeId = sizeCacheId;
				cachedSize = size;
				return size;
			}
		}

		public class identifier408 : PlayerIOClient.Internal.MPB.IProtoMessage {
			private object cachedSizeId;
			private int cachedSize;
			private string id;
			private string itemKey;
			private long purchaseDate;
			private System.Collections.Generic.List<ApiChannel.ObjectProperty> properties;
			public string identifier409 {
				get {
					return id;
				}
				set {
					id = value;
				}
			}
			public string identifier410 {
				get {
					return itemKey;
				}
				set {
					itemKey = value;
				}
			}
			public long identifier411 {
				get {
					return purchaseDate;
				}
				set {
					purchaseDate = value;
				}
			}
			public System.Collections.Generic.List<ApiChannel.ObjectProperty> identifier412 {
				get {
					return properties;
				}
				set {
					properties = value;
				}
			}
			public void Serialize(PlayerIOClient.Internal.MPB.MessageWriter writer, object sizeCacheId) {
				if (identifier409 != (string)null) {
					writer.WriteTag(1, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(identifier409);
				}
				if (identifier410 != (string)null) {
					writer.WriteTag(2, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(identifier410);
				}
				if (identifier411 != 0L) {
					writer.WriteTag(3, PlayerIOClient.Internal.MPB.WireFormatType.Varint);
					writer.WriteInt64(identifier411);
				}
				if (null != identifier412 && identifier412.Count > 0) {
					foreach (ApiChannel.ObjectProperty property in identifier412) {
						if (property != null) {
							writer.WriteTag(4, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
							writer.WriteMessage(property, sizeCacheId);
						}
					}
				}
			}
			public void Deserialize(PlayerIOClient.Internal.MPB.MessageReader reader) {
				int fieldNumber;
				PlayerIOClient.Internal.MPB.WireFormatType wireType;
				while (reader.ReadHeader(out fieldNumber, out wireType)) {
					int field = fieldNumber;
					switch (field) {
					case 1:
						if (wireType != PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited) {
							throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(1, "Id");
						}
						identifier409 = reader.ReadString();
						break;
					case 2:
						if (wireType != PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited) {
							throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(2, "ItemKey");
						}
						identifier410 = reader.ReadString();
						break;
					case 3:
						if (wireType != PlayerIOClient.Internal.MPB.WireFormatType.Varint) {
							throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(3, "PurchaseDate");
						}
						identifier411 = reader.ReadInt64();
						break;
					case 4:
						if (wireType != PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited) {
							throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(4, "Properties");
						}
						if (null == identifier412) {
							identifier412 = new System.Collections.Generic.List<ApiChannel.ObjectProperty>();
						}
						identifier412.Add(reader.ReadMessage<ApiChannel.ObjectProperty>(new ApiChannel.ObjectProperty()));
						break;
					default:
						reader.Skip(fieldNumber, wireType);
						break;
					}
				}
			}
			public int CalculateSize(object sizeCacheId) {
				if (cachedSizeId == sizeCacheId) {
					return cachedSize;
				}
				int size = 0;
				if (identifier409 != (string)null) {
					size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(1) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(identifier409);
				}
				if (identifier410 != (string)null) {
					size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(2) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(identifier410);
				}
				if (identifier411 != 0L) {
					size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(3) + PlayerIOClient.Internal.MPB.WireSize.GetInt64Size(identifier411);
				}
				if (null != identifier412 && identifier412.Count > 0) {
					foreach (ApiChannel.ObjectProperty property in identifier412) {
						if (property != null) {
							size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(4) + PlayerIOClient.Internal.MPB.WireSize.GetMessageSize(property, sizeCacheId);
						}
					}
				}
				cachedSizeId = sizeCacheId;
				cachedSize = size;
				return size;
			}
		}

		public abstract class identifier413<T> {
			public ApiChannel Channel;
			private bool inUse;
			private Callback<T> onSuccess;
			public string LastVersion;
			public abstract T Convert(ApiChannel.identifier402 output);
			public T Call() {
				return Convert(Channel.Call<ApiChannel.identifier400, ApiChannel.identifier402, PlayerIOError>(163, new ApiChannel.identifier400{ identifier401 = this.LastVersion }));
			}
			public void CallAsync(Callback<T> onSuccess, Callback<PlayerIOError> onError) {
				if (inUse) {
					throw new System.Exception("Caller already in use");
				}
				inUse = true;
				this.onSuccess = onSuccess;
				Channel.Call<ApiChannel.identifier400, ApiChannel.identifier402, PlayerIOError>(163, new ApiChannel.identifier400{ identifier401 = this.LastVersion }, new Callback<ApiChannel.identifier402>(success), onError);
			}
			private void success(ApiChannel.identifier402 output) {
				T result = Convert(output);
				if (onSuccess != (Callback<T>)null) {
					onSuccess(result);
				}
			}
		}

		public class identifier414 : PlayerIOClient.Internal.MPB.IProtoMessage {
			private object cachedSizeId;
			private int cachedSize;
			private System.Collections.Generic.List<string> ids;
			public System.Collections.Generic.List<string> identifier415 {
				get {
					return ids;
				}
				set {
					ids = value;
				}
			}
			public void Serialize(PlayerIOClient.Internal.MPB.MessageWriter writer, object sizeCacheId) {
				if (null != identifier415 && identifier415.Count > 0) {
					foreach (string id in identifier415) {
						if (id != (string)null) {
							writer.WriteTag(1, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
							writer.WriteString(id);
						}
					}
				}
			}
			public void Deserialize(PlayerIOClient.Internal.MPB.MessageReader reader) {
				int fieldNumber;
				PlayerIOClient.Internal.MPB.WireFormatType wireType;
				while (reader.ReadHeader(out fieldNumber, out wireType)) {
					int field = fieldNumber;
					switch (field) {
					case 1:
						if (wireType != PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited) {
							throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(1, "Ids");
						}
						if (null == identifier415) {
							identifier415 = new System.Collections.Generic.List<string>();
						}
						identifier415.Add(reader.ReadString());
						break;
					default:
						reader.Skip(fieldNumber, wireType);
						break;
					}
				}
			}
			public int CalculateSize(object sizeCacheId) {
				if (cachedSizeId == sizeCacheId) {
					return cachedSize;
				}
				int size = 0;
				if (null != identifier415 && identifier415.Count > 0) {
					foreach (string id in identifier415) {
						if (id != (string)null) {
							size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(1) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(id);
						}
					}
				}
				cachedSizeId = sizeCacheId;
				cachedSize = size;
				return size;
			}
		}

		public class identifier416 : PlayerIOClient.Internal.MPB.IProtoMessage {
			public ApiChannel.identifier404 identifier417 {
				get {
					return vaultContents;
				}
				set {
					vaultContents = value;
				}
			}
			private object cachedSizeId;
			private int cachedSize;
			public void Serialize(PlayerIOClient.Internal.MPB.MessageWriter writer, object sizeCacheId) {
				if (identifier417 != null) {
					writer.WriteTag(1, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteMessage(identifier417, sizeCacheId);
				}
			}
			public void Deserialize(PlayerIOClient.Internal.MPB.MessageReader reader) {
				int fieldNumber;
				PlayerIOClient.Internal.MPB.WireFormatType wireType;
				while (reader.ReadHeader(out fieldNumber, out wireType)) {
					int field = fieldNumber;
					switch (field) {
					case 1:
						if (wireType != PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited) {
							throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(1, "VaultContents");
						}
						identifier417 = reader.ReadMessage<ApiChannel.identifier404>(new ApiChannel.identifier404());
						break;
					default:
						reader.Skip(fieldNumber, wireType);
						break;
					}
				}
			}
			public int CalculateSize(object sizeCacheId) {
				if (cachedSizeId == sizeCacheId) {
					return cachedSize;
				}
				int size = 0;
				if (identifier417 != null) {
					size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(1) + PlayerIOClient.Internal.MPB.WireSize.GetMessageSize(identifier417, sizeCacheId);
				}
				cachedSizeId = sizeCacheId;
				cachedSize = size;
				return size;
			}
			private ApiChannel.identifier404 vaultContents;
		}

		public abstract class identifier418<T> {
			public ApiChannel Channel;
			private bool inUse;
			private Callback<T> onSuccess;
			public System.Collections.Generic.List<string> Ids;
			public abstract T Convert(ApiChannel.identifier416 output);
			public T Call() {
				return Convert(Channel.Call<ApiChannel.identifier414, ApiChannel.identifier416, PlayerIOError>(166, new ApiChannel.identifier414{ identifier415 = this.Ids }));
			}
			public void CallAsync(Callback<T> onSuccess, Callback<PlayerIOError> onError) {
				if (inUse) {
					throw new System.Exception("Caller already in use");
				}
				inUse = true;
				this.onSuccess = onSuccess;
				Channel.Call<ApiChannel.identifier414, ApiChannel.identifier416, PlayerIOError>(166, new ApiChannel.identifier414{ identifier415 = this.Ids }, new Callback<ApiChannel.identifier416>(success), onError);
			}
			private void success(ApiChannel.identifier416 output) {
				T result = Convert(output);
				if (onSuccess != (Callback<T>)null) {
					onSuccess(result);
				}
			}
		}

		public class identifier419 : PlayerIOClient.Internal.MPB.IProtoMessage {
			private object cachedSizeId;
			private int cachedSize;
			private uint amount;
			private string reason;
			public uint identifier420 {
				get {
					return amount;
				}
				set {
					amount = value;
				}
			}
			public string identifier421 {
				get {
					return reason;
				}
				set {
					reason = value;
				}
			}
			public void Serialize(PlayerIOClient.Internal.MPB.MessageWriter writer, object sizeCacheId) {
				if (identifier420 != 0u) {
					writer.WriteTag(1, PlayerIOClient.Internal.MPB.WireFormatType.Varint);
					writer.WriteUInt32(identifier420);
				}
				if (identifier421 != (string)null) {
					writer.WriteTag(2, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(identifier421);
				}
			}
			public void Deserialize(PlayerIOClient.Internal.MPB.MessageReader reader) {
				int fieldNumber;
				PlayerIOClient.Internal.MPB.WireFormatType wireType;
				while (reader.ReadHeader(out fieldNumber, out wireType)) {
					int field = fieldNumber;
					switch (field) {
					case 1:
						if (wireType != PlayerIOClient.Internal.MPB.WireFormatType.Varint) {
							throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(1, "Amount");
						}
						identifier420 = reader.ReadUInt32();
						break;
					case 2:
						if (wireType != PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited) {
							throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(2, "Reason");
						}
						identifier421 = reader.ReadString();
						break;
					default:
						reader.Skip(fieldNumber, wireType);
						break;
					}
				}
			}
			public int CalculateSize(object sizeCacheId) {
				if (cachedSizeId == sizeCacheId) {
					return cachedSize;
				}
				int size = 0;
				if (identifier420 != 0u) {
					size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(1) + PlayerIOClient.Internal.MPB.WireSize.GetUInt32Size(identifier420);
				}
				if (identifier421 != (string)null) {
					size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(2) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(identifier421);
				}
				cachedSizeId = sizeCacheId;
				cachedSize = size;
				return size;
			}
		}

		public partial class identifier422 : PlayerIOClient.Internal.MPB.IProtoMessage {
			public ApiChannel.identifier404 identifier423 {
				get {
					return vaultContents;
				}
				set {
					vaultContents = value;
				}
			}
			private object cachedSizeId;
			private int cachedSize;
			public void Serialize(PlayerIOClient.Internal.MPB.MessageWriter writer, object sizeCacheId) {
				if (identifier423 != null) {
					writer.WriteTag(1, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteMessage(identifier423, sizeCacheId);
				}
			}
			public void Deserialize(PlayerIOClient.Internal.MPB.MessageReader reader) {
				int fieldNumber;
				PlayerIOClient.Internal.MPB.WireFormatType wireType;
				while (reader.ReadHeader(out fieldNumber, out wireType)) {
					int field = fieldNumber;
					switch (field) {
					case 1:
						if (wireType != PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited) {
							throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(1, "VaultContents");
						}
						identifier423 = reader.ReadMessage<ApiChannel.identifier404>(new ApiChannel.identifier404());
						break;
					default:
						reader.Skip(fieldNumber, wireType);
						break;
					}
				}
			}
			private ApiChannel.identifier404 vaultContents;
		}
	}
}
