#pragma warning disable 1591
namespace PlayerIOClient.Internal
{
    using PlayerIOClient;
    using PlayerIOClient.Internal;
    using System;
    using System.Collections.Generic;
    using Connection = PlayerIOClient.Internal.ApiChannel;

    public abstract partial class ApiChannel
    {
    			/// <summary>
    			/// Request with an unsigned amount (field 1, varint) and a reason string (field 2,
    			/// length-delimited); the caller class below builds one per call and sends it
    			/// through Channel.Call.
    			/// </summary>
    			public class Msg_SpendCurrency : Internal.MPB.IMessage
			{
    			/// <summary>
    			/// Holds the sizeCacheId passed to the last CalculateSize call, compared by
    			/// reference with ==. It starts as null, so a null sizeCacheId matches it on the
    			/// first call and returns the initial cachedSize of 0.
    			/// </summary>
    			private object cachedSizeId;
    			/// <summary>
    			/// Size from the most recent computation; it is only valid while the fields have
    			/// not changed since then.
    			/// </summary>
    			private int cachedSize;
    
    			/// <summary>
    			/// Zero counts as unset: Serialize and CalculateSize both skip it. A received
    			/// message with no field 1 therefore reads back as 0.
    			/// </summary>
    			private uint amount;
    
    			public uint Amount { get { return this.amount; } set { this.amount = value; } }
    
    			/// <summary>
    			/// Null counts as unset and is left off the wire. Any non-null value is written,
    			/// whatever its length.
    			/// </summary>
    			private string reason;
    
    			public string Reason { get { return this.reason; } set { this.reason = value; } }
    
    
    			/// <summary>
    			/// Writes field 1 and then field 2, in that order, each with its tag and value. Its
    			/// conditions must stay identical to CalculateSize, because an enclosing message's
    			/// length prefix is based on that size. sizeCacheId is accepted to match the
    			/// interface, but this message has no nested messages to pass it to.
    			/// </summary>
    			public void Serialize(Internal.MPB.MessageWriter writer, object sizeCacheId)
    			{
    				// A zero amount produces no bytes at all, so an all-default message serializes
    				// to an empty body.
    				if (this.Amount != 0)
    				{
    					writer.WriteTag(1, Internal.MPB.WireType.Varint);
    					writer.WriteUInt32(this.Amount);
    				}
    
    				// Only null is skipped; the reason is written as a length-delimited string
    				// under tag 2.
    				if (this.Reason != null)
    				{
    					writer.WriteTag(2, Internal.MPB.WireType.LengthDelimited);
    					writer.WriteString(this.Reason);
    				}
                }
                
                /// <summary>
                /// Reads headers until ReadHeader returns false and fills properties from the
                /// matching fields. Fields that are absent keep whatever the instance already held,
                /// so reusing an instance can leave old values in place. If a field appears more
                /// than once, the last value wins.
                /// </summary>
                public void Deserialize(Internal.MPB.MessageReader reader)
    			{
                    int fieldNumber;
                    Internal.MPB.WireFormatType wireType;
                    // ReadHeader returns each field's number and wire type. Its false return ends
                    // the loop, which is the only way out besides an exception.
                    while (reader.ReadHeader(out fieldNumber, out wireType))
                    {
                        // Each known case either breaks after reading its value or throws, so no
                        // case falls through to the next.
                        switch (fieldNumber)
                        {
                        case 1:
                            if (wireType == Internal.MPB.WireType.Varint)
                            {
                                this.Amount = reader.ReadUInt32();
                                break;
                            }
                            else
                            {
                                // Field 1 arriving with any wire type other than varint is treated
                                // as corrupt data, not skipped. The exception carries the field
                                // number and the property name.
                                throw new Internal.MPB.InvalidProtocolBufferException.ObjectCorruptedException(1, "Amount");
                            }
    
                        case 2:
                            if (wireType == Internal.MPB.WireType.LengthDelimited)
                            {
                                this.Reason = reader.ReadString();
                                break;
                            }
                            else
                            {
                                throw new Internal.MPB.InvalidProtocolBufferException.ObjectCorruptedException(2, "Reason");
                            }
                        
                            // Field numbers this class does not declare are skipped by their wire
                            // type, so the message still parses when it contains fields unknown
                            // here.
                            default:
                                reader.Skip(fieldNumber, wireType);
                                break;
                        }
                    }
    			}
    
                /// <summary>
                /// Returns the byte length Serialize would produce. A second call with the same
                /// sizeCacheId object returns the stored value without recomputing. Because of
                /// that, a caller that changes Amount or Reason must pass a new sizeCacheId object
                /// to get a fresh size.
                /// </summary>
                public int CalculateSize(object sizeCacheId)
                {
                    // The comparison is reference equality on object, so two distinct cache
                    // objects never share a cached size.
                    if (this.cachedSizeId == sizeCacheId)
                    {
                        return this.cachedSize;
                    }
    
                    var __size = 0;

    				if (this.Amount != 0)
    				{
    					// With protobuf varint encoding, a field-1 tag takes one byte. Amount 100
    					// fits in one value byte, giving 2 in total, while 300 needs two value
    					// bytes, giving 3.
    					__size += Internal.MPB.SizeCalculator.GetTagSize(1) + Internal.MPB.SizeCalculator.GetUInt32Size(this.Amount);
    				}
    
    				if (this.Reason != null)
    				{
    					__size += Internal.MPB.SizeCalculator.GetTagSize(2) + Internal.MPB.SizeCalculator.GetStringSize(this.Reason);
    				}
                    // The size is stored only after the whole sum is built. Nested GetMessageSize
                    // calls in other messages rely on this stored pair to reuse the result within
                    // one pass.
                    this.cachedSizeId = sizeCacheId;
                    this.cachedSize = __size;
                    return __size;
    			}
    
    		}
    
