/*
 * Defines the request and response messages for two connect calls, one by access token and one by
 * Steam session ticket, and the callers that send them over an ApiChannel. Each message writes its
 * non-null fields as tagged entries in field-number order. It reads them back in a header loop
 * that checks each known field's wire type and skips unknown numbers, and it sizes itself with a
 * cache keyed on a token object. A caller copies its public fields into a fresh Args message,
 * sends it under a fixed method number and hands the decoded Output to its subclass's Convert. The
 * access-token caller also has CallAsync, which routes the result through success to a stored
 * callback.
 */
namespace PlayerIOClient.Internal
{
	public abstract partial class ApiChannel
	{
		#region AccessTokenConnectArgs
		public partial class AccessTokenConnectArgs : PlayerIOClient.Internal.MPB.IProtoMessage
		{
			#region Methods
			/// <summary>
			/// Writes fields 1 to 6 in number order, each behind its tag, and leaves out any null
			/// value entirely. Repeated fields 4 and 6 get one tag per element, and null elements
			/// are skipped. An empty list writes nothing, exactly as null does. The sizeCacheId
			/// token is passed through unchanged to each nested WriteMessage.
			/// </summary>
			public void Serialize(PlayerIOClient.Internal.MPB.MessageWriter writer, object sizeCacheId)
			{
				if (GameId != null)
				{
					writer.WriteTag(1, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(GameId);
				}
				if (AccessToken != null)
				{
					writer.WriteTag(2, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(AccessToken);
				}
				if (PartnerId != null)
				{
					writer.WriteTag(3, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(PartnerId);
				}
				if (PlayerInsightSegments != null && PlayerInsightSegments.Count > 0)
				{
					foreach (string PlayerInsightSegment in PlayerInsightSegments)
					{
						if (PlayerInsightSegment != null)
						{
							writer.WriteTag(4, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
							writer.WriteString(PlayerInsightSegment);
						}
					}
				}
				if (ClientAPI != null)
				{
					writer.WriteTag(5, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(ClientAPI);
				}
				if (ClientInfo != null && ClientInfo.Count > 0)
				{
					// Inside this loop the name ClientInfo is the current element, not the list,
					// so the null check below tests the element.
					foreach (ApiChannel.KeyValueEntry ClientInfo in ClientInfo)
					{
						if (ClientInfo != null)
						{
							writer.WriteTag(6, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
							writer.WriteMessage(ClientInfo, sizeCacheId);
						}
					}
				}
			}
			/// <summary>
			/// Reads headers until ReadHeader returns false and fills fields by number. A scalar
			/// seen twice keeps its last value, while a repeated field appends. A known number with
			/// the wrong wire type throws WrongWireTypeException naming the field, and any other
			/// number goes to reader.Skip, so extra fields in the input are stepped over rather
			/// than rejected. Fields absent from the input keep whatever the object already held.
			/// </summary>
			public void Deserialize(PlayerIOClient.Internal.MPB.MessageReader reader)
			{
				int Id;
				PlayerIOClient.Internal.MPB.WireFormatType WireType;
				while (reader.ReadHeader(out Id, out WireType))
				switch (Id)
				{
					case 1:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					GameId = reader.ReadString();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(1, "GameId");
					break;
					case 2:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					AccessToken = reader.ReadString();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(2, "AccessToken");
					break;
					case 3:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					PartnerId = reader.ReadString();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(3, "PartnerId");
					break;
					case 4:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					{
						// The list is created on the first element. Deserializing into an instance
						// that already holds segments therefore appends to them instead of
						// replacing them.
						if (PlayerInsightSegments == null)
						PlayerInsightSegments = new global::System.Collections.Generic.List<string>();
						PlayerInsightSegments.Add(reader.ReadString());
					}
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(4, "PlayerInsightSegments");
					break;
					case 5:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					ClientAPI = reader.ReadString();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(5, "ClientAPI");
					break;
					case 6:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					{
						if (ClientInfo == null)
						ClientInfo = new global::System.Collections.Generic.List<ApiChannel.KeyValueEntry>();
						// ReadMessage fills a new KeyValueEntry for each occurrence, and the
						// returned object is what gets stored.
						ClientInfo.Add(reader.ReadMessage(new ApiChannel.KeyValueEntry()));
					}
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(6, "ClientInfo");
					break;
					default:	reader.Skip(Id, WireType);	break;
				}
			}
			/// <summary>
			/// Returns the byte count Serialize would produce by adding tag size plus payload size
			/// for exactly the fields and elements Serialize writes. The result is cached against
			/// the token object, so a later call with the same token returns the stored number even
			/// if fields changed in between. Nested entries are sized with the same token.
			/// </summary>
			public int CalculateSize(object sizeCacheId)
			{
				// == on object compares references, so only the identical token object hits the
				// cache; an equal but distinct object recomputes.
				if (cachedSizeId == sizeCacheId)
				return cachedSize;
				int size = 0;
				if (GameId != null)
				size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(1) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(GameId);
				if (AccessToken != null)
				size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(2) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(AccessToken);
				if (PartnerId != null)
				size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(3) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(PartnerId);
				if (PlayerInsightSegments != null && PlayerInsightSegments.Count > 0)
				foreach (string PlayerInsightSegment in PlayerInsightSegments)
				{
					if (PlayerInsightSegment != null)
					size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(4) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(PlayerInsightSegment);
				}
				if (ClientAPI != null)
				size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(5) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(ClientAPI);
				if (ClientInfo != null && ClientInfo.Count > 0)
				foreach (ApiChannel.KeyValueEntry ClientInfo in ClientInfo)
				{
					if (ClientInfo != null)
					size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(6) + PlayerIOClient.Internal.MPB.WireSize.GetMessageSize(ClientInfo, sizeCacheId);
				}
				cachedSizeId = sizeCacheId;
				cachedSize = size;
				return size;
			}
			#endregion
		}
		#endregion
		#region AccessTokenConnectOutput
		/// <summary>
		/// Response to the access-token connect, numbered 1 to 7 on the wire. The numbers here
		/// differ from SteamConnectOutput, which has no FacebookUserId, so each class must keep its
		/// own numbering.
		/// </summary>
		public class AccessTokenConnectOutput : PlayerIOClient.Internal.MPB.IProtoMessage
		{
			#region Properties
			private string token;
			public string Token
			{
				get
				{
					return token;
				}
				set
				{
					token = value;
				}
			}
			private string userId;
			public string UserId
			{
				get
				{
					return userId;
				}
				set
				{
					userId = value;
				}
			}
			/// <summary>
			/// Stays false when field 3 is absent, which is also how a false value is sent, because
			/// Serialize omits it.
			/// </summary>
			private bool showBranding;
			public bool ShowBranding
			{
				get
				{
					return showBranding;
				}
				set
				{
					showBranding = value;
				}
			}
			private string gameFSRedirectMap;
			public string GameFSRedirectMap
			{
				get
				{
					return gameFSRedirectMap;
				}
				set
				{
					gameFSRedirectMap = value;
				}
			}
			private string facebookUserId;
			public string FacebookUserId
			{
				get
				{
					return facebookUserId;
				}
				set
				{
					facebookUserId = value;
				}
			}
			private string partnerId;
			public string PartnerId
			{
				get
				{
					return partnerId;
				}
				set
				{
					partnerId = value;
				}
			}
			private ApiChannel.InsightState playerInsightState;
			public ApiChannel.InsightState PlayerInsightState
			{
				get
				{
					return playerInsightState;
				}
				set
				{
					playerInsightState = value;
				}
			}
			#endregion
			#region Methods
			/// <summary>
			/// Same pattern as the args messages. The bool at field 3 goes out as a varint and only
			/// when true, and the insight state is written as a nested message under the same size
			/// token.
			/// </summary>
			public void Serialize(PlayerIOClient.Internal.MPB.MessageWriter writer, object sizeCacheId)
			{
				if (Token != null)
				{
					writer.WriteTag(1, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(Token);
				}
				if (UserId != null)
				{
					writer.WriteTag(2, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(UserId);
				}
				if (ShowBranding)
				{
					writer.WriteTag(3, PlayerIOClient.Internal.MPB.WireFormatType.Varint);
					writer.WriteBool(ShowBranding);
				}
				if (GameFSRedirectMap != null)
				{
					writer.WriteTag(4, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(GameFSRedirectMap);
				}
				if (FacebookUserId != null)
				{
					writer.WriteTag(5, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(FacebookUserId);
				}
				if (PartnerId != null)
				{
					writer.WriteTag(6, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(PartnerId);
				}
				if (PlayerInsightState != null)
				{
					writer.WriteTag(7, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteMessage(PlayerInsightState, sizeCacheId);
				}
			}
			/// <summary>
			/// Field 3 must arrive as a varint and field 7 as length-delimited. A repeated field 7
			/// replaces the earlier InsightState with a freshly read one rather than merging into
			/// it.
			/// </summary>
			public void Deserialize(PlayerIOClient.Internal.MPB.MessageReader reader)
			{
				int Id;
				PlayerIOClient.Internal.MPB.WireFormatType WireType;
				while (reader.ReadHeader(out Id, out WireType))
				switch (Id)
				{
					case 1:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					Token = reader.ReadString();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(1, "Token");
					break;
					case 2:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					UserId = reader.ReadString();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(2, "UserId");
					break;
					case 3:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.Varint)
					ShowBranding = reader.ReadBool();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(3, "ShowBranding");
					break;
					case 4:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					GameFSRedirectMap = reader.ReadString();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(4, "GameFSRedirectMap");
					break;
					case 5:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					FacebookUserId = reader.ReadString();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(5, "FacebookUserId");
					break;
					case 6:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					PartnerId = reader.ReadString();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(6, "PartnerId");
					break;
					case 7:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					PlayerInsightState = reader.ReadMessage(new ApiChannel.InsightState());
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(7, "PlayerInsightState");
					break;
					default:	reader.Skip(Id, WireType);	break;
				}
			}
			/// <summary>
			/// Mirrors Serialize field for field, including adding the ShowBranding term only when
			/// true. If one side changes, the other must change with it, or the size no longer
			/// matches the bytes written.
			/// </summary>
			public int CalculateSize(object sizeCacheId)
			{
				// cachedSizeId starts out null, so a call with a null token before any sizing
				// returns the initial cachedSize of 0.
				if (cachedSizeId == sizeCacheId)
				return cachedSize;
				int size = 0;
				if (Token != null)
				size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(1) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(Token);
				if (UserId != null)
				size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(2) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(UserId);
				if (ShowBranding)
				size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(3) + PlayerIOClient.Internal.MPB.WireSize.GetBoolSize(ShowBranding);
				if (GameFSRedirectMap != null)
				size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(4) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(GameFSRedirectMap);
				if (FacebookUserId != null)
				size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(5) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(FacebookUserId);
				if (PartnerId != null)
				size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(6) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(PartnerId);
				if (PlayerInsightState != null)
				size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(7) + PlayerIOClient.Internal.MPB.WireSize.GetMessageSize(PlayerInsightState, sizeCacheId);
				cachedSizeId = sizeCacheId;
				cachedSize = size;
				return size;
			}
			#endregion
			#region Generated
			/// <summary>
			/// Token of the last recomputation and the size it produced; both are overwritten
			/// together at the end of CalculateSize.
			/// </summary>
			private object cachedSizeId;
			private int cachedSize;
			#endregion
		}
		#endregion
		#region AccessTokenConnect
		/// <summary>
		/// Base for turning an access-token connect into a caller-chosen result type T. Set Channel
		/// and the public input fields, then call Call or CallAsync, and a subclass supplies
		/// Convert.
		/// </summary>
		public abstract class AccessTokenConnectCaller<T>
		{
			#region Properties
			/// <summary>
			/// Must be set before Call or CallAsync, since both dereference it.
			/// </summary>
			public ApiChannel Channel;
			#endregion
			#region Methods
			public abstract T Convert(ApiChannel.AccessTokenConnectOutput output);
			/// <summary>
			/// Builds a new args message from the current public fields on every call, sends it as
			/// method 418 and passes the returned output to Convert. PlayerInsightSegments is
			/// handed over by reference, not copied, while ClientInfo is rebuilt from the
			/// dictionary by KeyValueEntryConverter. Call does not consult or set inUse.
			/// </summary>
			public T Call()
			{
				return Convert(Channel.Call<ApiChannel.AccessTokenConnectArgs, ApiChannel.AccessTokenConnectOutput, PlayerIOError>(418, new ApiChannel.AccessTokenConnectArgs
				{
					GameId = GameId,
					AccessToken = AccessToken,
					PartnerId = PartnerId,
					PlayerInsightSegments = PlayerInsightSegments,
					ClientAPI = ClientAPI,
					ClientInfo = KeyValueEntryConverter.Convert(ClientInfo)
				}));
			}
			/// <summary>
			/// One-shot per instance: nothing in this class ever clears inUse, so a second
			/// CallAsync throws whether or not the first has finished. onError is given straight to
			/// the channel, while the success path goes through success so that Convert runs before
			/// the user callback.
			/// </summary>
			public void CallAsync(Callback<T> onSuccess, Callback<PlayerIOError> onError)
			{
				if (inUse) throw new global::System.Exception("Caller already in use");
				// Set before the request is issued, so a CallAsync made from inside one of its own
				// callbacks is also rejected.
				inUse = true;
				// Kept in a field because success needs it when the output arrives, after this
				// method has returned.
				this.onSuccess = onSuccess;
				Channel.Call<ApiChannel.AccessTokenConnectArgs, ApiChannel.AccessTokenConnectOutput, PlayerIOError>(418, new ApiChannel.AccessTokenConnectArgs
				{
					GameId = GameId,
					AccessToken = AccessToken,
					PartnerId = PartnerId,
					PlayerInsightSegments = PlayerInsightSegments,
					ClientAPI = ClientAPI,
					ClientInfo = KeyValueEntryConverter.Convert(ClientInfo)
				}, new Callback<ApiChannel.AccessTokenConnectOutput>(success), onError);
			}
			/// <summary>
			/// Receives the decoded output from the channel. Convert runs even when onSuccess is
			/// null, and an exception from Convert is not caught here.
			/// </summary>
			private void success(ApiChannel.AccessTokenConnectOutput output)
			{
				var obj = Convert(output);
				if (onSuccess != null) {
					onSuccess(obj);
				}
			}
			#endregion
			#region Generated
			/// <summary>
			/// inUse guards CallAsync, and onSuccess holds the success callback that success
			/// invokes.
			/// </summary>
			private bool inUse;
			private Callback<T> onSuccess;
			/// <summary>
			/// Inputs copied into a new args message each time one is built; reassigning them
			/// afterwards does not affect that request. Edits to the PlayerInsightSegments list
			/// object itself are the exception, because the message holds the same list.
			/// </summary>
			public string GameId;
			public string AccessToken;
			public string PartnerId;
			public global::System.Collections.Generic.List<string> PlayerInsightSegments;
			public string ClientAPI;
			/// <summary>
			/// Turned by KeyValueEntryConverter into the KeyValueEntry list sent as field 6.
			/// </summary>
			public global::System.Collections.Generic.Dictionary<string, string> ClientInfo;
			#endregion
		}
		#endregion
		#region SteamConnectArgs
		/// <summary>
		/// Request for the Steam connect call: game id, Steam app id and session ticket as fields 1
		/// to 3, then segments, client API and client info as fields 4 to 6, numbered as in the
		/// access-token args.
		/// </summary>
		public class SteamConnectArgs : PlayerIOClient.Internal.MPB.IProtoMessage
		{
			#region Properties
			private string gameId;
			public string GameId
			{
				get
				{
					return gameId;
				}
				set
				{
					gameId = value;
				}
			}
			private string steamAppId;
			public string SteamAppId
			{
				get
				{
					return steamAppId;
				}
				set
				{
					steamAppId = value;
				}
			}
			private string steamSessionTicket;
			public string SteamSessionTicket
			{
				get
				{
					return steamSessionTicket;
				}
				set
				{
					steamSessionTicket = value;
				}
			}
			private global::System.Collections.Generic.List<string> playerInsightSegments;
			public global::System.Collections.Generic.List<string> PlayerInsightSegments
			{
				get
				{
					return playerInsightSegments;
				}
				set
				{
					playerInsightSegments = value;
				}
			}
			private string clientApi;
			public string ClientAPI
			{
				get
				{
					return clientApi;
				}
				set
				{
					clientApi = value;
				}
			}
			private global::System.Collections.Generic.List<ApiChannel.KeyValueEntry> clientInfo;
			public global::System.Collections.Generic.List<ApiChannel.KeyValueEntry> ClientInfo
			{
				get
				{
					return clientInfo;
				}
				set
				{
					clientInfo = value;
				}
			}
			#endregion
			#region Methods
			/// <summary>
			/// Omits null fields and null list elements, writes one tag per element of fields 4 and
			/// 6, and writes nothing for empty lists.
			/// </summary>
			public void Serialize(PlayerIOClient.Internal.MPB.MessageWriter writer, object sizeCacheId)
			{
				if (GameId != null)
				{
					writer.WriteTag(1, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(GameId);
				}
				if (SteamAppId != null)
				{
					writer.WriteTag(2, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(SteamAppId);
				}
				if (SteamSessionTicket != null)
				{
					writer.WriteTag(3, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(SteamSessionTicket);
				}
				if (PlayerInsightSegments != null && PlayerInsightSegments.Count > 0)
				{
					foreach (string PlayerInsightSegment in PlayerInsightSegments)
					{
						if (PlayerInsightSegment != null)
						{
							writer.WriteTag(4, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
							writer.WriteString(PlayerInsightSegment);
						}
					}
				}
				if (ClientAPI != null)
				{
					writer.WriteTag(5, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(ClientAPI);
				}
				if (ClientInfo != null && ClientInfo.Count > 0)
				{
					// The loop variable shadows the ClientInfo property, so the null check below
					// applies to each element.
					foreach (ApiChannel.KeyValueEntry ClientInfo in ClientInfo)
					{
						if (ClientInfo != null)
						{
							writer.WriteTag(6, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
							writer.WriteMessage(ClientInfo, sizeCacheId);
						}
					}
				}
			}
			/// <summary>
			/// Same reading rules as the access-token args: the last value wins for scalars, lists
			/// append, a wrong wire type on a known field throws, and unknown fields are skipped.
			/// </summary>
			public void Deserialize(PlayerIOClient.Internal.MPB.MessageReader reader)
			{
				int Id;
				PlayerIOClient.Internal.MPB.WireFormatType WireType;
				while (reader.ReadHeader(out Id, out WireType))
				switch (Id)
				{
					case 1:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					GameId = reader.ReadString();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(1, "GameId");
					break;
					case 2:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					SteamAppId = reader.ReadString();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(2, "SteamAppId");
					break;
					case 3:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					SteamSessionTicket = reader.ReadString();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(3, "SteamSessionTicket");
					break;
					case 4:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					{
						// A list is created only when the first element arrives, so input without
						// field 4 leaves a null property null.
						if (PlayerInsightSegments == null)
						PlayerInsightSegments = new global::System.Collections.Generic.List<string>();
						PlayerInsightSegments.Add(reader.ReadString());
					}
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(4, "PlayerInsightSegments");
					break;
					case 5:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					ClientAPI = reader.ReadString();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(5, "ClientAPI");
					break;
					case 6:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					{
						if (ClientInfo == null)
						ClientInfo = new global::System.Collections.Generic.List<ApiChannel.KeyValueEntry>();
						ClientInfo.Add(reader.ReadMessage(new ApiChannel.KeyValueEntry()));
					}
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(6, "ClientInfo");
					break;
					default:	reader.Skip(Id, WireType);	break;
				}
			}
			/// <summary>
			/// Counts each tag as a literal 1 instead of calling GetTagSize. Under the protobuf tag
			/// encoding the tag varint is the field number times 8 plus the wire type, which stays
			/// below 128 for field numbers up to 15. For example, field 6 length-delimited (wire
			/// type 2) gives 6*8+2 = 50, which is one byte. A field numbered 16 or higher would
			/// take two bytes, and this total would then fall short of what Serialize writes.
			/// </summary>
			public int CalculateSize(object sizeCacheId)
			{
				if (cachedSizeId == sizeCacheId)
				return cachedSize;
				int size = 0;
				if (GameId != null)
				size += 1 + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(GameId);
				if (SteamAppId != null)
				size += 1 + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(SteamAppId);
				if (SteamSessionTicket != null)
				size += 1 + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(SteamSessionTicket);
				if (PlayerInsightSegments != null && PlayerInsightSegments.Count > 0)
				foreach (string PlayerInsightSegment in PlayerInsightSegments)
				{
					if (PlayerInsightSegment != null)
					size += 1 + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(PlayerInsightSegment);
				}
				if (ClientAPI != null)
				size += 1 + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(ClientAPI);
				// Nested entries are sized under the same token, so each KeyValueEntry can reuse
				// its own cached size.
				if (ClientInfo != null && ClientInfo.Count > 0)
				foreach (ApiChannel.KeyValueEntry ClientInfo in ClientInfo)
				{
					if (ClientInfo != null)
					size += 1 + PlayerIOClient.Internal.MPB.WireSize.GetMessageSize(ClientInfo, sizeCacheId);
				}
				cachedSizeId = sizeCacheId;
				cachedSize = size;
				return size;
			}
			#endregion
			#region Generated
			private object cachedSizeId;
			private int cachedSize;
			#endregion
		}
		#endregion
		#region SteamConnectOutput
		/// <summary>
		/// Response to the Steam connect call. It matches AccessTokenConnectOutput minus the
		/// Facebook user id, so PartnerId is field 5 and the insight state is field 6 here.
		/// Decoding one response with the other class's Deserialize would therefore put those
		/// fields in the wrong properties.
		/// </summary>
		public class SteamConnectOutput : PlayerIOClient.Internal.MPB.IProtoMessage
		{
			#region Properties
			private string token;
			public string Token
			{
				get
				{
					return token;
				}
				set
				{
					token = value;
				}
			}
			private string userId;
			public string UserId
			{
				get
				{
					return userId;
				}
				set
				{
					userId = value;
				}
			}
			private bool showBranding;
			public bool ShowBranding
			{
				get
				{
					return showBranding;
				}
				set
				{
					showBranding = value;
				}
			}
			private string gameFSRedirectMap;
			public string GameFSRedirectMap
			{
				get
				{
					return gameFSRedirectMap;
				}
				set
				{
					gameFSRedirectMap = value;
				}
			}
			private string partnerId;
			public string PartnerId
			{
				get
				{
					return partnerId;
				}
				set
				{
					partnerId = value;
				}
			}
			private ApiChannel.InsightState playerInsightState;
			public ApiChannel.InsightState PlayerInsightState
			{
				get
				{
					return playerInsightState;
				}
				set
				{
					playerInsightState = value;
				}
			}
			#endregion
			#region Methods
			/// <summary>
			/// Writes fields 1 to 6 in order. ShowBranding is a varint sent only when true, and the
			/// insight state is a nested message written only when non-null.
			/// </summary>
			public void Serialize(PlayerIOClient.Internal.MPB.MessageWriter writer, object sizeCacheId)
			{
				if (Token != null)
				{
					writer.WriteTag(1, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(Token);
				}
				if (UserId != null)
				{
					writer.WriteTag(2, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(UserId);
				}
				if (ShowBranding)
				{
					writer.WriteTag(3, PlayerIOClient.Internal.MPB.WireFormatType.Varint);
					writer.WriteBool(ShowBranding);
				}
				if (GameFSRedirectMap != null)
				{
					writer.WriteTag(4, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(GameFSRedirectMap);
				}
				if (PartnerId != null)
				{
					writer.WriteTag(5, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(PartnerId);
				}
				if (PlayerInsightState != null)
				{
					writer.WriteTag(6, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteMessage(PlayerInsightState, sizeCacheId);
				}
			}
			/// <summary>
			/// Field 3 must be a varint and every other known field length-delimited. A repeated
			/// field 6 replaces the earlier InsightState, and unknown numbers are skipped.
			/// </summary>
			public void Deserialize(PlayerIOClient.Internal.MPB.MessageReader reader)
			{
				int Id;
				PlayerIOClient.Internal.MPB.WireFormatType WireType;
				while (reader.ReadHeader(out Id, out WireType))
				switch (Id)
				{
					case 1:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					Token = reader.ReadString();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(1, "Token");
					break;
					case 2:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					UserId = reader.ReadString();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(2, "UserId");
					break;
					case 3:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.Varint)
					ShowBranding = reader.ReadBool();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(3, "ShowBranding");
					break;
					case 4:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					GameFSRedirectMap = reader.ReadString();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(4, "GameFSRedirectMap");
					break;
					case 5:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					PartnerId = reader.ReadString();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(5, "PartnerId");
					break;
					case 6:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					PlayerInsightState = reader.ReadMessage(new ApiChannel.InsightState());
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(6, "PlayerInsightState");
					break;
					default:	reader.Skip(Id, WireType);	break;
				}
			}
			/// <summary>
			/// Mirrors Serialize with the same one-byte tag count as the Steam args. That holds
			/// while every field number stays at 15 or below.
			/// </summary>
			public int CalculateSize(object sizeCacheId)
			{
				if (cachedSizeId == sizeCacheId)
				return cachedSize;
				int size = 0;
				if (Token != null)
				size += 1 + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(Token);
				if (UserId != null)
				size += 1 + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(UserId);
				if (ShowBranding)
				size += 1 + PlayerIOClient.Internal.MPB.WireSize.GetBoolSize(ShowBranding);
				if (GameFSRedirectMap != null)
				size += 1 + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(GameFSRedirectMap);
				if (PartnerId != null)
				size += 1 + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(PartnerId);
				if (PlayerInsightState != null)
				size += 1 + PlayerIOClient.Internal.MPB.WireSize.GetMessageSize(PlayerInsightState, sizeCacheId);
				cachedSizeId = sizeCacheId;
				cachedSize = size;
				return size;
			}
			#endregion
			#region Generated
			private object cachedSizeId;
			private int cachedSize;
			#endregion
		}
		#endregion
		#region SteamConnect
		public abstract partial class SteamConnectCaller<T>
		{
			#region Properties
			/// <summary>
			/// Must be set before Call, which dereferences it.
			/// </summary>
			public ApiChannel Channel;
			#endregion
			#region Methods
			public abstract T Convert(ApiChannel.SteamConnectOutput output);
			/// <summary>
			/// Builds the Steam args from the current public fields, sends them as method 421 and
			/// returns Convert applied to the decoded output. The segment list is shared by
			/// reference, and ClientInfo is rebuilt through KeyValueEntryConverter.
			/// </summary>
			public T Call()
			{
				return Convert(Channel.Call<ApiChannel.SteamConnectArgs, ApiChannel.SteamConnectOutput, PlayerIOError>(421, new ApiChannel.SteamConnectArgs
				{
					GameId = GameId,
					SteamAppId = SteamAppId,
					SteamSessionTicket = SteamSessionTicket,
					PlayerInsightSegments = PlayerInsightSegments,
					ClientAPI = ClientAPI,
					ClientInfo = KeyValueEntryConverter.Convert(ClientInfo)
				}));
			}
			#endregion
			#region Generated
			private bool inUse;
			private Callback<T> onSuccess;
			/// <summary>
			/// Inputs copied into the args message each time Call builds one; reassigning them
			/// afterwards affects only later calls.
			/// </summary>
			public string GameId;
			public string SteamAppId;
			public string SteamSessionTicket;
			public global::System.Collections.Generic.List<string> PlayerInsightSegments;
			public string ClientAPI;
			public global::System.Collections.Generic.Dictionary<string, string> ClientInfo;
			#endregion
		}
		#endregion
	}
}
