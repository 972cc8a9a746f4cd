/*
 * Defines request callers and the wire messages they send and receive over an ApiChannel. A caller
 * holds a Channel, builds an input message from its public fields, and passes it with a fixed
 * number to Channel.Call, through a blocking Call, a callback-based CallAsync, or both. On a
 * successful async reply its private success method either converts the output into the caller's
 * result or ignores it, then invokes the stored callback. Each message class implements
 * MPB.IMessage with Serialize, Deserialize and CalculateSize. These three must agree on field
 * numbers, wire types and which values are skipped.
 */
using System;
using System.Collections.Generic;
using Channel = PlayerIOClient.Internal.ApiChannel;

namespace PlayerIOClient.Internal
{
	public abstract partial class ApiChannel
	{		
		#region References used by other classes
		/// <summary>
		/// Base for callers whose request carries no data; subclasses supply Convert to turn the
		/// JustChannelOutput into T. Call can be repeated, but one instance serves only one
		/// CallAsync.
		/// </summary>
		public abstract class ConfigProvider<T>
			{
			/// <summary>
			/// Must be assigned before Call or CallAsync, both of which dereference it.
			/// </summary>
			public Channel Channel;
			/// <summary>
			/// Guards CallAsync. It is set on the first async call and never reset in this class,
			/// so a second CallAsync on the same instance throws, even after the first has
			/// finished.
			/// </summary>
			private bool inUse;
			/// <summary>
			/// Stored by CallAsync and read later by success; it may be null, in which case the
			/// converted result is dropped.
			/// </summary>
			private Callback<T> onSuccess;
			public abstract T Convert(JustChannelOutput output);
			/// <summary>
			/// Blocking path: sends an empty JustChannelInput with 301 and converts what
			/// Channel.Call returns. It neither checks nor sets inUse, so it works before or after
			/// CallAsync.
			/// </summary>
			public T Call()
			{
				return Convert(Channel.Call<JustChannelInput, JustChannelOutput, PlayerIOError>(301, new JustChannelInput()));
			}
			/// <summary>
			/// onError goes straight to the channel and never passes through this object; only the
			/// success path is routed back here so Convert can run first.
			/// </summary>
			public void CallAsync(Callback<T> onSuccess, Callback<PlayerIOError> onError)
			{
				if(!inUse)
				{
					// The flag is set before the request is issued, so a CallAsync made from
					// inside onSuccess or onError on this instance also throws.
					inUse = true;
					this.onSuccess = onSuccess;
					Channel.Call<JustChannelInput, JustChannelOutput, PlayerIOError>(301, new JustChannelInput(), success, onError);				
				}
				else
					throw new Exception("Caller already in use");			
			}		
			/// <summary>
			/// Converts before checking onSuccess, so Convert runs, and can throw, even when no
			/// callback was given.
			/// </summary>
			private void success(JustChannelOutput output)
			{
				var converted = Convert(output);
				if(onSuccess != null)
					onSuccess(converted);
			}				
		}

		public abstract partial class BuyItemCaller<T>
		{
			/// <summary>
			/// Same single-use pattern as ConfigProvider, but sends a BuyItemInput with 181 built
			/// from Provider, the PurchaseArguments passed through Converter.Convert, and Items.
			/// </summary>
			public void CallAsync(Callback<T> onSuccess, Callback<PlayerIOError> onError)
			{
				if(!inUse)
				{
					inUse = true;
					this.onSuccess = onSuccess;
					// The input is built from the fields as they are at the moment CallAsync runs,
					// not when the caller was set up.
					Channel.Call<BuyItemInput, BuyItemOutputInfo, PlayerIOError>(181, new BuyItemInput()
					{
						Provider = Provider,
						Arguments = Converter.Convert(PurchaseArguments),
						Items = Items,
					}, success, onError);
				}
				else
					throw new Exception("Caller already in use");
			}
			
			/// <summary>
			/// As in ConfigProvider, Convert runs on every successful reply, then the callback runs
			/// if one was stored.
			/// </summary>
			private void success(BuyItemOutputInfo output)
			{
				var converted = Convert(output);
				if(onSuccess != null)
					onSuccess(converted);
			}
		}
		#endregion
		#region References used by other classes
		/// <summary>
		/// Sends a provider name and its string arguments with 184, then converts the CallOutput
		/// reply into T through the subclass's Convert. Provider and ProviderArguments are read
		/// each time a request is built.
		/// </summary>
		public abstract class ProviderCaller<T>
		{
			public Channel Channel;
			private bool inUse;
			private Callback<T> onSuccess;
			public string Provider;
			/// <summary>
			/// Passed through Converter.Convert into a List&lt;KeyValue&gt; when the request is
			/// built.
			/// </summary>
			public Dictionary<string,string> ProviderArguments;
			