    		/// <summary>
    		/// Abstract caller: set Channel and the public request fields, then call Call or
    		/// CallAsync. A subclass supplies Convert to turn the Msg_ReceiveVaultContents response
    		/// into T.
    		/// </summary>
    		public abstract class Call_Msg_SpendCurrency<T>
    		{
    			/// <summary>
    			/// Must be assigned before Call or CallAsync. Both dereference it without a check.
    			/// </summary>
    			public Connection Channel;
    			/// <summary>
    			/// Set by the first CallAsync and never cleared in this class. Any later CallAsync
    			/// on the same instance therefore throws, so each asynchronous call needs its own
    			/// caller object.
    			/// </summary>
    			private bool inUse;
    			/// <summary>
    			/// Kept in a field because the private success method, not the caller's delegate,
    			/// is what gets handed to Channel.Call.
    			/// </summary>
    			private Callback<T> onSuccess;
    
    
    			/// <summary>
    			/// Copied into the request's Amount when the request is built. A value of 0 is
    			/// omitted from the serialized message.
    			/// </summary>
    			public uint Amount;
    
    			/// <summary>
    			/// Copied into the request's Reason. A null value leaves field 2 out of the
    			/// message.
    			/// </summary>
    			public string Reason;
    
    
    
    			/// <summary>
    			/// Maps the raw response to the caller's result type. Call and the asynchronous
    			/// success path both go through it.
    			/// </summary>
    			public abstract T Convert(Connection.Msg_ReceiveVaultContents output);
    
    
    			/// <summary>
    			/// Synchronous form: builds a request from the current field values, waits for
    			/// Channel.Call's response, and returns Convert of it. Unlike CallAsync, it neither
    			/// checks nor sets inUse.
    			/// </summary>
    			public T Call()
    			{
    				// The generic arguments give the request type, the response type and the error
    				// type; 172 is passed unchanged as the first argument.
    				return this.Convert(this.Channel.Call<Connection.Msg_SpendCurrency, Connection.Msg_ReceiveVaultContents, PlayerIOError>(172, new Connection.Msg_SpendCurrency() { Amount = this.Amount, Reason = this.Reason }));
    			}
    
    
    			/// <summary>
    			/// Asynchronous form. onSuccess receives the converted result, and onError is
    			/// handed to Channel.Call directly, without passing through this class.
    			/// </summary>
    			public void CallAsync(Callback<T> onSuccess, Callback<PlayerIOError> onError)
    			{
    				// Guards against starting a second asynchronous call on the same instance,
    				// since onSuccess is a single shared field.
    				if (this.inUse)
    				{
    					throw new Exception("Caller already in use");
    				}
    
    				// inUse and onSuccess are set before Channel.Call, so they are already in
    				// place if the channel invokes success before returning.
    				this.inUse = true;
    				this.onSuccess = onSuccess;
    				// The request is built from the public fields at this moment, so changing them
    				// afterwards does not affect this call.
    				this.Channel.Call<Connection.Msg_SpendCurrency, Connection.Msg_ReceiveVaultContents, PlayerIOError>(172, new Connection.Msg_SpendCurrency() { Amount = this.Amount, Reason = this.Reason }, success, onError);
    			}
    
    
    			/// <summary>
    			/// Completion handler passed to Channel.Call. It converts first and then invokes
    			/// the stored callback.
    			/// </summary>
    			private void success(Connection.Msg_ReceiveVaultContents output)
    			{
    				var converted = this.Convert(output);
    
    				// Convert still runs when no success callback was given; only the delivery of
    				// the result is skipped.
    				if (this.onSuccess != null)
    				{
    					this.onSuccess(converted);
    				}
    			}
    		}
    
    		public partial class Msg_ReceiveCurrency : Internal.MPB.IMessage
			{
                /// <summary>
                /// Size of the single optional field 1, a nested PlayerObjectList. It is cached per
                /// sizeCacheId in the same way as in the other messages.
                /// </summary>
                public int CalculateSize(object sizeCacheId)
                {
                    if (this.cachedSizeId == sizeCacheId)
                    {
                        return this.cachedSize;
                    }
    
                    var __size = 0;

    				// A null VaultContents contributes nothing. Otherwise the size is the tag plus
    				// the nested message's size, and passing sizeCacheId lets the nested list
    				// reuse its own cached size within the same pass.
    				if (this.VaultContents != null)
    				{
    					__size += Internal.MPB.SizeCalculator.GetTagSize(1) + Internal.MPB.SizeCalculator.GetMessageSize(this.VaultContents, sizeCacheId);
    				}
                    this.cachedSizeId = sizeCacheId;
                    this.cachedSize = __size;
                    return __size;
    			}
    
    		}
    
    		/// <summary>
    		/// Caller that sends a Msg_CreditCurrency built from Amount and Reason and converts the
    		/// Msg_ReceiveCurrency reply into T. It follows the same inUse and onSuccess rules as
    		/// Call_Msg_SpendCurrency.
    		/// </summary>
    		public abstract class Call_Msg_CreditCurrency<T>
    		{
    			public Connection Channel;
    			private bool inUse;
    			private Callback<T> onSuccess;
    
    
    			public uint Amount;
    
    			public string Reason;
    
    
    
    			/// <summary>
    			/// Receives the Msg_ReceiveCurrency reply, whose only shown content is the optional
    			/// VaultContents list.
    			/// </summary>
    			public abstract T Convert(Connection.Msg_ReceiveCurrency output);
    
    
    			public T Call()
    			{
    				// Synchronous call with first argument 169; it returns Convert of the reply
    				// and never touches inUse.
    				return this.Convert(this.Channel.Call<Connection.Msg_CreditCurrency, Connection.Msg_ReceiveCurrency, PlayerIOError>(169, new Connection.Msg_CreditCurrency() { Amount = this.Amount, Reason = this.Reason }));
    			}
    
    
    			public void CallAsync(Callback<T> onSuccess, Callback<PlayerIOError> onError)
    			{
    				if (this.inUse)
    				{
    					throw new Exception("Caller already in use");
    				}
    
    				this.inUse = true;
    				this.onSuccess = onSuccess;
    				// Uses the same argument 169 and the same request shape as Call, so both paths
    				// send identical requests for identical field values.
    				this.Channel.Call<Connection.Msg_CreditCurrency, Connection.Msg_ReceiveCurrency, PlayerIOError>(169, new Connection.Msg_CreditCurrency() { Amount = this.Amount, Reason = this.Reason }, success, onError);
    			}
    
    
    			/// <summary>
    			/// Runs Convert on the reply and then forwards the result to onSuccess if one was
    			/// supplied.
    			/// </summary>
    			private void success(Connection.Msg_ReceiveCurrency output)
    			{
    				var converted = this.Convert(output);
    
    				if (this.onSuccess != null)
    				{
    					this.onSuccess(converted);
    				}
    			}
    		}
    
