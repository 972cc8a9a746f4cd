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
		public class identifier482 : IProtoMessage
		{
		    private object cachedSizeId = null;
		    private int cachedSize = 0;
		
		    /* FIELD identifier483 = 1 */
		    private List<ApiChannel.identifier484> events;

		    public List<ApiChannel.identifier484> identifier483 { get { return events; } set { events = value; } }

		    public void Serialize(MessageWriter writer, object sizeCacheId)
		    {
		        if (this.identifier483 != null && this.identifier483.Count > 0)
		        {
		            foreach (ApiChannel.identifier484 item in this.identifier483)
		            {
		                if (item != null)
		                {
		                    writer.WriteTag(1, WireFormatType.LengthDelimited);
		                    writer.WriteMessage(item, sizeCacheId);
		                }
		            }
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
                            {
                                if (identifier483 == null) identifier483 = new List<ApiChannel.identifier484>();
                                identifier483.Add(reader.ReadMessage<ApiChannel.identifier484>(new ApiChannel.identifier484()));
                            }
       			             else
                                    throw new ProtocolErrors.WrongWireTypeException(1, "Events");

        
                            break;
		            }
		        }
        	
		    }
		
		    public int CalculateSize(object sizeCacheId)
		    {

		    	if (cachedSizeId == sizeCacheId) return cachedSize;
		    	
		        int size = 0;
		        if (this.identifier483 != null && this.identifier483.Count > 0)
		        {
		            foreach (ApiChannel.identifier484 item in this.identifier483)
		            {
		                size += item == null ? 0 : WireSize.GetTagSize(1) + WireSize.GetMessageSize(item, sizeCacheId);
		            }
		        }
		        cachedSizeId = sizeCacheId;
		        cachedSize = size;
		        
		        return size;
		    }
		}
		public class identifier484 : IProtoMessage
		{
		    private object cachedSizeId = null;
		    private int cachedSize = 0;
		
		    /* FIELD identifier485 = 1 */
		    private string eventType;

		    public string identifier485 { get { return eventType; } set { eventType = value; } }

		
		    /* FIELD identifier486 = 2 */
		    private int eventValue;

		    public int identifier486 { get { return eventValue; } set { eventValue = value; } }

		    public void Serialize(MessageWriter writer, object sizeCacheId)
		    {
		        if (this.identifier485 != null && this.identifier485 != null)
		        {
		            writer.WriteTag(1, WireFormatType.LengthDelimited);
		            writer.WriteString(identifier485);
		        }
		        if (this.identifier486 != 0)
		        {
		            writer.WriteTag(2, WireFormatType.Varint);
		            writer.WriteInt32(identifier486);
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
                                identifier485 = (reader.ReadString());
                            else
                            throw new ProtocolErrors.WrongWireTypeException(1, "EventType");
                            break;
                        case 2:
                            if (wireType == WireFormatType.Varint)
                                identifier486 = (reader.ReadInt32());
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
		        if (this.identifier485 != null)
		        {
		            size += WireSize.GetTagSize(1) + WireSize.GetStringSize(identifier485);
		        }
		        if (this.identifier486 != 0)
		        {
		            size += WireSize.GetTagSize(2) + WireSize.GetInt32Size(identifier486);
		        }
		        cachedSizeId = sizeCacheId;
		        cachedSize = size;
		        
		        return size;
		    }
		}
		public class identifier487 : IProtoMessage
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
		public class identifier488
		{
		    public ApiChannel Channel;
		    private bool inUse;
		    private Callback onSuccess;
		
		    public List<ApiChannel.identifier484> Events;

		    public void Call()
		    {
		        Channel.Call<ApiChannel.identifier482, ApiChannel.identifier487, PlayerIOError>(311, new ApiChannel.identifier482 { identifier483 = Events });
		    }
		    public void CallAsync(Callback onSuccess, Callback<PlayerIOError> onError)
		    {
		        if (!inUse)
		        {
		            this.inUse = true;
		            this.onSuccess = onSuccess;
		            Channel.Call<ApiChannel.identifier482, ApiChannel.identifier487, PlayerIOError>(311, new ApiChannel.identifier482 { identifier483 = Events }, success, onError);
		        }
		        else
		        {
		            throw new System.Exception("Caller already in use");
		        }
		    }
		    private void success(ApiChannel.identifier487 output)
		    {
		        if (onSuccess != null)
		        {
		            onSuccess();
		        }
		    }
		}
		public class identifier489 : IProtoMessage
		{
		    private object cachedSizeId = null;
		    private int cachedSize = 0;
		
		    /* FIELD identifier490 = 1 */
		    private string currency;

		    public string identifier490 { get { return currency; } set { currency = value; } }

		
		    /* FIELD identifier491 = 2 */
		    private int amount;

		    public int identifier491 { get { return amount; } set { amount = value; } }

		    public void Serialize(MessageWriter writer, object sizeCacheId)
		    {
		        if (this.identifier490 != null && this.identifier490 != null)
		        {
		            writer.WriteTag(1, WireFormatType.LengthDelimited);
		            writer.WriteString(identifier490);
		        }
		        if (this.identifier491 != 0)
		        {
		            writer.WriteTag(2, WireFormatType.Varint);
		            writer.WriteInt32(identifier491);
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
                                identifier490 = (reader.ReadString());
                            else
                            throw new ProtocolErrors.WrongWireTypeException(1, "Currency");
                            break;
                        case 2:
                            if (wireType == WireFormatType.Varint)
                                identifier491 = (reader.ReadInt32());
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
		        if (this.identifier490 != null)
		        {
		            size += WireSize.GetTagSize(1) + WireSize.GetStringSize(identifier490);
		        }
		        if (this.identifier491 != 0)
		        {
		            size += WireSize.GetTagSize(2) + WireSize.GetInt32Size(identifier491);
		        }
		        cachedSizeId = sizeCacheId;
		        cachedSize = size;
		        
		        return size;
		    }
		}
		public class identifier492 : IProtoMessage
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
		public class identifier493
		{
		    public ApiChannel Channel;
		    private bool inUse;
		    private Callback onSuccess;
		
		    public string Currency;

		    public int Amount;

		    public void Call()
		    {
		        Channel.Call<ApiChannel.identifier489, ApiChannel.identifier492, PlayerIOError>(314, new ApiChannel.identifier489 { identifier490 = Currency, identifier491 = Amount });
		    }
		    public void CallAsync(Callback onSuccess, Callback<PlayerIOError> onError)
		    {
		        if (!inUse)
		        {
		            this.inUse = true;
		            this.onSuccess = onSuccess;
		            Channel.Call<ApiChannel.identifier489, ApiChannel.identifier492, PlayerIOError>(314, new ApiChannel.identifier489 { identifier490 = Currency, identifier491 = Amount }, success, onError);
		        }
		        else
		        {
		            throw new System.Exception("Caller already in use");
		        }
		    }
		    private void success(ApiChannel.identifier492 output)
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
			private string endpointUrl;
			private Hashtable headers;

			public UnityApiChannel(string endpointUrl)
			{
				this.endpointUrl = endpointUrl;
			}

		    public override void SetToken(string token)
		    {
				headers = new Hashtable { {"playertoken", token } };
		    }

			private WWW getRequest<A>(int method, IProtoMessage args) where A : IProtoMessage
			{
				byte[] rawdata;
				WWW www;
				
				try
				{
					rawdata = MessageSerializer.Serialize(args);
					www = new WWW(endpointUrl + "/" + method, rawdata.Length > 0 ? rawdata : new byte[] { 0 }, headers);
				}
				catch(System.Exception e)
				{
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
				if (PlayerIO.owner == null){
					throw new PlayerIOError(ErrorCode.GeneralError, "You have to call PlayerIO.UnityInit(..) before you can call any of the other methods.");
				}

				PlayerIO.owner.StartCoroutine(call<A, O, E>(method, args, success, error));
		    }
		
		    System.Collections.IEnumerator call<A, O, E>(int method, A args, Callback<O> success, Callback<E> error) where A : IProtoMessage, new() where O : IProtoMessage, new() where E : System.Exception
		    {
		    	WWW rpc = getRequest<A>(method, args);
		    	yield return rpc;

				try
				{
					if (rpc.error == null)
					{
						using (MemoryStream responseStream = new MemoryStream(rpc.bytes))
						{
							bool success_;

							success_ = readHeader(responseStream);
							
							if(success_)
							{
								if(success != null) 
									success(MessageSerializer.Deserialize<O>(responseStream));
							}
							else
							{
								if(error != null)
									error(GetError<E>(responseStream));
							}
						}
					}
					else
					{
						if (error != null)
							error(new PlayerIOError(ErrorCode.GeneralError, rpc.error) as E);
						else
							UnityEngine.Debug.LogError(new PlayerIOError(ErrorCode.GeneralError, rpc.error));
					}
				}catch(System.Exception e)
				{
					UnityEngine.Debug.LogError(e.ToString());
				}
			}

			private bool readHeader(System.IO.Stream responseStream)
			{
				bool hasToken = responseStream.ReadByte() == 0x01;
				if(hasToken)
				{
					ushort tokenLength = (ushort)(responseStream.ReadByte() << 8 | responseStream.ReadByte());
					byte[] rawToken = new byte[tokenLength];
					responseStream.Read(rawToken, 0, rawToken.Length);
					SetToken(System.Text.Encoding.UTF8.GetString(rawToken, 0, rawToken.Length));
				}

				return responseStream.ReadByte() == 0x01;
			}
		}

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

		public enum LockType
		{
			NoLocks = 0,
			LockIndividual = 1,
			LockAll = 2,
		}
    }
}