			public abstract T Convert(CallOutput output);
			
			/// <summary>
			/// Blocking variant; it does not touch inUse, so it can be called any number of times
			/// on one instance.
			/// </summary>
			public T Call()
			{
				return Convert(Channel.Call<CallInput, CallOutput, PlayerIOError>(184, 
					new CallInput()
					{
						Provider = Provider,
						ProviderArguments = Converter.Convert(ProviderArguments),
					}));
			}
			
			/// <summary>
			/// Builds the same CallInput as Call; keep the two builders in step when adding fields.
			/// </summary>
			public void CallAsync(Callback<T> onSuccess, Callback<PlayerIOError> onError)
			{
				if(!inUse)
				{
					inUse = true;
					this.onSuccess = onSuccess;
					Channel.Call<CallInput, CallOutput, PlayerIOError>(184, new CallInput()
					{
						Provider = Provider,
						ProviderArguments = Converter.Convert(ProviderArguments),
					}, success, onError);
				}
				else
					throw new Exception("Caller already in use");
			}
			
			/// <summary>
			/// Converts the reply before handing it to the callback, as the other generic callers
			/// do.
			/// </summary>
			private void success(CallOutput output)
			{
				var converted = Convert(output);
				if(onSuccess != null)
					onSuccess(converted);
			}
		}

		/// <summary>
		/// Request message: field 1 is the provider string, and field 2 repeats once per argument,
		/// each a nested KeyValue message.
		/// </summary>
		public class CallInput : MPB.IMessage
		{
			/// <summary>
			/// Holds the last sizeCacheId seen by CalculateSize; == on object compares references,
			/// so only the very same id object hits the cache.
			/// </summary>
			private object cachedSizeId;
			private int cachedSize;

			private string provider;
			public string Provider
			{
			  get { return provider; }
			  set { provider = value; }
			}
			private List<KeyValue> providerArguments;
			public List<KeyValue> ProviderArguments
			{
			  get { return providerArguments; }
			  set { providerArguments = value; }
			}

			/// <summary>
			/// Writes field 1 only when Provider is non-null, and one tag-2 entry per non-null
			/// argument. Example: Provider set and arguments [a, null, b] produce three entries:
			/// tag 1, then tag 2 for a and tag 2 for b.
			/// </summary>
			public void Serialize(MPB.MessageWriter writer, object sizeCacheId)
			{
				if(Provider != null)
				{
					writer.WriteTag(1, MPB.WireType.LengthDelimited);
					writer.WriteString((string)Provider);
				}
				if(ProviderArguments != null && ProviderArguments.Count > 0)
				{
					foreach(KeyValue val in ProviderArguments)
					{
						if(val != null)
						{
							writer.WriteTag(2, MPB.WireType.LengthDelimited);
							writer.WriteMessage(val, sizeCacheId);
						}
					}
				}
			}
			
			/// <summary>
			/// Reads headers until ReadHeader returns false. A known field with the wrong wire type
			/// throws, and unknown field numbers are skipped rather than rejected.
			/// </summary>
			public void Deserialize(MPB.MessageReader reader)
			{
				int field;
				MPB.WireFormatType wf;
				while(reader.ReadHeader(out field, out wf))
				{
					switch(field)
					{
						case 1:
							if(wf == MPB.WireType.LengthDelimited)
							{
								// A repeated field 1 overwrites Provider, so the last occurrence
								// wins.
								Provider = reader.ReadString();
							}
							else
								throw new MPB.InvalidProtocolBufferException.InvalidWireTypeException(1, "Provider");
							break;
						case 2:
							if(wf == MPB.WireType.LengthDelimited)
							{
								// The list is created on the first argument, so a message without
								// field 2 leaves ProviderArguments null rather than empty; an
								// existing list is appended to, not replaced.
								if(ProviderArguments == null)
									ProviderArguments = new List<KeyValue>();
								// Each entry is read into a fresh KeyValue instance.
								ProviderArguments.Add(reader.ReadMessage<KeyValue>(new KeyValue()));
							}
							else
							throw new MPB.InvalidProtocolBufferException.InvalidWireTypeException(2, "ProviderArguments");
							break;
						default:
							reader.Skip(field, wf);
							break;
					}
				}
			}
			