    		/// <summary>
    		/// Response holding one optional nested PlayerObjectList under field 1.
    		/// Call_Msg_SpendCurrency converts it into its result.
    		/// </summary>
    		public class Msg_ReceiveVaultContents : Internal.MPB.IMessage
			{
    			private object cachedSizeId;
    			private int cachedSize;
    
    			/// <summary>
    			/// Null means field 1 was absent from the message or never set.
    			/// </summary>
    			private Connection.PlayerObjectList vaultContents;
    
    			public Connection.PlayerObjectList VaultContents { get { return this.vaultContents; } set { this.vaultContents = value; } }
    
    
    			/// <summary>
    			/// Writes the list as a length-delimited nested message. WriteMessage gets
    			/// sizeCacheId so the length prefix it writes can come from the size cached in the
    			/// same pass.
    			/// </summary>
    			public void Serialize(Internal.MPB.MessageWriter writer, object sizeCacheId)
    			{
    				if (this.VaultContents != null)
    				{
    					writer.WriteTag(1, Internal.MPB.WireType.LengthDelimited);
    					writer.WriteMessage(this.VaultContents, sizeCacheId);
    				}
                }
                
                public void Deserialize(Internal.MPB.MessageReader reader)
    			{
                    int fieldNumber;
                    Internal.MPB.WireFormatType wireType;
                    while (reader.ReadHeader(out fieldNumber, out wireType))
                    {
                        switch (fieldNumber)
                        {
                        case 1:
                            if (wireType == Internal.MPB.WireType.LengthDelimited)
                            {
                                // A fresh PlayerObjectList is filled for each occurrence of field
                                // 1. A repeated occurrence replaces the earlier list instead of
                                // merging into it.
                                this.VaultContents = reader.ReadMessage<Connection.PlayerObjectList>(new Connection.PlayerObjectList());
                                break;
                            }
                            else
                            {
                                throw new Internal.MPB.InvalidProtocolBufferException.ObjectCorruptedException(1, "VaultContents");
                            }
                        
                            default:
                                reader.Skip(fieldNumber, wireType);
                                break;
                        }
                    }
    			}
    
                /// <summary>
                /// Mirrors Serialize: zero when VaultContents is null, otherwise the tag size plus
                /// the nested message size.
                /// </summary>
                public int CalculateSize(object sizeCacheId)
                {
                    if (this.cachedSizeId == sizeCacheId)
                    {
                        return this.cachedSize;
                    }
    
                    var __size = 0;

    				if (this.VaultContents != null)
    				{
    					__size += Internal.MPB.SizeCalculator.GetTagSize(1) + Internal.MPB.SizeCalculator.GetMessageSize(this.VaultContents, sizeCacheId);
    				}
                    this.cachedSizeId = sizeCacheId;
                    this.cachedSize = __size;
                    return __size;
    			}
    
    		}
    
    		/// <summary>
    		/// Request carrying a repeated list of Msg_KeyValuePair items (field 1) and an optional
    		/// StoreItems flag (field 2).
    		/// </summary>
    		public class Msg_SpendItems : Internal.MPB.IMessage
			{
    			private object cachedSizeId;
    			private int cachedSize;
    
    			/// <summary>
    			/// Repeated field. Each non-null element becomes its own tagged field-1 entry on
    			/// the wire, kept in list order.
    			/// </summary>
    			private System.Collections.Generic.List<Connection.Msg_KeyValuePair> items;
    
    			public System.Collections.Generic.List<Connection.Msg_KeyValuePair> Items { get { return this.items; } set { this.items = value; } }
    
    			/// <summary>
    			/// False is the default and is not written; only true produces a field-2 entry.
    			/// </summary>
    			private bool storeItems;
    
    			public bool StoreItems { get { return this.storeItems; } set { this.storeItems = value; } }
    
    
    			public void Serialize(Internal.MPB.MessageWriter writer, object sizeCacheId)
    			{
    				// A null or empty list writes nothing. After Deserialize, that comes back as a
    				// null list rather than an empty one.
    				if (this.Items != null && this.Items.Count > 0)
                    {
                        foreach (var i0 in this.Items)
                        {
                            // Null elements are skipped here and in CalculateSize alike, which
                            // keeps the two in agreement. A list [a, null, b] serializes as two
                            // entries and reads back as [a, b].
                            if (i0 != null)
                            {
                                writer.WriteTag(1, Internal.MPB.WireType.LengthDelimited);
    					        writer.WriteMessage(i0, sizeCacheId);
                            }
                        }
    				}
    
    				// When written, the flag is a varint under tag 2, so the true case adds the
    				// tag plus one boolean value.
    				if (this.StoreItems)
    				{
    					writer.WriteTag(2, Internal.MPB.WireType.Varint);
    					writer.WriteBool(this.StoreItems);
    				}
                }
                
