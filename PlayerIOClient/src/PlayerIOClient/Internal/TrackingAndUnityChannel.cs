/*
 * Defines the wire messages and call wrappers for two tracking requests, and a Unity channel that
 * sends any such request over HTTP. A caller copies its public fields into a new args message and
 * hands it to the channel with a method id: 311 for the event list, 314 for the payment.
 * UnityApiChannel serializes the args and posts them to the endpoint from inside a coroutine. It
 * then reads a response header that may replace the shared playertoken header, and decodes either
 * the output message or an error. PlayerIO.owner must be set before any async call is made.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using UnityEngine;
using PlayerIOClient.Internal.MPB;
namespace PlayerIOClient.Internal
{
    public abstract partial class ApiChannel
    {
		/// <summary>
		/// Carries field 1 as a repeated nested message, where each non-null TrackedEvent becomes
		/// its own length-delimited entry with its own tag.
		/// </summary>
		public class TrackEventsArgs : IProtoMessage
		{
		    /// <summary>
		    /// Size cache keyed by the identity of the sizeCacheId object, since == on object
		    /// compares references; passing a new id object forces a recount.
		    /// </summary>
		    private object cachedSizeId = null;
		    private int cachedSize = 0;
		
		    /* FIELD Events = 1 */
		    private List<ApiChannel.TrackedEvent> events;

		    public List<ApiChannel.TrackedEvent> Events { get { return events; } set { events = value; } }

		    public void Serialize(MessageWriter writer, object sizeCacheId)
		    {
		        // A null or empty list writes nothing, so field 1 is simply absent from the
		        // encoded message.
		        if (this.Events != null && this.Events.Count > 0)
		        {
		            foreach (ApiChannel.TrackedEvent item in this.Events)
		            {
		                // Null items are skipped here, and CalculateSize counts them as 0, so the
		                // written bytes and the computed size stay in step.
		                if (item != null)
		                {
		                    writer.WriteTag(1, WireFormatType.LengthDelimited);
		                    // The same sizeCacheId is passed down to the nested message.
		                    writer.WriteMessage(item, sizeCacheId);
		                }
		            }
		        }
		
		    }

		    public void Deserialize(MessageReader reader)
		    {
        		int fieldNumber;
        		WireFormatType wireType;
        		
		        // Reads headers until ReadHeader reports no more. Unknown field numbers go to the
		        // default branch and are skipped rather than failing the parse.
		        while (reader.ReadHeader(out fieldNumber, out wireType))
		        {
		            switch (fieldNumber)
		            {
		                default:
		                    reader.Skip(fieldNumber, wireType);
		                    break;
                        case 1:
                            // Each occurrence of field 1 appends one event. The list is created
                            // lazily, so a message with no events leaves Events null rather than
                            // empty.
                            if (wireType == WireFormatType.LengthDelimited)
                            {
                                if (Events == null) Events = new List<ApiChannel.TrackedEvent>();
                                Events.Add(reader.ReadMessage<ApiChannel.TrackedEvent>(new ApiChannel.TrackedEvent()));
                            }
       			             else
                                    throw new ProtocolErrors.WrongWireTypeException(1, "Events");

        
                            break;
		            }
		        }
        	
		    }
		
		    public int CalculateSize(object sizeCacheId)
		    {

		    	// A repeat call with the same id object returns the earlier total without
		    	// recounting, so the message must not change between calls that share an id.
		    	if (cachedSizeId == sizeCacheId) return cachedSize;
		    	
		        int size = 0;
		        if (this.Events != null && this.Events.Count > 0)
		        {
		            foreach (ApiChannel.TrackedEvent item in this.Events)
		            {
		                size += item == null ? 0 : WireSize.GetTagSize(1) + WireSize.GetMessageSize(item, sizeCacheId);
		            }
		        }
		        cachedSizeId = sizeCacheId;
		        cachedSize = size;
		        
		        return size;
		    }
		}
		/// <summary>
		/// Field 1 is a string and field 2 is a varint int32. Each field is written only when it
		/// differs from its default.
		/// </summary>
		public class TrackedEvent : IProtoMessage
		{
		    private object cachedSizeId = null;
		    private int cachedSize = 0;
		
		    /* FIELD EventType = 1 */
		    private string eventType;

		    public string EventType { get { return eventType; } set { eventType = value; } }

		
		    /* FIELD Value = 2 */
		    private int eventValue;

		    public int Value { get { return eventValue; } set { eventValue = value; } }

		    public void Serialize(MessageWriter writer, object sizeCacheId)
		    {
		        // A null EventType omits field 1, while an empty string is still written with its
		        // tag.
		        if (this.EventType != null && this.EventType != null)
		        {
		            writer.WriteTag(1, WireFormatType.LengthDelimited);
		            writer.WriteString(EventType);
		        }
		        // A Value of 0 is not written, so after a round trip a zero and an absent value
		        // both read back as 0.
		        if (this.Value != 0)
		        {
		            writer.WriteTag(2, WireFormatType.Varint);
		            writer.WriteInt32(Value);
		        }
		
		    }

		    public void Deserialize(MessageReader reader)
		    {
        		int fieldNumber;
        		WireFormatType wireType;
        		
		        while (reader.ReadHeader(out fieldNumber, out wireType))
		        {
		            switch (fieldNumber)
		            {
		                default:
		                    reader.Skip(fieldNumber, wireType);
		                    break;
                        case 1:
                            if (wireType == WireFormatType.LengthDelimited)
                                EventType = (reader.ReadString());
                            else
                            throw new ProtocolErrors.WrongWireTypeException(1, "EventType");
                            break;
                        case 2:
                            if (wireType == WireFormatType.Varint)
                                Value = (reader.ReadInt32());
                            else
                            throw new ProtocolErrors.WrongWireTypeException(2, "Value");
                            break;
		            }
		        }
        	
		    }
		
		    public int CalculateSize(object sizeCacheId)
		    {

		    	if (cachedSizeId == sizeCacheId) return cachedSize;
		    	
		        int size = 0;
		        // Mirrors the conditions in Serialize, so the size counts exactly the fields that
		        // get written.
		        if (this.EventType != null)
		        {
		            size += WireSize.GetTagSize(1) + WireSize.GetStringSize(EventType);
		        }
		        if (this.Value != 0)
		        {
		            size += WireSize.GetTagSize(2) + WireSize.GetInt32Size(Value);
		        }
		        cachedSizeId = sizeCacheId;
		        cachedSize = size;
		        
		        return size;
		    }
		}
		/// <summary>
		/// Has no fields: Serialize writes nothing, Deserialize skips every field it meets, and the
		/// size is always 0.
		/// </summary>
		public class EmptyOutput : IProtoMessage
		{
		    private object cachedSizeId = null;
		    private int cachedSize = 0;

		    public void Serialize(MessageWriter writer, object sizeCacheId)
		    {
		
		    }

		    public void Deserialize(MessageReader reader)
		    {
        		int fieldNumber;
        		WireFormatType wireType;
        		
		        while (reader.ReadHeader(out fieldNumber, out wireType))
		        {
		            switch (fieldNumber)
		            {
		                default:
		                    reader.Skip(fieldNumber, wireType);
		                    break;
		            }
		        }
        	
		    }
		
		    public int CalculateSize(object sizeCacheId)
		    {
		    	if (cachedSizeId == sizeCacheId) return cachedSize;
		    	
		        int size = 0;
		        cachedSizeId = sizeCacheId;
		        cachedSize = size;
		        
		        return size;
		    }
		}
		/// <summary>
		/// Wraps method 311. Events must be set before calling, and it is copied by reference into
		/// a fresh TrackEventsArgs on each call.
		/// </summary>
		public class TrackEventsCaller
		{
		    public ApiChannel Channel;
		    private bool inUse;
		    private Callback onSuccess;
		
		    public List<ApiChannel.TrackedEvent> Events;

		    /// <summary>
		    /// The synchronous path discards the returned output. On UnityApiChannel this call
		    /// always throws.
		    /// </summary>
		    public void Call()
		    {
		        Channel.Call<ApiChannel.TrackEventsArgs, ApiChannel.EmptyOutput, PlayerIOError>(311, new ApiChannel.TrackEventsArgs { Events = Events });
		    }
		    public void CallAsync(Callback onSuccess, Callback<PlayerIOError> onError)
		    {
		        // inUse is set here and never cleared in this class, so each instance can start
		        // only one async call; a second one throws.
		        if (!inUse)
		        {
		            this.inUse = true;
		            this.onSuccess = onSuccess;
		            Channel.Call<ApiChannel.TrackEventsArgs, ApiChannel.EmptyOutput, PlayerIOError>(311, new ApiChannel.TrackEventsArgs { Events = Events }, success, onError);
		        }
		        else
		        {
		            throw new System.Exception("Caller already in use");
		        }
		    }
		    /// <summary>
		    /// Adapts the channel's Callback&lt;EmptyOutput&gt; to the caller's parameterless
		    /// callback. The output carries no data and is ignored.
		    /// </summary>
		    private void success(ApiChannel.EmptyOutput output)
		    {
		        if (onSuccess != null)
		        {
		            onSuccess();
		        }
		    }
		}
		/// <summary>
		/// Same layout as TrackedEvent: the string Currency is field 1 and the varint Amount is
		/// field 2. A null Currency or a zero Amount is left off the wire.
		/// </summary>
		public class TrackPaymentArgs : IProtoMessage
		{
		    private object cachedSizeId = null;
		    private int cachedSize = 0;
		
		    /* FIELD Currency = 1 */
		    private string currency;

		    public string Currency { get { return currency; } set { currency = value; } }

		
		    /* FIELD Amount = 2 */
		    private int amount;

		    public int Amount { get { return amount; } set { amount = value; } }

		    public void Serialize(MessageWriter writer, object sizeCacheId)
		    {
		        if (this.Currency != null && this.Currency != null)
		        {
		            writer.WriteTag(1, WireFormatType.LengthDelimited);
		            writer.WriteString(Currency);
		        }
		        if (this.Amount != 0)
		        {
		            writer.WriteTag(2, WireFormatType.Varint);
		            writer.WriteInt32(Amount);
		        }
		
		    }

		    public void Deserialize(MessageReader reader)
		    {
        		int fieldNumber;
        		WireFormatType wireType;
        		
		        while (reader.ReadHeader(out fieldNumber, out wireType))
		        {
		            switch (fieldNumber)
		            {
		                default:
		                    reader.Skip(fieldNumber, wireType);
		                    break;
                        case 1:
                            if (wireType == WireFormatType.LengthDelimited)
                                Currency = (reader.ReadString());
                            else
                            throw new ProtocolErrors.WrongWireTypeException(1, "Currency");
                            break;
                        case 2:
                            if (wireType == WireFormatType.Varint)
                                Amount = (reader.ReadInt32());
                            else
                            throw new ProtocolErrors.WrongWireTypeException(2, "Amount");
                            break;
		            }
		        }
        	
		    }
		
		    public int CalculateSize(object sizeCacheId)
		    {

		    	if (cachedSizeId == sizeCacheId) return cachedSize;
		    	
		        int size = 0;
		        if (this.Currency != null)
		        {
		            size += WireSize.GetTagSize(1) + WireSize.GetStringSize(Currency);
		        }
		        if (this.Amount != 0)
		        {
		            size += WireSize.GetTagSize(2) + WireSize.GetInt32Size(Amount);
		        }
		        cachedSizeId = sizeCacheId;
		        cachedSize = size;
		        
		        return size;
		    }
		}
		/// <summary>
		/// An empty response message for method 314. Any fields it receives are skipped, and its
		/// size is always 0.
		/// </summary>
		public class TrackPaymentOutput : IProtoMessage
		{
		    private object cachedSizeId = null;
		    private int cachedSize = 0;

		    public void Serialize(MessageWriter writer, object sizeCacheId)
		    {
		
		    }

		    public void Deserialize(MessageReader reader)
		    {
        		int fieldNumber;
        		WireFormatType wireType;
        		
		        while (reader.ReadHeader(out fieldNumber, out wireType))
		        {
		            switch (fieldNumber)
		            {
		                default:
		                    reader.Skip(fieldNumber, wireType);
		                    break;
		            }
		        }
        	
		    }
		
		    public int CalculateSize(object sizeCacheId)
		    {
		    	if (cachedSizeId == sizeCacheId) return cachedSize;
		    	
		        int size = 0;
		        cachedSizeId = sizeCacheId;
		        cachedSize = size;
		        
		        return size;
		    }
		}
		/// <summary>
		/// Wraps method 314. Currency and Amount are copied into the args when the call starts, so
		/// later changes to these fields do not affect a request already sent.
		/// </summary>
		public class TrackPaymentCaller
		{
		    public ApiChannel Channel;
		    private bool inUse;
		    private Callback onSuccess;
		
		    public string Currency;

		    public int Amount;

		    public void Call()
		    {
		        Channel.Call<ApiChannel.TrackPaymentArgs, ApiChannel.TrackPaymentOutput, PlayerIOError>(314, new ApiChannel.TrackPaymentArgs { Currency = Currency, Amount = Amount });
		    }
		    public void CallAsync(Callback onSuccess, Callback<PlayerIOError> onError)
		    {
		        if (!inUse)
		        {
		            this.inUse = true;
		            this.onSuccess = onSuccess;
		            // Uses the same single-use guard and callback adapter as TrackEventsCaller.
		            Channel.Call<ApiChannel.TrackPaymentArgs, ApiChannel.TrackPaymentOutput, PlayerIOError>(314, new ApiChannel.TrackPaymentArgs { Currency = Currency, Amount = Amount }, success, onError);
		        }
		        else
		        {
		            throw new System.Exception("Caller already in use");
		        }
		    }
		    private void success(ApiChannel.TrackPaymentOutput output)
		    {
		        if (onSuccess != null)
		        {
		            onSuccess();
		        }
		    }
		}
		
		/**
		 * This endpoint uses the Unity3D primitives to make web calls. 
		 */
		public class UnityApiChannel : ApiChannel
		{
			/// <summary>
			/// Base address for requests. Each request goes to endpointUrl + "/" + method id, for
			/// example ".../314" for a payment.
			/// </summary>
			private string endpointUrl;
			/// <summary>
			/// Null until SetToken runs, so requests made before that carry no extra headers.
			/// </summary>
			private Hashtable headers;

			public UnityApiChannel(string endpointUrl)
			{
				this.endpointUrl = endpointUrl;
			}

		    public override void SetToken(string token)
		    {
				// Replaces the whole table each time, so only the latest token is sent. It is
				// called both by client code and by readHeader.
				headers = new Hashtable { {"playertoken", token } };
		    }

			private WWW getRequest<A>(int method, IProtoMessage args) where A : IProtoMessage
			{
				byte[] rawdata;
				WWW www;
				
				try
				{
					rawdata = MessageSerializer.Serialize(args);
					// When the args serialize to zero bytes, for example an empty list, a single 0
					// byte is sent instead, so the request body is never empty.
					www = new WWW(endpointUrl + "/" + method, rawdata.Length > 0 ? rawdata : new byte[] { 0 }, headers);
				}
				catch(System.Exception e)
				{
					// Errors are logged and rethrown. Because getRequest runs before the try block
					// in call, these exceptions are not caught by that block.
					UnityEngine.Debug.LogError(e.ToString());
					throw;
				}
				
				return www;
			}

		    public override O Call<A, O, E>(int method, A args)
		    {
				throw new PlayerIOError(ErrorCode.GeneralError, "Synchronous calls are not support with Unity3D, because they would stall the entire unity runtime");
		    }

		    public override void Call<A, O, E>(int method, A args, Callback<O> success, Callback<E> error)
		    {
				// The coroutine needs a host object, and owner supplies it. Without owner there is
				// nothing to run the request on.
				if (PlayerIO.owner == null){
					throw new PlayerIOError(ErrorCode.GeneralError, "You have to call PlayerIO.UnityInit(..) before you can call any of the other methods.");
				}

				PlayerIO.owner.StartCoroutine(call<A, O, E>(method, args, success, error));
		    }
		
		    /// <summary>
		    /// Yields the WWW so that Unity resumes this method once the request has finished. Only
		    /// then is the response body decoded.
		    /// </summary>
		    System.Collections.IEnumerator call<A, O, E>(int method, A args, Callback<O> success, Callback<E> error) where A : IProtoMessage, new() where O : IProtoMessage, new() where E : System.Exception
		    {
		    	WWW rpc = getRequest<A>(method, args);
		    	yield return rpc;

				try
				{
					// A null error means the transport succeeded. The body then starts with the
					// header read by readHeader.
					if (rpc.error == null)
					{
						using (MemoryStream responseStream = new MemoryStream(rpc.bytes))
						{
							bool success_;

							// readHeader must run first: it consumes the token and status bytes
							// and leaves the stream positioned at the payload.
							success_ = readHeader(responseStream);
							
							if(success_)
							{
								if(success != null) 
									success(MessageSerializer.Deserialize<O>(responseStream));
							}
							else
							{
								// A failure status means the remaining bytes encode an error.
								// GetError<E> decodes it from the current stream position.
								if(error != null)
									error(GetError<E>(responseStream));
							}
						}
					}
					else
					{
						// A transport error is reported through the error callback as a
						// GeneralError carrying the WWW message. If no callback was given, it is
						// only logged.
						if (error != null)
							error(new PlayerIOError(ErrorCode.GeneralError, rpc.error) as E);
						else
							UnityEngine.Debug.LogError(new PlayerIOError(ErrorCode.GeneralError, rpc.error));
					}
				}catch(System.Exception e)
				{
					// Exceptions from decoding or from the user's callbacks are logged and not
					// rethrown, so they end the coroutine quietly.
					UnityEngine.Debug.LogError(e.ToString());
				}
			}

			private bool readHeader(System.IO.Stream responseStream)
			{
				// Header layout: a flag byte (0x01 means a token follows), a big-endian two-byte
				// length, the UTF-8 token, and then a status byte.
				bool hasToken = responseStream.ReadByte() == 0x01;
				if(hasToken)
				{
					// High byte first: bytes 0x00 0x05 give a length of 5, so five token bytes are
					// read next.
					ushort tokenLength = (ushort)(responseStream.ReadByte() << 8 | responseStream.ReadByte());
					byte[] rawToken = new byte[tokenLength];
					responseStream.Read(rawToken, 0, rawToken.Length);
					// Stores the new token so that later requests send it in the playertoken
					// header.
					SetToken(System.Text.Encoding.UTF8.GetString(rawToken, 0, rawToken.Length));
				}

				// For example, 0x01 0x00 0x05, then five token bytes, then 0x01 means token set
				// and success. Stream.ReadByte returns -1 at end of stream, so a missing status
				// byte counts as failure.
				return responseStream.ReadByte() == 0x01;
			}
		}

		/// <summary>
		/// Every member has an explicit value, so its number stays fixed even if the declaration
		/// order changes.
		/// </summary>
		public enum DatabaseValueType
		{
			String = 0,
			Int = 1,
			UInt = 2,
			Long = 3,
			Bool = 4,
			Float = 5,
			Double = 6,
			ByteArray = 7,
			DateTime = 8,
			Array = 9,
			Obj = 10,
		}

		/// <summary>
		/// Values are explicit, as in DatabaseValueType, so each member's number does not depend on
		/// its position.
		/// </summary>
		public enum LockType
		{
			NoLocks = 0,
			LockIndividual = 1,
			LockAll = 2,
		}
    }
}