			/// <summary>
			/// Returns the cached value when called again with the same sizeCacheId object, without
			/// rechecking fields, so the fields must not change between sizing and writing under
			/// one id.
			/// </summary>
			public int CalculateSize(object sizeCacheId)
			{
				if(cachedSizeId == sizeCacheId) 
					return cachedSize;
				
				// Sums tag size plus payload size for exactly the entries Serialize writes:
				// Provider when non-null, plus each non-null argument.
				int size = 0;
				if(Provider != null)
					size += MPB.CodedOutputStream.GetTagSize(1) + MPB.CodedOutputStream.GetStringSize((string)Provider);
				if(ProviderArguments != null && ProviderArguments.Count > 0)
				{
					foreach(KeyValue val in ProviderArguments)
					{
						if(val != null)
							size += MPB.CodedOutputStream.GetTagSize(2) + MPB.CodedOutputStream.GetMessageSize(val, sizeCacheId);
					}
				}
			
				// Records the id and size together so the next call with this id returns at once.
				cachedSizeId = sizeCacheId;
				cachedSize = size;	
				return size;
			}
		}

		/// <summary>
		/// Reply to the 184 request: field 1 repeats provider results as KeyValue messages, and
		/// field 2 holds one nested VaultEntry.
		/// </summary>
		public class CallOutput : MPB.IMessage
		{
			private object cachedSizeId;
			private int cachedSize;

			private List<KeyValue> providerResults;
			public List<KeyValue> ProviderResults
			{
			  get { return providerResults; }
			  set { providerResults = value; }
			}
			private VaultEntry vaultContents;
			public VaultEntry VaultContents
			{
			  get { return vaultContents; }
			  set { vaultContents = value; }
			}

			public void Serialize(MPB.MessageWriter writer, object sizeCacheId)
			{
				if(ProviderResults != null && ProviderResults.Count > 0)
				{
					foreach(KeyValue val in ProviderResults)
					{
						if(val != null)
						{
							writer.WriteTag(1, MPB.WireType.LengthDelimited);
							writer.WriteMessage(val, sizeCacheId);
						}
					}
				}
				// Written after the results, but Deserialize switches on the field number, so
				// either order is read correctly.
				if(VaultContents != null)
				{
					writer.WriteTag(2, MPB.WireType.LengthDelimited);
					writer.WriteMessage(VaultContents, sizeCacheId);
				}
			}
			
			public void Deserialize(MPB.MessageReader reader)
			{
				int field;
				MPB.WireFormatType wf;
				while(reader.ReadHeader(out field, out wf))
				{
					switch(field)
					{
						case 1:
							if(wf == MPB.WireType.LengthDelimited)
							{
								// Created lazily, so a reply with no results leaves
								// ProviderResults null.
								if(ProviderResults == null)
									ProviderResults = new List<KeyValue>();
								ProviderResults.Add(reader.ReadMessage<KeyValue>(new KeyValue()));
							}
							else
								throw new MPB.InvalidProtocolBufferException.InvalidWireTypeException(1, "ProviderResults");
							break;
						case 2:
							if(wf == MPB.WireType.LengthDelimited)
							{
								// A second field 2 replaces the earlier VaultEntry rather than
								// merging into it.
								VaultContents = reader.ReadMessage<VaultEntry>(new VaultEntry());
							}
							else
								throw new MPB.InvalidProtocolBufferException.InvalidWireTypeException(2, "VaultContents");
							break;
						default:
							reader.Skip(field, wf);
							break;
					}
				}
			}
			