                /// <summary>
                /// Reads repeated field-1 entries by appending each one to Items, and field 2 as a
                /// bool. The wire types are checked in the same way as in the other messages.
                /// </summary>
                public void Deserialize(Internal.MPB.MessageReader reader)
    			{
                    int fieldNumber;
                    Internal.MPB.WireFormatType wireType;
                    while (reader.ReadHeader(out fieldNumber, out wireType))
                    {
                        switch (fieldNumber)
                        {
                        case 1:
                            if (wireType == Internal.MPB.WireType.LengthDelimited)
                            {
                                // The list is created only when the first item arrives. If Items
                                // already held a list, new items are appended to it, so reusing an
                                // instance accumulates entries.
                                if (this.Items == null)
                                {
                                    this.Items = new System.Collections.Generic.List<Connection.Msg_KeyValuePair>();
                                }

                                // Each element is read into its own new Msg_KeyValuePair, so no
                                // two entries share an instance.
                                this.Items.Add(reader.ReadMessage<Connection.Msg_KeyValuePair>(new Connection.Msg_KeyValuePair()));
                                break;
                            }
                            else
                            {
                                throw new Internal.MPB.InvalidProtocolBufferException.ObjectCorruptedException(1, "Items");
                            }
    
                        case 2:
                            if (wireType == Internal.MPB.WireType.Varint)
                            {
                                // If field 2 appears more than once, the last value read wins.
                                this.StoreItems = reader.ReadBool();
                                break;
                            }
                            else
                            {
                                throw new Internal.MPB.InvalidProtocolBufferException.ObjectCorruptedException(2, "StoreItems");
                            }
                        
                            default:
                                reader.Skip(fieldNumber, wireType);
                                break;
                        }
                    }
    			}
    
                /// <summary>
                /// Sum of one tag plus nested size for each non-null item, plus the flag entry when
                /// StoreItems is true. For two non-null items and StoreItems true, that gives
                /// 2×(tag + item size) + tag + bool size.
                /// </summary>
                public int CalculateSize(object sizeCacheId)
                {
                    if (this.cachedSizeId == sizeCacheId)
                    {
                        return this.cachedSize;
                    }
    
                    var __size = 0;

    				// Uses the same null and empty checks as Serialize. Any change to one must be
    				// made to the other, or the length prefixes will disagree with the written
    				// bytes.
    				if (this.Items != null && this.Items.Count > 0)
                    {
                        foreach (var i0 in this.Items)
                        {
                            if (i0 != null)
                            {
                                __size += Internal.MPB.SizeCalculator.GetTagSize(1) + Internal.MPB.SizeCalculator.GetMessageSize(i0, sizeCacheId);
                            }
                        }
    				}
    
    				// A false flag adds nothing, matching its omission in Serialize.
    				if (this.StoreItems)
    				{
    					__size += Internal.MPB.SizeCalculator.GetTagSize(2) + Internal.MPB.SizeCalculator.GetBoolSize(this.StoreItems);
    				}
                    this.cachedSizeId = sizeCacheId;
                    this.cachedSize = __size;
                    return __size;
    			}
    
    		}

    		/// <summary>
    		/// Nested item entry: an optional ItemKey string (field 1) and a repeated Payload of
    		/// Msg_ValueObject (field 2). It appears inside several request messages in this file.
    		/// </summary>
    		public class Msg_KeyValuePair : Internal.MPB.IMessage
			{
    			private object cachedSizeId;
    			private int cachedSize;

    			private string itemKey;
    
    			public string ItemKey { get { return this.itemKey; } set { this.itemKey = value; } }
    
    			/// <summary>
    			/// Repeated field, serialized as one tagged entry per non-null element in list
    			/// order.
    			/// </summary>
    			private System.Collections.Generic.List<Connection.Msg_ValueObject> payload;
    
    			public System.Collections.Generic.List<Connection.Msg_ValueObject> Payload { get { return this.payload; } set { this.payload = value; } }
    
    
    			/// <summary>
    			/// Writes the key first and then each payload entry. Field order here matches the
    			/// order CalculateSize sums them, although the sum itself does not depend on order.
    			/// </summary>
    			public void Serialize(Internal.MPB.MessageWriter writer, object sizeCacheId)
    			{
    				if (this.ItemKey != null)
    				{
    					writer.WriteTag(1, Internal.MPB.WireType.LengthDelimited);
    					writer.WriteString(this.ItemKey);
    				}

    				// An empty or null payload list contributes no bytes, and both cases read back
    				// as null.
    				if (this.Payload != null && this.Payload.Count > 0)
                    {
                        foreach (var i0 in this.Payload)
                        {
                            if (i0 != null)
                            {
                                writer.WriteTag(2, Internal.MPB.WireType.LengthDelimited);
    					        writer.WriteMessage(i0, sizeCacheId);
                            }
                        }
    				}
                }
                
                /// <summary>
                /// The key is read as a string, and payload entries are appended one by one. An
                /// unknown field is skipped, and a known field with the wrong wire type throws.
                /// </summary>
                public void Deserialize(Internal.MPB.MessageReader reader)
    			{
                    int fieldNumber;
                    Internal.MPB.WireFormatType wireType;
                    while (reader.ReadHeader(out fieldNumber, out wireType))
                    {
                        switch (fieldNumber)
                        {
                        case 1:
                            if (wireType == Internal.MPB.WireType.LengthDelimited)
                            {
                                // A second field-1 entry overwrites the first key.
                                this.ItemKey = reader.ReadString();
                                break;
                            }
                            else
                            {
                                throw new Internal.MPB.InvalidProtocolBufferException.ObjectCorruptedException(1, "ItemKey");
                            }
    
                        case 2:
                            if (wireType == Internal.MPB.WireType.LengthDelimited)
                            {
                                // The list is created lazily on the first payload entry. An
                                // existing list on a reused instance is appended to, not replaced.
                                if (this.Payload == null)
                                {
                                    this.Payload = new System.Collections.Generic.List<Connection.Msg_ValueObject>();
                                }

                                this.Payload.Add(reader.ReadMessage<Connection.Msg_ValueObject>(new Connection.Msg_ValueObject()));
                                break;
                            }
                            else
                            {
                                throw new Internal.MPB.InvalidProtocolBufferException.ObjectCorruptedException(2, "Payload");
                            }
                        
                            default:
                                reader.Skip(fieldNumber, wireType);
                                break;
                        }
                    }
    			}
    
