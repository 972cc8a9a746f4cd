/*
 * Wire messages and request helpers for vault operations. Each message class writes its set fields
 * as numbered tag/value pairs, reads them back by field number, and reports its encoded length.
 * Messages nest: PayVaultRefreshOutput, PayVaultConsumeOutput and identifier422 each hold one
 * PayVaultContents, which holds PayVaultItem entries, which hold ObjectProperty entries.
 * Serializing or sizing an outer message passes the same sizeCacheId down to each nested one. The
 * abstract caller classes copy their public fields into a new args message, send it through
 * ApiChannel.Call with a fixed numeric code, and pass the decoded output to a subclass's Convert
 * before the result reaches the caller.
 */
namespace PlayerIOClient.Internal {
	public abstract partial class ApiChannel {
		public partial class PayVaultHistoryEntry : PlayerIOClient.Internal.MPB.IProtoMessage {
			/// <summary>
			/// Writes fields in ascending field-number order and omits any field left at its
			/// default (0 for numbers, null for strings), so a reader that finds no tag keeps its
			/// default. An empty string is still written, because only null is skipped, so null and
			/// "" stay distinct on the wire.
			/// </summary>
			public void Serialize(PlayerIOClient.Internal.MPB.MessageWriter writer, object sizeCacheId) {
				if (Amount != 0) {
					// In the protobuf-style tag layout these wire types follow, a tag is (field <<
					// 3) | wire type, so field 1 as a varint gives (1 << 3) | 0 = 8. The tag must
					// come before its value so the reader's ReadHeader can route it.
					writer.WriteTag(1, PlayerIOClient.Internal.MPB.WireFormatType.Varint);
					writer.WriteInt32(Amount);
				}
				// Type, Reason and the provider strings are optional: each is written only when
				// non-null.
				if (Type != (string)null) {
					writer.WriteTag(2, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(Type);
				}
				// Timestamp 0 is treated as unset and not written, so it reads back as 0 whether
				// it was zero or absent.
				if (Timestamp != 0L) {
					writer.WriteTag(3, PlayerIOClient.Internal.MPB.WireFormatType.Varint);
					writer.WriteInt64(Timestamp);
				}
				// Each non-null key becomes its own field-4 entry, so three keys produce three
				// tag/string pairs. Null entries are dropped, so a list containing nulls reads
				// back shorter.
				if (null != ItemKeys && ItemKeys.Count > 0) {
					foreach (string itemKey in ItemKeys) {
						if (itemKey != (string)null) {
							writer.WriteTag(4, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
							writer.WriteString(itemKey);
						}
					}
				}
				if (Reason != (string)null) {
					writer.WriteTag(5, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(Reason);
				}
				if (ProviderTransactionId != (string)null) {
					writer.WriteTag(6, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(ProviderTransactionId);
				}
				if (ProviderPrice != (string)null) {
					writer.WriteTag(7, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(ProviderPrice);
				}
			}
			/// <summary>
			/// Reads headers until ReadHeader returns false and dispatches on the field number.
			/// Each case checks the wire type before reading, so a mismatched encoding raises
			/// WrongWireTypeException instead of misreading bytes. Fields are assigned onto the
			/// existing instance without clearing it first, so reading into a reused object keeps
			/// earlier values for absent fields and appends to existing lists.
			/// </summary>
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
						// A scalar field that appears twice keeps the last value read.
						Amount = reader.ReadInt32();
						break;
					case 2:
						if (wireType != PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited) {
							throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(2, "Type");
						}
						Type = reader.ReadString();
						break;
					case 3:
						if (wireType != PlayerIOClient.Internal.MPB.WireFormatType.Varint) {
							throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(3, "Timestamp");
						}
						Timestamp = reader.ReadInt64();
						break;
					case 4:
						if (wireType != PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited) {
							throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(4, "ItemKeys");
						}
						// The list is created only when the first field-4 entry arrives. An entry
						// written with a null or empty ItemKeys therefore reads back with ItemKeys
						// null, not empty.
						if (null == ItemKeys) {
							ItemKeys = new System.Collections.Generic.List<string>();
						}
						ItemKeys.Add(reader.ReadString());
						break;
					case 5:
						if (wireType != PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited) {
							throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(5, "Reason");
						}
						Reason = reader.ReadString();
						break;
					case 6:
						if (wireType != PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited) {
							throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(6, "ProviderTransactionId");
						}
						ProviderTransactionId = reader.ReadString();
						break;
					case 7:
						if (wireType != PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited) {
							throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(7, "ProviderPrice");
						}
						ProviderPrice = reader.ReadString();
						break;
					// Unknown field numbers are skipped according to their wire type, so a message
					// carrying extra fields still decodes.
					default:
						reader.Skip(fieldNumber, wireType);
						break;
					}
				}
			}
			/// <summary>
			/// Returns the byte length of exactly what Serialize writes, using the same null, zero
			/// and per-item null checks so the two stay in step. The result is cached against the
			/// reference identity of sizeCacheId (object ==), so a second call with the same token
			/// returns the stored size even if fields changed in between.
			/// </summary>
			public int CalculateSize(object sizeCacheId) {
				if (cachedSizeId == sizeCacheId) {
					return cachedSize;
				}
				int size = 0;
				if (Amount != 0) {
					// With varint encoding, seven value bits fit per byte, so Amount = 300 (nine
					// bits) takes two bytes plus the tag size for field 1.
					size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(1) + PlayerIOClient.Internal.MPB.WireSize.GetInt32Size(Amount);
				}
				if (Type != (string)null) {
					size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(2) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(Type);
				}
				if (Timestamp != 0L) {
					size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(3) + PlayerIOClient.Internal.MPB.WireSize.GetInt64Size(Timestamp);
				}
				// This loop must mirror the Serialize loop, including skipping null keys, or the
				// reported size would not match the bytes written.
				if (null != ItemKeys && ItemKeys.Count > 0) {
					foreach (string itemKey in ItemKeys) {
						if (itemKey != (string)null) {
							size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(4) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(itemKey);
						}
					}
				}
				if (Reason != (string)null) {
					size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(5) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(Reason);
				}
				if (ProviderTransactionId != (string)null) {
					size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(6) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(ProviderTransactionId);
				}
				if (ProviderPrice != (string)null) {
					size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(7) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(ProviderPrice);
				}
				// The token and size are stored only after the full sum is computed, so a later
				// call with the same token can return early.
				cachedSizeId = sizeCacheId;
				cachedSize = size;
				return size;
			}
		}

		/// <summary>
		/// Base for a history request. Set Channel, Page and PageSize, then use Call or CallAsync.
		/// The subclass's Convert turns the raw output into T.
		/// </summary>
		public abstract class PayVaultReadHistoryCaller<T> {
			/// <summary>
			/// Must be set before Call or CallAsync, since both dereference it directly.
			/// </summary>
			public ApiChannel Channel;
			/// <summary>
			/// Set by CallAsync and not cleared anywhere in this class, so one instance can start
			/// CallAsync at most once. Call neither checks nor sets it.
			/// </summary>
			private bool inUse;
			private Callback<T> onSuccess;
			public uint Page;
			public uint PageSize;
			/// <summary>
			/// Called on the synchronous path with the returned output, and on the async path from
			/// success before the user callback.
			/// </summary>
			public abstract T Convert(ApiChannel.PayVaultReadHistoryOutput output);
			/// <summary>
			/// Builds a fresh args message from Page and PageSize at the moment of the call and
			/// sends it with code 160 and PlayerIOError as the error type. The returned output goes
			/// straight to Convert.
			/// </summary>
			public T Call() {
				return Convert(Channel.Call<ApiChannel.PayVaultReadHistoryArgs, ApiChannel.PayVaultReadHistoryOutput, PlayerIOError>(160, new ApiChannel.PayVaultReadHistoryArgs{ Page = this.Page, PageSize = this.PageSize }));
			}
			/// <summary>
			/// Throws if this instance has already started an async call. Otherwise it stores
			/// onSuccess and routes the channel's result through success, so Convert runs first.
			/// onError is handed to the channel unchanged.
			/// </summary>
			public void CallAsync(Callback<T> onSuccess, Callback<PlayerIOError> onError) {
				if (inUse) {
					throw new System.Exception("Caller already in use");
				}
				inUse = true;
				this.onSuccess = onSuccess;
				Channel.Call<ApiChannel.PayVaultReadHistoryArgs, ApiChannel.PayVaultReadHistoryOutput, PlayerIOError>(160, new ApiChannel.PayVaultReadHistoryArgs{ Page = this.Page, PageSize = this.PageSize }, new Callback<ApiChannel.PayVaultReadHistoryOutput>(success), onError);
			}
			/// <summary>
			/// Convert runs even when onSuccess is null, so any work Convert does still happens and
			/// the result is then discarded.
			/// </summary>
			private void success(ApiChannel.PayVaultReadHistoryOutput output) {
				T result = Convert(output);
				if (onSuccess != (Callback<T>)null) {
					onSuccess(result);
				}
			}
		}

		/// <summary>
		/// Request message with one optional string at field 1. A null LastVersion writes nothing,
		/// giving a zero-length message.
		/// </summary>
		public class PayVaultRefreshArgs : PlayerIOClient.Internal.MPB.IProtoMessage {
			private object cachedSizeId;
			private int cachedSize;
			private string lastVersion;
			public string LastVersion {
				get {
					return lastVersion;
				}
				set {
					lastVersion = value;
				}
			}
			/// <summary>
			/// An empty LastVersion is still written as a tag followed by a zero-length string;
			/// only null is left out.
			/// </summary>
			public void Serialize(PlayerIOClient.Internal.MPB.MessageWriter writer, object sizeCacheId) {
				if (LastVersion != (string)null) {
					writer.WriteTag(1, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(LastVersion);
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
						// A repeated field 1 overwrites LastVersion, so the last value read wins.
						LastVersion = reader.ReadString();
						break;
					default:
						reader.Skip(fieldNumber, wireType);
						break;
					}
				}
			}
			/// <summary>
			/// Uses the same token-keyed cache as the other messages. With LastVersion null the
			/// size is 0.
			/// </summary>
			public int CalculateSize(object sizeCacheId) {
				if (cachedSizeId == sizeCacheId) {
					return cachedSize;
				}
				int size = 0;
				if (LastVersion != (string)null) {
					size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(1) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(LastVersion);
				}
				cachedSizeId = sizeCacheId;
				cachedSize = size;
				return size;
			}
		}

		/// <summary>
		/// Response wrapping one nested PayVaultContents at field 1.
		/// </summary>
		public class PayVaultRefreshOutput : PlayerIOClient.Internal.MPB.IProtoMessage {
			public ApiChannel.PayVaultContents VaultContents {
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
				if (VaultContents != null) {
					writer.WriteTag(1, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					// Passes the caller's sizeCacheId down, so the nested message is written under
					// the same token used to size this one.
					writer.WriteMessage(VaultContents, sizeCacheId);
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
						// ReadMessage fills a new PayVaultContents. A second field-1 entry
						// replaces the first rather than merging into it.
						VaultContents = reader.ReadMessage<ApiChannel.PayVaultContents>(new ApiChannel.PayVaultContents());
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
				if (VaultContents != null) {
					// The nested size is requested with the same token as this call, so the inner
					// and outer sizes come from one pass.
					size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(1) + PlayerIOClient.Internal.MPB.WireSize.GetMessageSize(VaultContents, sizeCacheId);
				}
				cachedSizeId = sizeCacheId;
				cachedSize = size;
				return size;
			}
			private ApiChannel.PayVaultContents vaultContents;
		}

		/// <summary>
		/// Vault snapshot: a version string, a coin count, and a repeated list of items, each item
		/// a nested message at field 3.
		/// </summary>
		public class PayVaultContents : PlayerIOClient.Internal.MPB.IProtoMessage {
			private object cachedSizeId;
			private int cachedSize;
			private string version;
			private int coins;
			private System.Collections.Generic.List<ApiChannel.PayVaultItem> items;
			public string Version {
				get {
					return version;
				}
				set {
					version = value;
				}
			}
			public int Coins {
				get {
					return coins;
				}
				set {
					coins = value;
				}
			}
			public System.Collections.Generic.List<ApiChannel.PayVaultItem> Items {
				get {
					return items;
				}
				set {
					items = value;
				}
			}
			public void Serialize(PlayerIOClient.Internal.MPB.MessageWriter writer, object sizeCacheId) {
				if (Version != (string)null) {
					writer.WriteTag(1, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(Version);
				}
				// A zero balance is not written, so 0 and absent both read back as 0.
				if (Coins != 0) {
					writer.WriteTag(2, PlayerIOClient.Internal.MPB.WireFormatType.Varint);
					writer.WriteInt32(Coins);
				}
				// Null items are skipped here and in CalculateSize alike, keeping the summed
				// length equal to the bytes produced.
				if (null != Items && Items.Count > 0) {
					foreach (ApiChannel.PayVaultItem item in Items) {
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
						Version = reader.ReadString();
						break;
					case 2:
						if (wireType != PlayerIOClient.Internal.MPB.WireFormatType.Varint) {
							throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(2, "Coins");
						}
						Coins = reader.ReadInt32();
						break;
					case 3:
						if (wireType != PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited) {
							throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(3, "Items");
						}
						// Items collects one entry per field-3 record in arrival order. A contents
						// message with no items reads back with Items null.
						if (null == Items) {
							Items = new System.Collections.Generic.List<ApiChannel.PayVaultItem>();
						}
						Items.Add(reader.ReadMessage<ApiChannel.PayVaultItem>(new ApiChannel.PayVaultItem()));
						break;
					default:
						reader.Skip(fieldNumber, wireType);
						break;
					}
				}
			}
			/// <summary>
			/// Example: Version "v1", Coins 0 and two items sum to tag(1)+string("v1") +
			/// tag(3)+message(item1) + tag(3)+message(item2); Coins adds nothing.
			/// </summary>
			public int CalculateSize(object sizeCacheId) {
				if (cachedSizeId == sizeCacheId) {
					return cachedSize;
				}
				int size = 0;
				if (Version != (string)null) {
					size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(1) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(Version);
				}
				if (Coins != 0) {
					size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(2) + PlayerIOClient.Internal.MPB.WireSize.GetInt32Size(Coins);
				}
				if (null != Items && Items.Count > 0) {
					foreach (ApiChannel.PayVaultItem item in Items) {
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

		/// <summary>
		/// One vault item: an id string, an item key string, a purchase date as a 64-bit varint,
		/// and repeated ObjectProperty messages at field 4.
		/// </summary>
		public class PayVaultItem : PlayerIOClient.Internal.MPB.IProtoMessage {
			private object cachedSizeId;
			private int cachedSize;
			private string id;
			private string itemKey;
			private long purchaseDate;
			private System.Collections.Generic.List<ApiChannel.ObjectProperty> properties;
			public string Id {
				get {
					return id;
				}
				set {
					id = value;
				}
			}
			public string ItemKey {
				get {
					return itemKey;
				}
				set {
					itemKey = value;
				}
			}
			public long PurchaseDate {
				get {
					return purchaseDate;
				}
				set {
					purchaseDate = value;
				}
			}
			public System.Collections.Generic.List<ApiChannel.ObjectProperty> Properties {
				get {
					return properties;
				}
				set {
					properties = value;
				}
			}
			public void Serialize(PlayerIOClient.Internal.MPB.MessageWriter writer, object sizeCacheId) {
				if (Id != (string)null) {
					writer.WriteTag(1, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(Id);
				}
				if (ItemKey != (string)null) {
					writer.WriteTag(2, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(ItemKey);
				}
				// PurchaseDate 0 counts as unset and is omitted, matching the zero check in
				// CalculateSize.
				if (PurchaseDate != 0L) {
					writer.WriteTag(3, PlayerIOClient.Internal.MPB.WireFormatType.Varint);
					writer.WriteInt64(PurchaseDate);
				}
				if (null != Properties && Properties.Count > 0) {
					foreach (ApiChannel.ObjectProperty property in Properties) {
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
						// Id and ItemKey are both length-delimited strings. A varint arriving at
						// either field number throws rather than being coerced.
						if (wireType != PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited) {
							throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(1, "Id");
						}
						Id = reader.ReadString();
						break;
					case 2:
						if (wireType != PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited) {
							throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(2, "ItemKey");
						}
						ItemKey = reader.ReadString();
						break;
					case 3:
						if (wireType != PlayerIOClient.Internal.MPB.WireFormatType.Varint) {
							throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(3, "PurchaseDate");
						}
						PurchaseDate = reader.ReadInt64();
						break;
					case 4:
						if (wireType != PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited) {
							throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(4, "Properties");
						}
						if (null == Properties) {
							Properties = new System.Collections.Generic.List<ApiChannel.ObjectProperty>();
						}
						// Each property is decoded into a new ObjectProperty and appended, keeping
						// wire order.
						Properties.Add(reader.ReadMessage<ApiChannel.ObjectProperty>(new ApiChannel.ObjectProperty()));
						break;
					default:
						reader.Skip(fieldNumber, wireType);
						break;
					}
				}
			}
			/// <summary>
			/// Adds one tag plus a nested message size for each non-null property, under the same
			/// token, mirroring the Serialize loop.
			/// </summary>
			public int CalculateSize(object sizeCacheId) {
				if (cachedSizeId == sizeCacheId) {
					return cachedSize;
				}
				int size = 0;
				if (Id != (string)null) {
					size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(1) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(Id);
				}
				if (ItemKey != (string)null) {
					size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(2) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(ItemKey);
				}
				if (PurchaseDate != 0L) {
					size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(3) + PlayerIOClient.Internal.MPB.WireSize.GetInt64Size(PurchaseDate);
				}
				if (null != Properties && Properties.Count > 0) {
					foreach (ApiChannel.ObjectProperty property in Properties) {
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

		/// <summary>
		/// Same pattern as PayVaultReadHistoryCaller, but sends LastVersion with code 163 and
		/// converts a PayVaultRefreshOutput.
		/// </summary>
		public abstract class PayVaultRefreshCaller<T> {
			public ApiChannel Channel;
			private bool inUse;
			private Callback<T> onSuccess;
			/// <summary>
			/// Copied into a new args message at each call. Null leaves field 1 out of the request.
			/// </summary>
			public string LastVersion;
			public abstract T Convert(ApiChannel.PayVaultRefreshOutput output);
			public T Call() {
				return Convert(Channel.Call<ApiChannel.PayVaultRefreshArgs, ApiChannel.PayVaultRefreshOutput, PlayerIOError>(163, new ApiChannel.PayVaultRefreshArgs{ LastVersion = this.LastVersion }));
			}
			public void CallAsync(Callback<T> onSuccess, Callback<PlayerIOError> onError) {
				if (inUse) {
					throw new System.Exception("Caller already in use");
				}
				inUse = true;
				this.onSuccess = onSuccess;
				// Subject to the same once-only inUse guard, and uses the same code 163 as the
				// synchronous Call.
				Channel.Call<ApiChannel.PayVaultRefreshArgs, ApiChannel.PayVaultRefreshOutput, PlayerIOError>(163, new ApiChannel.PayVaultRefreshArgs{ LastVersion = this.LastVersion }, new Callback<ApiChannel.PayVaultRefreshOutput>(success), onError);
			}
			private void success(ApiChannel.PayVaultRefreshOutput output) {
				T result = Convert(output);
				if (onSuccess != (Callback<T>)null) {
					onSuccess(result);
				}
			}
		}

		/// <summary>
		/// Request carrying ids as repeated field-1 strings.
		/// </summary>
		public class PayVaultConsumeArgs : PlayerIOClient.Internal.MPB.IProtoMessage {
			private object cachedSizeId;
			private int cachedSize;
			private System.Collections.Generic.List<string> ids;
			public System.Collections.Generic.List<string> Ids {
				get {
					return ids;
				}
				set {
					ids = value;
				}
			}
			public void Serialize(PlayerIOClient.Internal.MPB.MessageWriter writer, object sizeCacheId) {
				// Null or empty Ids writes no bytes. Null entries inside the list are skipped, so
				// ["a", null, "b"] sends two entries.
				if (null != Ids && Ids.Count > 0) {
					foreach (string id in Ids) {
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
						if (null == Ids) {
							Ids = new System.Collections.Generic.List<string>();
						}
						// Ids is created on the first entry and appended to after that, so entries
						// keep their wire order.
						Ids.Add(reader.ReadString());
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
				if (null != Ids && Ids.Count > 0) {
					foreach (string id in Ids) {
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

		/// <summary>
		/// Same single-field wrapper shape as PayVaultRefreshOutput, decoding field 1 into a fresh
		/// PayVaultContents.
		/// </summary>
		public class PayVaultConsumeOutput : PlayerIOClient.Internal.MPB.IProtoMessage {
			public ApiChannel.PayVaultContents VaultContents {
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
				if (VaultContents != null) {
					writer.WriteTag(1, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteMessage(VaultContents, sizeCacheId);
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
						VaultContents = reader.ReadMessage<ApiChannel.PayVaultContents>(new ApiChannel.PayVaultContents());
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
				if (VaultContents != null) {
					size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(1) + PlayerIOClient.Internal.MPB.WireSize.GetMessageSize(VaultContents, sizeCacheId);
				}
				cachedSizeId = sizeCacheId;
				cachedSize = size;
				return size;
			}
			private ApiChannel.PayVaultContents vaultContents;
		}

		/// <summary>
		/// Sends Ids with code 166. The object initializer assigns the list reference rather than
		/// copying it, so the args message shares this list.
		/// </summary>
		public abstract class PayVaultConsumeCaller<T> {
			public ApiChannel Channel;
			private bool inUse;
			private Callback<T> onSuccess;
			public System.Collections.Generic.List<string> Ids;
			public abstract T Convert(ApiChannel.PayVaultConsumeOutput output);
			public T Call() {
				// The args are rebuilt on every Call, so Ids is read at call time, not when the
				// caller was set up.
				return Convert(Channel.Call<ApiChannel.PayVaultConsumeArgs, ApiChannel.PayVaultConsumeOutput, PlayerIOError>(166, new ApiChannel.PayVaultConsumeArgs{ Ids = this.Ids }));
			}
			public void CallAsync(Callback<T> onSuccess, Callback<PlayerIOError> onError) {
				if (inUse) {
					throw new System.Exception("Caller already in use");
				}
				inUse = true;
				this.onSuccess = onSuccess;
				// As with the other callers, this instance cannot start a second async call once
				// inUse is set.
				Channel.Call<ApiChannel.PayVaultConsumeArgs, ApiChannel.PayVaultConsumeOutput, PlayerIOError>(166, new ApiChannel.PayVaultConsumeArgs{ Ids = this.Ids }, new Callback<ApiChannel.PayVaultConsumeOutput>(success), onError);
			}
			private void success(ApiChannel.PayVaultConsumeOutput output) {
				T result = Convert(output);
				if (onSuccess != (Callback<T>)null) {
					onSuccess(result);
				}
			}
		}

		/// <summary>
		/// Message with an unsigned amount at field 1 and an optional reason string at field 2.
		/// </summary>
		public class identifier419 : PlayerIOClient.Internal.MPB.IProtoMessage {
			private object cachedSizeId;
			private int cachedSize;
			private uint amount;
			private string reason;
			public uint Amount {
				get {
					return amount;
				}
				set {
					amount = value;
				}
			}
			public string Reason {
				get {
					return reason;
				}
				set {
					reason = value;
				}
			}
			public void Serialize(PlayerIOClient.Internal.MPB.MessageWriter writer, object sizeCacheId) {
				// Amount is unsigned and written with WriteUInt32. Zero is omitted, like the
				// signed fields elsewhere.
				if (Amount != 0u) {
					writer.WriteTag(1, PlayerIOClient.Internal.MPB.WireFormatType.Varint);
					writer.WriteUInt32(Amount);
				}
				if (Reason != (string)null) {
					writer.WriteTag(2, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(Reason);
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
						// Reads with ReadUInt32 to match the unsigned writer, keeping the value
						// range 0 to uint.MaxValue on both sides.
						Amount = reader.ReadUInt32();
						break;
					case 2:
						if (wireType != PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited) {
							throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(2, "Reason");
						}
						Reason = reader.ReadString();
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
				// Uses GetUInt32Size to match the unsigned write in Serialize, so the size agrees
				// with the encoding actually produced.
				if (Amount != 0u) {
					size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(1) + PlayerIOClient.Internal.MPB.WireSize.GetUInt32Size(Amount);
				}
				if (Reason != (string)null) {
					size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(2) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(Reason);
				}
				cachedSizeId = sizeCacheId;
				cachedSize = size;
				return size;
			}
		}

		public partial class identifier422 : PlayerIOClient.Internal.MPB.IProtoMessage {
			/// <summary>
			/// identifier422 wraps one PayVaultContents at field 1 and writes it with the caller's
			/// sizeCacheId, like the other output wrappers.
			/// </summary>
			public ApiChannel.PayVaultContents VaultContents {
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
				if (VaultContents != null) {
					writer.WriteTag(1, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteMessage(VaultContents, sizeCacheId);
				}
			}
			/// <summary>
			/// Each field-1 entry replaces VaultContents with a freshly decoded object. Every other
			/// field number is skipped by wire type.
			/// </summary>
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
						VaultContents = reader.ReadMessage<ApiChannel.PayVaultContents>(new ApiChannel.PayVaultContents());
						break;
					default:
						reader.Skip(fieldNumber, wireType);
						break;
					}
				}
			}
			private ApiChannel.PayVaultContents vaultContents;
		}
	}
}