			/// <summary>
			/// Mirrors Serialize: each non-null result, plus VaultContents when present.
			/// </summary>
			public int CalculateSize(object sizeCacheId)
			{
				if(cachedSizeId == sizeCacheId) 
					return cachedSize;
				
				int size = 0;
				if(ProviderResults != null && ProviderResults.Count > 0)
				{
					foreach(KeyValue val in ProviderResults)
					{
						if(val != null)
							size += MPB.CodedOutputStream.GetTagSize(1) + MPB.CodedOutputStream.GetMessageSize(val, sizeCacheId);
					}
				}
				if(VaultContents != null)
					size += MPB.CodedOutputStream.GetTagSize(2) + MPB.CodedOutputStream.GetMessageSize(VaultContents, sizeCacheId);
			
				cachedSizeId = sizeCacheId;
				cachedSize = size;	
				return size;
			}
		}
		#endregion
		#region References used by other classes
		/// <summary>
		/// Sends Key and Count with 200. The reply has no fields, so success only signals
		/// completion through a parameterless callback.
		/// </summary>
		public class UseVaultItemCaller
		{
			public Channel Channel;
			private bool inUse;
			private Callback onSuccess;
			public string Key;
			public uint Count;

			/// <summary>
			/// Blocking call whose reply is discarded; returning normally is the only result.
			/// </summary>
			public void Call()
			{
				Channel.Call<UseVaultItemInput, UseVaultItemOutput, PlayerIOError>(200,
					new UseVaultItemInput()
					{
						Key = Key,
						Count = Count,
					});
			}

			public void CallAsync(Callback onSuccess, Callback<PlayerIOError> onError)
			{
				if(!inUse)
				{
					inUse = true;
					this.onSuccess = onSuccess;
					Channel.Call<UseVaultItemInput, UseVaultItemOutput, PlayerIOError>(200, new UseVaultItemInput()
					{
						Key = Key,
						Count = Count,
					}, success, onError);
				}
				else
					throw new Exception("Caller already in use");
			}

			/// <summary>
			/// The output is ignored, because UseVaultItemOutput carries nothing to read.
			/// </summary>
			private void success(UseVaultItemOutput output)
			{
				if(onSuccess != null)
					onSuccess();
			}
		}

		/// <summary>
		/// Field 1 is the key string, and field 2 is the count as a varint.
		/// </summary>
		public class UseVaultItemInput : MPB.IMessage
		{
			private object cachedSizeId;
			private int cachedSize;

			private string key;
			public string Key
			{
			  get { return key; }
			  set { key = value; }
			}
			private uint count;
			public uint Count
			{
			  get { return count; }
			  set { count = value; }
			}

			public void Serialize(MPB.MessageWriter writer, object sizeCacheId)
			{
				if(Key != null)
				{
					writer.WriteTag(1, MPB.WireType.LengthDelimited);
					writer.WriteString((string)Key);
				}
				// Zero is not written; Deserialize leaves Count at 0 when field 2 is absent, so 0
				// still round-trips. Example: Count 3 writes tag 2 and the varint 3, while Count 0
				// writes nothing.
				if(Count != default(uint))
				{
					writer.WriteTag(2, MPB.WireType.Varint);
					writer.WriteUInt32((uint)Count);
				}
			}
			
			public void Deserialize(MPB.MessageReader reader)
			{
				int field;
				MPB.WireFormatType wf;
				while(reader.ReadHeader(out field, out wf))
				{
					switch(field)
					{
						case 1:
							if(wf == MPB.WireType.LengthDelimited)
							{
								Key = reader.ReadString();
							}
							else
								throw new MPB.InvalidProtocolBufferException.InvalidWireTypeException(1, "Key");
							break;
						case 2:
							// Count must arrive as a varint; a length-delimited field 2 throws
							// InvalidWireTypeException.
							if(wf == MPB.WireType.Varint)
							{
								Count = reader.ReadUInt32();
							}
							else
								throw new MPB.InvalidProtocolBufferException.InvalidWireTypeException(2, "Count");
							break;
						default:
							reader.Skip(field, wf);
							break;
					}
				}
			}
			
			public int CalculateSize(object sizeCacheId)
			{
				if(cachedSizeId == sizeCacheId) 
					return cachedSize;
				
				int size = 0;
				if(Key != null)
					size += MPB.CodedOutputStream.GetTagSize(1) + MPB.CodedOutputStream.GetStringSize((string)Key);
				// Matches the zero check in Serialize, so a zero count adds nothing to the size.
				if(Count != default(uint))
					size += MPB.CodedOutputStream.GetTagSize(2) + MPB.CodedOutputStream.GetUInt32Size((uint)Count);
			
				cachedSizeId = sizeCacheId;
				cachedSize = size;	
				return size;
			}
		}

		/// <summary>
		/// Empty reply: Serialize writes nothing, Deserialize skips every field it finds, and the
		/// size is always 0.
		/// </summary>
		public class UseVaultItemOutput : MPB.IMessage
		{
			private object cachedSizeId;
			private int cachedSize;