                /// <summary>
                /// Adds the key's tag and string size when the key is non-null, then one tag plus
                /// nested size for each non-null payload element. The result is cached under
                /// sizeCacheId.
                /// </summary>
                public int CalculateSize(object sizeCacheId)
                {
                    if (this.cachedSizeId == sizeCacheId)
                    {
                        return this.cachedSize;
                    }
    
                    var __size = 0;

    				if (this.ItemKey != null)
    				{
    					__size += Internal.MPB.SizeCalculator.GetTagSize(1) + Internal.MPB.SizeCalculator.GetStringSize(this.ItemKey);
    				}

    				// sizeCacheId is forwarded to each Msg_ValueObject so its own cached size can
    				// be reused when Serialize later writes its length prefix.
    				if (this.Payload != null && this.Payload.Count > 0)
                    {
                        foreach (var i0 in this.Payload)
                        {
                            if (i0 != null)
                            {
                                __size += Internal.MPB.SizeCalculator.GetTagSize(2) + Internal.MPB.SizeCalculator.GetMessageSize(i0, sizeCacheId);
                            }
                        }
    				}
                    this.cachedSizeId = sizeCacheId;
                    this.cachedSize = __size;
                    return __size;
    			}
    
    		}
    
    		/// <summary>
    		/// Response with the same shape as Msg_ReceiveVaultContents: one optional
    		/// PlayerObjectList under field 1. Call_Msg_SpendItems converts it.
    		/// </summary>
    		public class Msg_ReceiveVaultChangeReport : Internal.MPB.IMessage
			{
    			private object cachedSizeId;
    			private int cachedSize;
    
    			private Connection.PlayerObjectList vaultContents;
    
    			public Connection.PlayerObjectList VaultContents { get { return this.vaultContents; } set { this.vaultContents = value; } }
    
    
    			public void Serialize(Internal.MPB.MessageWriter writer, object sizeCacheId)
    			{
    				if (this.VaultContents != null)
    				{
    					writer.WriteTag(1, Internal.MPB.WireType.LengthDelimited);
    					writer.WriteMessage(this.VaultContents, sizeCacheId);
    				}
                }
                
                /// <summary>
                /// Only field 1 is recognized. Any other field number is skipped according to its
                /// wire type.
                /// </summary>
                public void Deserialize(Internal.MPB.MessageReader reader)
    			{
                    int fieldNumber;
                    Internal.MPB.WireFormatType wireType;
                    while (reader.ReadHeader(out fieldNumber, out wireType))
                    {
                        switch (fieldNumber)
                        {
                        case 1:
                            if (wireType == Internal.MPB.WireType.LengthDelimited)
                            {
                                // Each occurrence builds and assigns a new list, so the last one
                                // read is kept.
                                this.VaultContents = reader.ReadMessage<Connection.PlayerObjectList>(new Connection.PlayerObjectList());
                                break;
                            }
                            else
                            {
                                throw new Internal.MPB.InvalidProtocolBufferException.ObjectCorruptedException(1, "VaultContents");
                            }
                        
                            default:
                                reader.Skip(fieldNumber, wireType);
                                break;
                        }
                    }
    			}
    
                /// <summary>
                /// Zero bytes when VaultContents is null. Otherwise the tag plus the nested list's
                /// size, computed with the shared sizeCacheId.
                /// </summary>
                public int CalculateSize(object sizeCacheId)
                {
                    if (this.cachedSizeId == sizeCacheId)
                    {
                        return this.cachedSize;
                    }
    
                    var __size = 0;

    				if (this.VaultContents != null)
    				{
    					__size += Internal.MPB.SizeCalculator.GetTagSize(1) + Internal.MPB.SizeCalculator.GetMessageSize(this.VaultContents, sizeCacheId);
    				}
                    this.cachedSizeId = sizeCacheId;
                    this.cachedSize = __size;
                    return __size;
    			}
    
    		}
    
    		/// <summary>
    		/// Caller that sends a Msg_SpendItems built from Items and StoreItems and converts the
    		/// Msg_ReceiveVaultChangeReport reply into T.
    		/// </summary>
    		public abstract class Call_Msg_SpendItems<T>
    		{
    			public Connection Channel;
    			private bool inUse;
    			private Callback<T> onSuccess;
    
    
    			/// <summary>
    			/// The request receives this same list reference, not a copy. Changes made to the
    			/// list before serialization therefore show up in what is sent.
    			/// </summary>
    			public System.Collections.Generic.List<Connection.Msg_KeyValuePair> Items;
    
    			public bool StoreItems;
    
    
    
    			/// <summary>
    			/// Produces the caller's result from the change-report response.
    			/// </summary>
    			public abstract T Convert(Connection.Msg_ReceiveVaultChangeReport output);
    
    
    			public T Call()
    			{
    				// Synchronous path with first argument 175. The request's Items is the same
    				// list object held by this caller.
    				return this.Convert(this.Channel.Call<Connection.Msg_SpendItems, Connection.Msg_ReceiveVaultChangeReport, PlayerIOError>(175, new Connection.Msg_SpendItems() { Items = this.Items, StoreItems = this.StoreItems }));
    			}
    
    
    			public void CallAsync(Callback<T> onSuccess, Callback<PlayerIOError> onError)
    			{
    				if (this.inUse)
    				{
    					throw new Exception("Caller already in use");
    				}
    
    				this.inUse = true;
    				this.onSuccess = onSuccess;
    				// Same request and argument as Call. The inUse guard above makes this usable
    				// once per instance.
    				this.Channel.Call<Connection.Msg_SpendItems, Connection.Msg_ReceiveVaultChangeReport, PlayerIOError>(175, new Connection.Msg_SpendItems() { Items = this.Items, StoreItems = this.StoreItems }, success, onError);
    			}
    
    
    			/// <summary>
    			/// Converts the reply before checking onSuccess, so Convert runs on every
    			/// successful reply.
    			/// </summary>
    			private void success(Connection.Msg_ReceiveVaultChangeReport output)
    			{
    				var converted = this.Convert(output);
    
    				if (this.onSuccess != null)
    				{
    					this.onSuccess(converted);
    				}
    			}
    		}
    
    		/// <summary>
    		/// Request carrying only a repeated list of Msg_KeyValuePair items under field 1.
    		/// </summary>
    		public class Msg_UnlockItems : Internal.MPB.IMessage
			{
    			private object cachedSizeId;
    			private int cachedSize;
    
    			private System.Collections.Generic.List<Connection.Msg_KeyValuePair> items;
    
    			public System.Collections.Generic.List<Connection.Msg_KeyValuePair> Items { get { return this.items; } set { this.items = value; } }
    
    
    			/// <summary>
    			/// Writes one tagged nested entry per non-null item. A null or empty list gives an
    			/// empty message body.
    			/// </summary>
    			public void Serialize(Internal.MPB.MessageWriter writer, object sizeCacheId)
    			{
    				if (this.Items != null && this.Items.Count > 0)
                    {
                        foreach (var i0 in this.Items)
                        {
                            if (i0 != null)
                            {
                                writer.WriteTag(1, Internal.MPB.WireType.LengthDelimited);
    					        writer.WriteMessage(i0, sizeCacheId);
                            }
                        }
    				}
                }
                
                public void Deserialize(Internal.MPB.MessageReader reader)
    			{
                    int fieldNumber;
                    Internal.MPB.WireFormatType wireType;
                    while (reader.ReadHeader(out fieldNumber, out wireType))
                    {
                        switch (fieldNumber)
                        {
                        case 1:
                            if (wireType == Internal.MPB.WireType.LengthDelimited)
                            {
                                // Lazily creates Items on the first entry, so a message without
                                // field 1 leaves Items null.
                                if (this.Items == null)
                                {
                                    this.Items = new System.Collections.Generic.List<Connection.Msg_KeyValuePair>();
                                }

                                this.Items.Add(reader.ReadMessage<Connection.Msg_KeyValuePair>(new Connection.Msg_KeyValuePair()));
                                break;
                            }
                            else
                            {
                                throw new Internal.MPB.InvalidProtocolBufferException.ObjectCorruptedException(1, "Items");
                            }
                        
                            default:
                                reader.Skip(fieldNumber, wireType);
                                break;
                        }
                    }
    			}
    
                /// <summary>
                /// One tag plus nested size per non-null item, using the same skip rules as
                /// Serialize.
                /// </summary>
                public int CalculateSize(object sizeCacheId)
                {
                    if (this.cachedSizeId == sizeCacheId)
                    {
                        return this.cachedSize;
                    }
    
                    var __size = 0;

    				if (this.Items != null && this.Items.Count > 0)
                    {
                        foreach (var i0 in this.Items)
                        {
                            if (i0 != null)
                            {
                                __size += Internal.MPB.SizeCalculator.GetTagSize(1) + Internal.MPB.SizeCalculator.GetMessageSize(i0, sizeCacheId);
                            }
                        }
    				}
                    this.cachedSizeId = sizeCacheId;
                    this.cachedSize = __size;
                    return __size;
    			}
    
    		}
    
    		/// <summary>
    		/// Response with one optional PlayerObjectList under field 1. Call_Msg_UnlockItems
    		/// converts it.
    		/// </summary>
    		public class Msg_ReceiveUnlockFromEarnedItems : Internal.MPB.IMessage
			{
    			private object cachedSizeId;
    			private int cachedSize;
    
    			private Connection.PlayerObjectList vaultContents;
    
    			public Connection.PlayerObjectList VaultContents { get { return this.vaultContents; } set { this.vaultContents = value; } }
    
    
    			public void Serialize(Internal.MPB.MessageWriter writer, object sizeCacheId)
    			{
    				if (this.VaultContents != null)
    				{
    					writer.WriteTag(1, Internal.MPB.WireType.LengthDelimited);
    					writer.WriteMessage(this.VaultContents, sizeCacheId);
    				}
                }
                
                /// <summary>
                /// Reads field 1 into a new PlayerObjectList. A wrong wire type throws, and any
                /// other field is skipped.
                /// </summary>
                public void Deserialize(Internal.MPB.MessageReader reader)
    			{
                    int fieldNumber;
                    Internal.MPB.WireFormatType wireType;
                    while (reader.ReadHeader(out fieldNumber, out wireType))
                    {
                        switch (fieldNumber)
                        {
                        case 1:
                            if (wireType == Internal.MPB.WireType.LengthDelimited)
                            {
                                this.VaultContents = reader.ReadMessage<Connection.PlayerObjectList>(new Connection.PlayerObjectList());
                                break;
                            }
                            else
                            {
                                throw new Internal.MPB.InvalidProtocolBufferException.ObjectCorruptedException(1, "VaultContents");
                            }
                        
                            default:
                                reader.Skip(fieldNumber, wireType);
                                break;
                        }
                    }
    			}
    
                /// <summary>
                /// Zero when VaultContents is null; otherwise the tag plus the nested size. The
                /// result is cached per sizeCacheId.
                /// </summary>
                public int CalculateSize(object sizeCacheId)
                {
                    if (this.cachedSizeId == sizeCacheId)
                    {
                        return this.cachedSize;
                    }
    
                    var __size = 0;

    				if (this.VaultContents != null)
    				{
    					__size += Internal.MPB.SizeCalculator.GetTagSize(1) + Internal.MPB.SizeCalculator.GetMessageSize(this.VaultContents, sizeCacheId);
    				}
                    this.cachedSizeId = sizeCacheId;
                    this.cachedSize = __size;
                    return __size;
    			}
    
    		}
    
    		/// <summary>
    		/// Caller that sends a Msg_UnlockItems built from Items and converts the
    		/// Msg_ReceiveUnlockFromEarnedItems reply into T.
    		/// </summary>
    		public abstract class Call_Msg_UnlockItems<T>
    		{
    			public Connection Channel;
    			private bool inUse;
    			private Callback<T> onSuccess;
    
    
    			public System.Collections.Generic.List<Connection.Msg_KeyValuePair> Items;
    
    
    