			public void Serialize(MPB.MessageWriter writer, object sizeCacheId)
			{
			}
			
			public void Deserialize(MPB.MessageReader reader)
			{
				int field;
				MPB.WireFormatType wf;
				while(reader.ReadHeader(out field, out wf))
				{
					// Consumes every field so the reader reaches the end of the message.
					reader.Skip(field, wf);
				}
			}
			
			public int CalculateSize(object sizeCacheId)
			{
				if(cachedSizeId == sizeCacheId) 
					return cachedSize;
				
				int size = 0;
			
				cachedSizeId = sizeCacheId;
				cachedSize = size;	
				return size;
			}
		}
		#endregion
		#region References used by other classes
		/// <summary>
		/// Sends PartnerId with 203. The reply message has no fields, so neither Call nor the
		/// success callback hands any value back to the caller.
		/// </summary>
		public class GetUserIdFromPartnerIdCaller
		{
			public Channel Channel;
			private bool inUse;
			private Callback onSuccess;
			public string PartnerId;

			public void Call()
			{
				Channel.Call<GetUserIdFromPartnerIdRPBInput, GetUserIdFromPartnerIdRPBOutput, PlayerIOError>(203,
					new GetUserIdFromPartnerIdRPBInput()
					{
						PartnerId = PartnerId,
					});
			}

			public void CallAsync(Callback onSuccess, Callback<PlayerIOError> onError)
			{
				if(!inUse)
				{
					inUse = true;
					this.onSuccess = onSuccess;
					Channel.Call<GetUserIdFromPartnerIdRPBInput, GetUserIdFromPartnerIdRPBOutput, PlayerIOError>(203, new GetUserIdFromPartnerIdRPBInput()
					{
						PartnerId = PartnerId,
					}, success, onError);
				}
				else
					throw new Exception("Caller already in use");
			}

			/// <summary>
			/// Discards the empty reply and signals completion only.
			/// </summary>
			private void success(GetUserIdFromPartnerIdRPBOutput output)
			{
				if(onSuccess != null)
					onSuccess();
			}
		}

		/// <summary>
		/// A single optional string in field 1; a null PartnerId produces an empty message.
		/// </summary>
		public class GetUserIdFromPartnerIdRPBInput : MPB.IMessage
		{
			private object cachedSizeId;
			private int cachedSize;

			private string partnerId;
			public string PartnerId
			{
			  get { return partnerId; }
			  set { partnerId = value; }
			}

			public void Serialize(MPB.MessageWriter writer, object sizeCacheId)
			{
				if(PartnerId != null)
				{
					writer.WriteTag(1, MPB.WireType.LengthDelimited);
					writer.WriteString((string)PartnerId);
				}
			}
			
			public void Deserialize(MPB.MessageReader reader)
			{
				int field;
				MPB.WireFormatType wf;
				while(reader.ReadHeader(out field, out wf))
				{
					switch(field)
					{
						case 1:
							if(wf == MPB.WireType.LengthDelimited)
							{
								PartnerId = reader.ReadString();
							}
							else
								throw new MPB.InvalidProtocolBufferException.InvalidWireTypeException(1, "PartnerId");
							break;
						default:
							reader.Skip(field, wf);
							break;
					}
				}
			}
			
			public int CalculateSize(object sizeCacheId)
			{
				if(cachedSizeId == sizeCacheId) 
					return cachedSize;
				
				int size = 0;
				// Adds nothing when PartnerId is null, matching Serialize, so an empty request
				// sizes to 0.
				if(PartnerId != null)
					size += MPB.CodedOutputStream.GetTagSize(1) + MPB.CodedOutputStream.GetStringSize((string)PartnerId);
			
				cachedSizeId = sizeCacheId;
				cachedSize = size;	
				return size;
			}
		}

		/// <summary>
		/// Empty reply with the same shape as UseVaultItemOutput.
		/// </summary>
		public class GetUserIdFromPartnerIdRPBOutput : MPB.IMessage
		{
			private object cachedSizeId;
			private int cachedSize;

			public void Serialize(MPB.MessageWriter writer, object sizeCacheId)
			{
			}
			
			public void Deserialize(MPB.MessageReader reader)
			{
				int field;
				MPB.WireFormatType wf;
				while(reader.ReadHeader(out field, out wf))
				{
					reader.Skip(field, wf);
				}
			}
			
			public int CalculateSize(object sizeCacheId)
			{
				if(cachedSizeId == sizeCacheId) 
					return cachedSize;
				
				int size = 0;
			
				cachedSizeId = sizeCacheId;
				cachedSize = size;	
				return size;
			}
		}
		#endregion
		#region References used by other classes
		/// <summary>
		/// Empty request body used by ConfigProvider; every field read is skipped, and the size is
		/// 0.
		/// </summary>
		public class JustChannelInput : MPB.IMessage
		{
			private object cachedSizeId;
			private int cachedSize;

			public void Serialize(MPB.MessageWriter writer, object sizeCacheId)
			{
			}
			
			public void Deserialize(MPB.MessageReader reader)
			{
				int field;
				MPB.WireFormatType wf;
				while(reader.ReadHeader(out field, out wf))
				{
					reader.Skip(field, wf);
				}
			}
			
			public int CalculateSize(object sizeCacheId)
			{
				if(cachedSizeId == sizeCacheId) 
					return cachedSize;
				
				int size = 0;
			
				cachedSizeId = sizeCacheId;
				cachedSize = size;	
				return size;
			}
		}

		/// <summary>
		/// Reply holding one optional FileListInfo in field 1; when the field is absent, State
		/// stays null and Convert receives it that way.
		/// </summary>
		public class JustChannelOutput : MPB.IMessage
		{
			private object cachedSizeId;
			private int cachedSize;
			private FileListInfo state;
			public FileListInfo State
			{
			  get { return state; }
			  set { state = value; }
			}

			public void Serialize(MPB.MessageWriter writer, object sizeCacheId)
			{
				if(State != null)
				{
					writer.WriteTag(1, MPB.WireType.LengthDelimited);
					writer.WriteMessage(State, sizeCacheId);
				}
			}
			
			public void Deserialize(MPB.MessageReader reader)
			{
				int field;
				MPB.WireFormatType wf;
				while(reader.ReadHeader(out field, out wf))
				{
					switch(field)
					{
						case 1:
							if(wf == MPB.WireType.LengthDelimited)
							{
								// Each field 1 reads into a new FileListInfo, so the last
								// occurrence wins.
								State = reader.ReadMessage<FileListInfo>(new FileListInfo());
							}
							else
								throw new MPB.InvalidProtocolBufferException.InvalidWireTypeException(1, "State");
							break;
						default:
							reader.Skip(field, wf);
							break;
					}
				}
			}
			
			public int CalculateSize(object sizeCacheId)
			{
				if(cachedSizeId == sizeCacheId) 
					return cachedSize;
				
				int size = 0;
				if(State != null)
					size += MPB.CodedOutputStream.GetTagSize(1) + MPB.CodedOutputStream.GetMessageSize(State, sizeCacheId);
			
				cachedSizeId = sizeCacheId;
				cachedSize = size;	
				return size;
			}
		}
		#endregion
		#region References used by other classes
		/// <summary>
		/// Works like ConfigProvider, but sends the Segments list with 304 and converts a
		/// GetJustChannelFilesOutput. The list is assigned into the request by reference, not
		/// copied.
		/// </summary>
		public abstract class JustChannelLoader<T>
		{
			public Channel Channel;
			private bool inUse;
			private Callback<T> onSuccess;
			public List<string> Segments;

			public abstract T Convert(GetJustChannelFilesOutput output);

			/// <summary>
			/// Repeatable blocking call that ignores inUse, like the other Call methods.
			/// </summary>
			public T Call()
			{
				return Convert(Channel.Call<GetJustChannelFilesProvider, GetJustChannelFilesOutput, PlayerIOError>
				(304, new GetJustChannelFilesProvider()
				{Segments = Segments,}));
			}

			public void CallAsync(Callback<T> onSuccess, Callback<PlayerIOError> onError)
			{
				if(!inUse)
				{
					inUse = true;
					this.onSuccess = onSuccess;
					Channel.Call<GetJustChannelFilesProvider, GetJustChannelFilesOutput, PlayerIOError>(
						304, new GetJustChannelFilesProvider()
					{Segments = Segments,}, success, onError);				
				}
				else
					throw new Exception("Caller already in use");			
			}

			private void success(GetJustChannelFilesOutput output)
			{
				var converted = Convert(output);
				if(onSuccess != null)
					onSuccess(converted);
			}
		}