    			public abstract T Convert(Connection.Msg_ReceiveUnlockFromEarnedItems output);
    
    
    			public T Call()
    			{
    				// Synchronous path with first argument 178. It passes the Items reference
    				// straight into the request.
    				return this.Convert(this.Channel.Call<Connection.Msg_UnlockItems, Connection.Msg_ReceiveUnlockFromEarnedItems, PlayerIOError>(178, new Connection.Msg_UnlockItems() { Items = this.Items }));
    			}
    
    
    			public void CallAsync(Callback<T> onSuccess, Callback<PlayerIOError> onError)
    			{
    				if (this.inUse)
    				{
    					throw new Exception("Caller already in use");
    				}
    
    				this.inUse = true;
    				this.onSuccess = onSuccess;
    				// Asynchronous path with the same argument and request. onError goes directly
    				// to the channel.
    				this.Channel.Call<Connection.Msg_UnlockItems, Connection.Msg_ReceiveUnlockFromEarnedItems, PlayerIOError>(178, new Connection.Msg_UnlockItems() { Items = this.Items }, success, onError);
    			}
    
    
    			/// <summary>
    			/// Applies Convert and then calls onSuccess only when it is non-null.
    			/// </summary>
    			private void success(Connection.Msg_ReceiveUnlockFromEarnedItems output)
    			{
    				var converted = this.Convert(output);
    
    				if (this.onSuccess != null)
    				{
    					this.onSuccess(converted);
    				}
    			}
    		}
    
    		/// <summary>
    		/// Request with a Provider string (field 1), repeated Msg_KeyValue purchase arguments
    		/// (field 2) and repeated Msg_KeyValuePair items (field 3).
    		/// </summary>
    		public class Msg_BuyFromProvider : Internal.MPB.IMessage
			{
    			private object cachedSizeId;
    			private int cachedSize;
    
    			private string provider;
    
    			public string Provider { get { return this.provider; } set { this.provider = value; } }
    
    			/// <summary>
    			/// Repeated field of Msg_KeyValue entries. Call_Msg_BuyFromProvider fills it from a
    			/// dictionary.
    			/// </summary>
    			private System.Collections.Generic.List<Connection.Msg_KeyValue> purchaseArguments;
    
    			public System.Collections.Generic.List<Connection.Msg_KeyValue> PurchaseArguments { get { return this.purchaseArguments; } set { this.purchaseArguments = value; } }
    
    			/// <summary>
    			/// Repeated field of item entries written under tag 3, so the two lists stay
    			/// distinct on the wire even though both are length-delimited.
    			/// </summary>
    			private System.Collections.Generic.List<Connection.Msg_KeyValuePair> items;
    
    			public System.Collections.Generic.List<Connection.Msg_KeyValuePair> Items { get { return this.items; } set { this.items = value; } }
    
    
    			/// <summary>
    			/// Writes the provider, then every non-null argument, then every non-null item.
    			/// Each list element gets its own tag, and nulls and empty lists are left out.
    			/// </summary>
    			public void Serialize(Internal.MPB.MessageWriter writer, object sizeCacheId)
    			{
    				if (this.Provider != null)
    				{
    					writer.WriteTag(1, Internal.MPB.WireType.LengthDelimited);
    					writer.WriteString(this.Provider);
    				}

    				// A null or empty argument list writes nothing under tag 2.
    				if (this.PurchaseArguments != null && this.PurchaseArguments.Count > 0)
                    {
                        foreach (var i0 in this.PurchaseArguments)
                        {
                            if (i0 != null)
                            {
                                writer.WriteTag(2, Internal.MPB.WireType.LengthDelimited);
    					        writer.WriteMessage(i0, sizeCacheId);
                            }
                        }
    				}

    				// Items go under tag 3. Skipped nulls keep this consistent with the per-item
    				// sum in CalculateSize.
    				if (this.Items != null && this.Items.Count > 0)
                    {
                        foreach (var i0 in this.Items)
                        {
                            if (i0 != null)
                            {
                                writer.WriteTag(3, Internal.MPB.WireType.LengthDelimited);
    					        writer.WriteMessage(i0, sizeCacheId);
                            }
                        }
    				}
                }
                
                /// <summary>
                /// Dispatches on field numbers 1 to 3. Each repeated field gets its own lazily
                /// created list, and a wrong wire type on any known field throws.
                /// </summary>
                public void Deserialize(Internal.MPB.MessageReader reader)
    			{
                    int fieldNumber;
                    Internal.MPB.WireFormatType wireType;
                    while (reader.ReadHeader(out fieldNumber, out wireType))
                    {
                        switch (fieldNumber)
                        {
                        case 1:
                            if (wireType == Internal.MPB.WireType.LengthDelimited)
                            {
                                this.Provider = reader.ReadString();
                                break;
                            }
                            else
                            {
                                throw new Internal.MPB.InvalidProtocolBufferException.ObjectCorruptedException(1, "Provider");
                            }
    
                        case 2:
                            if (wireType == Internal.MPB.WireType.LengthDelimited)
                            {
                                // Created on the first argument entry. An existing list on a
                                // reused instance keeps its old entries and has new ones appended.
                                if (this.PurchaseArguments == null)
                                {
                                    this.PurchaseArguments = new System.Collections.Generic.List<Connection.Msg_KeyValue>();
                                }

                                this.PurchaseArguments.Add(reader.ReadMessage<Connection.Msg_KeyValue>(new Connection.Msg_KeyValue()));
                                break;
                            }
                            else
                            {
                                throw new Internal.MPB.InvalidProtocolBufferException.ObjectCorruptedException(2, "PurchaseArguments");
                            }
    
                        // Field 3 is handled just like field 2 but fills Items with
                        // Msg_KeyValuePair instances.
                        case 3:
                            if (wireType == Internal.MPB.WireType.LengthDelimited)
                            {
                                if (this.Items == null)
                                {
                                    this.Items = new System.Collections.Generic.List<Connection.Msg_KeyValuePair>();
                                }

                                this.Items.Add(reader.ReadMessage<Connection.Msg_KeyValuePair>(new Connection.Msg_KeyValuePair()));
                                break;
                            }
                            else
                            {
                                throw new Internal.MPB.InvalidProtocolBufferException.ObjectCorruptedException(3, "Items");
                            }
                        
                            default:
                                reader.Skip(fieldNumber, wireType);
                                break;
                        }
                    }
    			}
    