		/// <summary>
		/// Request message: field 1 repeats once per segment string. Null strings are skipped, so
		/// ["a", null, "b"] is sent and read back as ["a", "b"].
		/// </summary>
		public class GetJustChannelFilesProvider : MPB.IMessage
		{
			private object cachedSizeId;
			private int cachedSize;

			private List<string> segments;
			public List<string> Segments
			{
			  get { return segments; }
			  set { segments = value; }
			}

			public void Serialize(MPB.MessageWriter writer, object sizeCacheId)
			{
				if(Segments != null && Segments.Count > 0)
				{
					foreach(string val in Segments)
					{
						if(val != null)
						{
							writer.WriteTag(1, MPB.WireType.LengthDelimited);
							writer.WriteString(val);
						}
					}
				}
			}
			
			public void Deserialize(MPB.MessageReader reader)
			{
				int field;
				MPB.WireFormatType wf;
				while(reader.ReadHeader(out field, out wf))
				{
					switch(field)
					{
						case 1:
							if(wf == MPB.WireType.LengthDelimited)
							{
								// Created lazily, so a request with no segments deserializes to
								// null Segments, not an empty list.
								if(Segments == null)
									Segments = new List<string>();
								Segments.Add(reader.ReadString());
							}
							else
								throw new MPB.InvalidProtocolBufferException.InvalidWireTypeException(1, "Segments");
							break;
						default:
							reader.Skip(field, wf);
							break;
					}
				}
			}
			
			public int CalculateSize(object sizeCacheId)
			{
				if(cachedSizeId == sizeCacheId) 
					return cachedSize;
				
				int size = 0;
				// Counts only the non-null strings that Serialize writes, one tag each.
				if(Segments != null && Segments.Count > 0)
				{
					foreach(string val in Segments)
					{
						if(val != null)
							size += MPB.CodedOutputStream.GetTagSize(1) + MPB.CodedOutputStream.GetStringSize(val);
					}
				}
			
				cachedSizeId = sizeCacheId;
				cachedSize = size;	
				return size;
			}
		}

		/// <summary>
		/// Same layout as JustChannelOutput: one optional FileListInfo in field 1.
		/// </summary>
		public class GetJustChannelFilesOutput : MPB.IMessage
		{
			private object cachedSizeId;
			private int cachedSize;
			private FileListInfo state;
			public FileListInfo State
			{
			  get { return state; }
			  set { state = value; }
			}

			public void Serialize(MPB.MessageWriter writer, object sizeCacheId)
			{
				if(State != null)
				{
					writer.WriteTag(1, MPB.WireType.LengthDelimited);
					writer.WriteMessage(State, sizeCacheId);
				}
			}
			
			public void Deserialize(MPB.MessageReader reader)
			{
				int field;
				MPB.WireFormatType wf;
				while(reader.ReadHeader(out field, out wf))
				{
					switch(field)
					{
						case 1:
							if(wf == MPB.WireType.LengthDelimited)
							{
								State = reader.ReadMessage<FileListInfo>(new FileListInfo());
							}
							else
								throw new MPB.InvalidProtocolBufferException.InvalidWireTypeException(1, "State");
							break;
						default:
							reader.Skip(field, wf);
							break;
					}
				}
			}
			
			/// <summary>
			/// Size is 0 when State is null, otherwise one tag plus the nested message size.
			/// </summary>
			public int CalculateSize(object sizeCacheId)
			{
				if(cachedSizeId == sizeCacheId) 
					return cachedSize;
				
				int size = 0;
				if(State != null)
					size += MPB.CodedOutputStream.GetTagSize(1) + MPB.CodedOutputStream.GetMessageSize(State, sizeCacheId);
			
				cachedSizeId = sizeCacheId;
				cachedSize = size;	
				return size;
			}
		}
		#endregion
		#region References used by other classes
		/// <summary>
		/// Sends InvitingUserId and InvitationChannel with 307, and reports success without data
		/// because ConnectUserRPBOutput has no fields. CallAsync is single-use per instance, as in
		/// the other callers.
		/// </summary>
		public class ConnectUserContinuer
		{
			public Channel Channel;
			private bool inUse;
			private Callback onSuccess;
			public string InvitingUserId;
			public string InvitationChannel;

			public void Call()
			{
				Channel.Call<ConnectUserRPBInput, ConnectUserRPBOutput, PlayerIOError>(307, new ConnectUserRPBInput()
				{
					InvitingUserId = InvitingUserId,
					InvitationChannel = InvitationChannel,
				});
			}

			public void CallAsync(Callback onSuccess, Callback<PlayerIOError> onError)
			{
				if(!inUse)
				{
					inUse = true;
					this.onSuccess = onSuccess;
					Channel.Call<ConnectUserRPBInput, ConnectUserRPBOutput, PlayerIOError>(307, new ConnectUserRPBInput()
					{
						InvitingUserId = InvitingUserId,
						InvitationChannel = InvitationChannel
					}, success, onError);
				}
				else
					throw new Exception("Caller already in use");
			}
			
			private void success(ConnectUserRPBOutput output)
			{
				if(onSuccess != null)
					onSuccess();
			}
		}
		
		/// <summary>
		/// Two optional strings, field 1 InvitingUserId and field 2 InvitationChannel, each written
		/// only when non-null.
		/// </summary>
		public class ConnectUserRPBInput : MPB.IMessage
		{
			private object cachedSizeId;
			private int cachedSize;
			
			private string invitingUserId;
			public string InvitingUserId
			{
			  get { return invitingUserId; }
			  set { invitingUserId = value; }
			}
			private string invitationChannel;
			public string InvitationChannel
			{
			  get { return invitationChannel; }
			  set { invitationChannel = value; }
			}

			public void Serialize(MPB.MessageWriter writer, object sizeCacheId)
			{
				if(InvitingUserId != null)
				{
					writer.WriteTag(1, MPB.WireType.LengthDelimited);
					writer.WriteString((string)InvitingUserId);
				}
				if(InvitationChannel != null)
				{
					writer.WriteTag(2, MPB.WireType.LengthDelimited);
					writer.WriteString((string)InvitationChannel);
				}
			}
			
			/// <summary>
			/// Either field may be missing, and the matching property then stays as it was, null on
			/// a fresh instance.
			/// </summary>
			public void Deserialize(MPB.MessageReader reader)
			{
				int field;
				MPB.WireFormatType wf;
				while(reader.ReadHeader(out field, out wf))
				{
					switch(field)
					{
						case 1:
							if(wf == MPB.WireType.LengthDelimited)
							{
								InvitingUserId = reader.ReadString();
							}
							else
								throw new MPB.InvalidProtocolBufferException.InvalidWireTypeException(1, "InvitingUserId");
							break;
						case 2:
							if(wf == MPB.WireType.LengthDelimited)
							{
								InvitationChannel = reader.ReadString();
							}
							else
							throw new MPB.InvalidProtocolBufferException.InvalidWireTypeException(2, "InvitationChannel");
							break;
						default:
							reader.Skip(field, wf);
							break;
					}
				}
			}
			
			/// <summary>
			/// Each non-null string adds its tag size plus string size; when both are null the
			/// result is 0.
			/// </summary>
			public int CalculateSize(object sizeCacheId)
			{
				if(cachedSizeId == sizeCacheId) 
					return cachedSize;
				
				int size = 0;
				if(InvitingUserId != null)
					size += MPB.CodedOutputStream.GetTagSize(1) + MPB.CodedOutputStream.GetStringSize((string)InvitingUserId);
				if(InvitationChannel != null)
					size += MPB.CodedOutputStream.GetTagSize(2) + MPB.CodedOutputStream.GetStringSize((string)InvitationChannel);
			
				cachedSizeId = sizeCacheId;
				cachedSize = size;	
				return size;
			}
		}
		
		/// <summary>
		/// Empty reply; Deserialize only skips fields, and the size is 0.
		/// </summary>
		public class ConnectUserRPBOutput : MPB.IMessage
		{
			private object cachedSizeId;
			private int cachedSize;

			public void Serialize(MPB.MessageWriter writer, object sizeCacheId)
			{
			}
			
			public void Deserialize(MPB.MessageReader reader)
			{
				int field;
				MPB.WireFormatType wf;
				while(reader.ReadHeader(out field, out wf))
				{
					reader.Skip(field, wf);
				}
			}
			
			public int CalculateSize(object sizeCacheId)
			{
				if(cachedSizeId == sizeCacheId) 
					return cachedSize;
				
				int size = 0;
			
				cachedSizeId = sizeCacheId;
				cachedSize = size;	
				return size;
			}
		}
		#endregion
	}
}