                /// <summary>
                /// Sum of the provider's tag and string size, one tag plus nested size per non-null
                /// argument, and the same per non-null item. For example, a provider plus two
                /// arguments and one item adds four tags in total.
                /// </summary>
                public int CalculateSize(object sizeCacheId)
                {
                    if (this.cachedSizeId == sizeCacheId)
                    {
                        return this.cachedSize;
                    }
    
                    var __size = 0;

    				if (this.Provider != null)
    				{
    					__size += Internal.MPB.SizeCalculator.GetTagSize(1) + Internal.MPB.SizeCalculator.GetStringSize(this.Provider);
    				}

    				if (this.PurchaseArguments != null && this.PurchaseArguments.Count > 0)
                    {
                        foreach (var i0 in this.PurchaseArguments)
                        {
                            if (i0 != null)
                            {
                                __size += Internal.MPB.SizeCalculator.GetTagSize(2) + Internal.MPB.SizeCalculator.GetMessageSize(i0, sizeCacheId);
                            }
                        }
    				}

    				if (this.Items != null && this.Items.Count > 0)
                    {
                        foreach (var i0 in this.Items)
                        {
                            if (i0 != null)
                            {
                                __size += Internal.MPB.SizeCalculator.GetTagSize(3) + Internal.MPB.SizeCalculator.GetMessageSize(i0, sizeCacheId);
                            }
                        }
    				}
                    this.cachedSizeId = sizeCacheId;
                    this.cachedSize = __size;
                    return __size;
    			}
    
    		}
    
    		/// <summary>
    		/// Response holding a repeated list of Msg_KeyValue entries under field 1.
    		/// Call_Msg_BuyFromProvider converts it into its result.
    		/// </summary>
    		public class Msg_ProviderArguments : Internal.MPB.IMessage
			{
    			private object cachedSizeId;
    			private int cachedSize;
    
    			private System.Collections.Generic.List<Connection.Msg_KeyValue> providerArguments;
    
    			public System.Collections.Generic.List<Connection.Msg_KeyValue> ProviderArguments { get { return this.providerArguments; } set { this.providerArguments = value; } }
    
    
    			public void Serialize(Internal.MPB.MessageWriter writer, object sizeCacheId)
    			{
    				if (this.ProviderArguments != null && this.ProviderArguments.Count > 0)
                    {
                        foreach (var i0 in this.ProviderArguments)
                        {
                            if (i0 != null)
                            {
                                writer.WriteTag(1, Internal.MPB.WireType.LengthDelimited);
    					        writer.WriteMessage(i0, sizeCacheId);
                            }
                        }
    				}
                }
                
                /// <summary>
                /// Appends each field-1 entry to ProviderArguments, creating the list on the first
                /// one. Other fields are skipped, and a wrong wire type on field 1 throws.
                /// </summary>
                public void Deserialize(Internal.MPB.MessageReader reader)
    			{
                    int fieldNumber;
                    Internal.MPB.WireFormatType wireType;
                    while (reader.ReadHeader(out fieldNumber, out wireType))
                    {
                        switch (fieldNumber)
                        {
                        case 1:
                            if (wireType == Internal.MPB.WireType.LengthDelimited)
                            {
                                if (this.ProviderArguments == null)
                                {
                                    this.ProviderArguments = new System.Collections.Generic.List<Connection.Msg_KeyValue>();
                                }

                                this.ProviderArguments.Add(reader.ReadMessage<Connection.Msg_KeyValue>(new Connection.Msg_KeyValue()));
                                break;
                            }
                            else
                            {
                                throw new Internal.MPB.InvalidProtocolBufferException.ObjectCorruptedException(1, "ProviderArguments");
                            }
                        
                            default:
                                reader.Skip(fieldNumber, wireType);
                                break;
                        }
                    }
    			}
    
                /// <summary>
                /// One tag plus nested size per non-null argument, with the same null and empty
                /// handling as Serialize. The result is cached under sizeCacheId.
                /// </summary>
                public int CalculateSize(object sizeCacheId)
                {
                    if (this.cachedSizeId == sizeCacheId)
                    {
                        return this.cachedSize;
                    }
    
                    var __size = 0;

    				if (this.ProviderArguments != null && this.ProviderArguments.Count > 0)
                    {
                        foreach (var i0 in this.ProviderArguments)
                        {
                            if (i0 != null)
                            {
                                __size += Internal.MPB.SizeCalculator.GetTagSize(1) + Internal.MPB.SizeCalculator.GetMessageSize(i0, sizeCacheId);
                            }
                        }
    				}
                    this.cachedSizeId = sizeCacheId;
                    this.cachedSize = __size;
                    return __size;
    			}
    
    		}
    
    		public abstract partial class Call_Msg_BuyFromProvider<T>
    		{
    			/// <summary>
    			/// Caller for the provider purchase. It must have Channel set, and it is used
    			/// through Call with Provider, PurchaseArguments and Items filled in.
    			/// </summary>
    			public Connection Channel;
    			private bool inUse;
    			private Callback<T> onSuccess;
    
    
    			public string Provider;
    
    			/// <summary>
    			/// Held as a dictionary here, while the request message needs a list of
    			/// Msg_KeyValue. Call converts it through KeyValue.Convert each time it builds a
    			/// request.
    			/// </summary>
    			public System.Collections.Generic.Dictionary<string, string> PurchaseArguments;
    
    			/// <summary>
    			/// Passed to the request by reference, without conversion.
    			/// </summary>
    			public System.Collections.Generic.List<Connection.Msg_KeyValuePair> Items;
    
    
    
    			/// <summary>
    			/// Builds the caller's result from the Msg_ProviderArguments reply.
    			/// </summary>
    			public abstract T Convert(Connection.Msg_ProviderArguments output);
    
    
    			/// <summary>
    			/// Synchronous call with first argument 181. It builds the request from the current
    			/// fields and returns Convert of the reply.
    			/// </summary>
    			public T Call()
    			{
    				// Of the three fields, only PurchaseArguments is converted; Provider and Items
    				// are assigned as they are.
    				return this.Convert(this.Channel.Call<Connection.Msg_BuyFromProvider, Connection.Msg_ProviderArguments, PlayerIOError>(181, new Connection.Msg_BuyFromProvider() { Provider = this.Provider, PurchaseArguments = KeyValue.Convert(this.PurchaseArguments), Items = this.Items }));
    			}
    		}
    	}
}
#pragma warning restore 1591
