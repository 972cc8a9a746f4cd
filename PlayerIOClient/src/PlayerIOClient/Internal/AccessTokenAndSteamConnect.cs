namespace PlayerIOClient.Internal
{
	public abstract partial class ApiChannel
	{
		#region AccessTokenConnectArgs
		public partial class identifier108 : PlayerIOClient.Internal.MPB.IProtoMessage
		{
			#region Methods
			public void Serialize(PlayerIOClient.Internal.MPB.MessageWriter writer, object sizeCacheId)
			{
				if (identifier109 != null)
				{
					writer.WriteTag(1, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(identifier109);
				}
				if (identifier110 != null)
				{
					writer.WriteTag(2, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(identifier110);
				}
				if (identifier111 != null)
				{
					writer.WriteTag(3, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(identifier111);
				}
				if (identifier112 != null && identifier112.Count > 0)
				{
					foreach (string PlayerInsightSegment in identifier112)
					{
						if (PlayerInsightSegment != null)
						{
							writer.WriteTag(4, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
							writer.WriteString(PlayerInsightSegment);
						}
					}
				}
				if (identifier113 != null)
				{
					writer.WriteTag(5, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(identifier113);
				}
				if (identifier114 != null && identifier114.Count > 0)
				{
					foreach (ApiChannel.KeyValueEntry ClientInfo in identifier114)
					{
						if (ClientInfo != null)
						{
							writer.WriteTag(6, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
							writer.WriteMessage(ClientInfo, sizeCacheId);
						}
					}
				}
			}
			public void Deserialize(PlayerIOClient.Internal.MPB.MessageReader reader)
			{
				int Id;
				PlayerIOClient.Internal.MPB.WireFormatType WireType;
				while (reader.ReadHeader(out Id, out WireType))
				switch (Id)
				{
					case 1:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					identifier109 = reader.ReadString();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(1, "GameId");
					break;
					case 2:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					identifier110 = reader.ReadString();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(2, "AccessToken");
					break;
					case 3:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					identifier111 = reader.ReadString();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(3, "PartnerId");
					break;
					case 4:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					{
						if (identifier112 == null)
						identifier112 = new global::System.Collections.Generic.List<string>();
						identifier112.Add(reader.ReadString());
					}
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(4, "PlayerInsightSegments");
					break;
					case 5:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					identifier113 = reader.ReadString();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(5, "ClientAPI");
					break;
					case 6:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					{
						if (identifier114 == null)
						identifier114 = new global::System.Collections.Generic.List<ApiChannel.KeyValueEntry>();
						identifier114.Add(reader.ReadMessage(new ApiChannel.KeyValueEntry()));
					}
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(6, "ClientInfo");
					break;
					default:	reader.Skip(Id, WireType);	break;
				}
			}
			public int CalculateSize(object sizeCacheId)
			{
				if (cachedSizeId == sizeCacheId)
				return cachedSize;
				int size = 0;
				if (identifier109 != null)
				size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(1) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(identifier109);
				if (identifier110 != null)
				size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(2) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(identifier110);
				if (identifier111 != null)
				size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(3) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(identifier111);
				if (identifier112 != null && identifier112.Count > 0)
				foreach (string PlayerInsightSegment in identifier112)
				{
					if (PlayerInsightSegment != null)
					size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(4) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(PlayerInsightSegment);
				}
				if (identifier113 != null)
				size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(5) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(identifier113);
				if (identifier114 != null && identifier114.Count > 0)
				foreach (ApiChannel.KeyValueEntry ClientInfo in identifier114)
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
		public class identifier115 : PlayerIOClient.Internal.MPB.IProtoMessage
		{
			#region Properties
			private string token;
			public string identifier116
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
			public string identifier117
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
			public bool identifier118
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
			public string identifier119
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
			public string identifier120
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
			public string identifier121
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
			public ApiChannel.InsightState identifier122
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
			public void Serialize(PlayerIOClient.Internal.MPB.MessageWriter writer, object sizeCacheId)
			{
				if (identifier116 != null)
				{
					writer.WriteTag(1, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(identifier116);
				}
				if (identifier117 != null)
				{
					writer.WriteTag(2, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(identifier117);
				}
				if (identifier118)
				{
					writer.WriteTag(3, PlayerIOClient.Internal.MPB.WireFormatType.Varint);
					writer.WriteBool(identifier118);
				}
				if (identifier119 != null)
				{
					writer.WriteTag(4, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(identifier119);
				}
				if (identifier120 != null)
				{
					writer.WriteTag(5, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(identifier120);
				}
				if (identifier121 != null)
				{
					writer.WriteTag(6, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(identifier121);
				}
				if (identifier122 != null)
				{
					writer.WriteTag(7, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteMessage(identifier122, sizeCacheId);
				}
			}
			public void Deserialize(PlayerIOClient.Internal.MPB.MessageReader reader)
			{
				int Id;
				PlayerIOClient.Internal.MPB.WireFormatType WireType;
				while (reader.ReadHeader(out Id, out WireType))
				switch (Id)
				{
					case 1:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					identifier116 = reader.ReadString();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(1, "Token");
					break;
					case 2:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					identifier117 = reader.ReadString();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(2, "UserId");
					break;
					case 3:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.Varint)
					identifier118 = reader.ReadBool();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(3, "ShowBranding");
					break;
					case 4:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					identifier119 = reader.ReadString();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(4, "GameFSRedirectMap");
					break;
					case 5:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					identifier120 = reader.ReadString();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(5, "FacebookUserId");
					break;
					case 6:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					identifier121 = reader.ReadString();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(6, "PartnerId");
					break;
					case 7:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					identifier122 = reader.ReadMessage(new ApiChannel.InsightState());
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(7, "PlayerInsightState");
					break;
					default:	reader.Skip(Id, WireType);	break;
				}
			}
			public int CalculateSize(object sizeCacheId)
			{
				if (cachedSizeId == sizeCacheId)
				return cachedSize;
				int size = 0;
				if (identifier116 != null)
				size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(1) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(identifier116);
				if (identifier117 != null)
				size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(2) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(identifier117);
				if (identifier118)
				size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(3) + PlayerIOClient.Internal.MPB.WireSize.GetBoolSize(identifier118);
				if (identifier119 != null)
				size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(4) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(identifier119);
				if (identifier120 != null)
				size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(5) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(identifier120);
				if (identifier121 != null)
				size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(6) + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(identifier121);
				if (identifier122 != null)
				size += PlayerIOClient.Internal.MPB.WireSize.GetTagSize(7) + PlayerIOClient.Internal.MPB.WireSize.GetMessageSize(identifier122, sizeCacheId);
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
		#region AccessTokenConnect
		public abstract class identifier123<T>
		{
			#region Properties
			public ApiChannel Channel;
			#endregion
			#region Methods
			public abstract T Convert(ApiChannel.identifier115 output);
			public T Call()
			{
				return Convert(Channel.Call<ApiChannel.identifier108, ApiChannel.identifier115, PlayerIOError>(418, new ApiChannel.identifier108
				{
					identifier109 = GameId,
					identifier110 = AccessToken,
					identifier111 = PartnerId,
					identifier112 = PlayerInsightSegments,
					identifier113 = ClientAPI,
					identifier114 = KeyValueEntryConverter.Convert(ClientInfo)
				}));
			}
			public void CallAsync(Callback<T> onSuccess, Callback<PlayerIOError> onError)
			{
				if (inUse) throw new global::System.Exception("Caller already in use");
				inUse = true;
				this.onSuccess = onSuccess;
				Channel.Call<ApiChannel.identifier108, ApiChannel.identifier115, PlayerIOError>(418, new ApiChannel.identifier108
				{
					identifier109 = GameId,
					identifier110 = AccessToken,
					identifier111 = PartnerId,
					identifier112 = PlayerInsightSegments,
					identifier113 = ClientAPI,
					identifier114 = KeyValueEntryConverter.Convert(ClientInfo)
				}, new Callback<ApiChannel.identifier115>(success), onError);
			}
			private void success(ApiChannel.identifier115 output)
			{
				var obj = Convert(output);
				if (onSuccess != null) {
					onSuccess(obj);
				}
			}
			#endregion
			#region Generated
			private bool inUse;
			private Callback<T> onSuccess;
			public string GameId;
			public string AccessToken;
			public string PartnerId;
			public global::System.Collections.Generic.List<string> PlayerInsightSegments;
			public string ClientAPI;
			public global::System.Collections.Generic.Dictionary<string, string> ClientInfo;
			#endregion
		}
		#endregion
		#region SteamConnectArgs
		public class identifier124 : PlayerIOClient.Internal.MPB.IProtoMessage
		{
			#region Properties
			private string gameId;
			public string identifier125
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
			public string identifier126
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
			public string identifier127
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
			public global::System.Collections.Generic.List<string> identifier128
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
			public string identifier129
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
			public global::System.Collections.Generic.List<ApiChannel.KeyValueEntry> identifier130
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
			public void Serialize(PlayerIOClient.Internal.MPB.MessageWriter writer, object sizeCacheId)
			{
				if (identifier125 != null)
				{
					writer.WriteTag(1, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(identifier125);
				}
				if (identifier126 != null)
				{
					writer.WriteTag(2, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(identifier126);
				}
				if (identifier127 != null)
				{
					writer.WriteTag(3, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(identifier127);
				}
				if (identifier128 != null && identifier128.Count > 0)
				{
					foreach (string PlayerInsightSegment in identifier128)
					{
						if (PlayerInsightSegment != null)
						{
							writer.WriteTag(4, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
							writer.WriteString(PlayerInsightSegment);
						}
					}
				}
				if (identifier129 != null)
				{
					writer.WriteTag(5, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(identifier129);
				}
				if (identifier130 != null && identifier130.Count > 0)
				{
					foreach (ApiChannel.KeyValueEntry ClientInfo in identifier130)
					{
						if (ClientInfo != null)
						{
							writer.WriteTag(6, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
							writer.WriteMessage(ClientInfo, sizeCacheId);
						}
					}
				}
			}
			public void Deserialize(PlayerIOClient.Internal.MPB.MessageReader reader)
			{
				int Id;
				PlayerIOClient.Internal.MPB.WireFormatType WireType;
				while (reader.ReadHeader(out Id, out WireType))
				switch (Id)
				{
					case 1:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					identifier125 = reader.ReadString();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(1, "GameId");
					break;
					case 2:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					identifier126 = reader.ReadString();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(2, "SteamAppId");
					break;
					case 3:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					identifier127 = reader.ReadString();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(3, "SteamSessionTicket");
					break;
					case 4:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					{
						if (identifier128 == null)
						identifier128 = new global::System.Collections.Generic.List<string>();
						identifier128.Add(reader.ReadString());
					}
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(4, "PlayerInsightSegments");
					break;
					case 5:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					identifier129 = reader.ReadString();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(5, "ClientAPI");
					break;
					case 6:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					{
						if (identifier130 == null)
						identifier130 = new global::System.Collections.Generic.List<ApiChannel.KeyValueEntry>();
						identifier130.Add(reader.ReadMessage(new ApiChannel.KeyValueEntry()));
					}
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(6, "ClientInfo");
					break;
					default:	reader.Skip(Id, WireType);	break;
				}
			}
			public int CalculateSize(object sizeCacheId)
			{
				if (cachedSizeId == sizeCacheId)
				return cachedSize;
				int size = 0;
				if (identifier125 != null)
				size += 1 + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(identifier125);
				if (identifier126 != null)
				size += 1 + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(identifier126);
				if (identifier127 != null)
				size += 1 + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(identifier127);
				if (identifier128 != null && identifier128.Count > 0)
				foreach (string PlayerInsightSegment in identifier128)
				{
					if (PlayerInsightSegment != null)
					size += 1 + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(PlayerInsightSegment);
				}
				if (identifier129 != null)
				size += 1 + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(identifier129);
				if (identifier130 != null && identifier130.Count > 0)
				foreach (ApiChannel.KeyValueEntry ClientInfo in identifier130)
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
		public class identifier131 : PlayerIOClient.Internal.MPB.IProtoMessage
		{
			#region Properties
			private string token;
			public string identifier132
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
			public string identifier133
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
			public bool identifier134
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
			public string identifier135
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
			public string identifier136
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
			public ApiChannel.InsightState identifier137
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
			public void Serialize(PlayerIOClient.Internal.MPB.MessageWriter writer, object sizeCacheId)
			{
				if (identifier132 != null)
				{
					writer.WriteTag(1, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(identifier132);
				}
				if (identifier133 != null)
				{
					writer.WriteTag(2, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(identifier133);
				}
				if (identifier134)
				{
					writer.WriteTag(3, PlayerIOClient.Internal.MPB.WireFormatType.Varint);
					writer.WriteBool(identifier134);
				}
				if (identifier135 != null)
				{
					writer.WriteTag(4, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(identifier135);
				}
				if (identifier136 != null)
				{
					writer.WriteTag(5, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteString(identifier136);
				}
				if (identifier137 != null)
				{
					writer.WriteTag(6, PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited);
					writer.WriteMessage(identifier137, sizeCacheId);
				}
			}
			public void Deserialize(PlayerIOClient.Internal.MPB.MessageReader reader)
			{
				int Id;
				PlayerIOClient.Internal.MPB.WireFormatType WireType;
				while (reader.ReadHeader(out Id, out WireType))
				switch (Id)
				{
					case 1:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					identifier132 = reader.ReadString();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(1, "Token");
					break;
					case 2:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					identifier133 = reader.ReadString();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(2, "UserId");
					break;
					case 3:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.Varint)
					identifier134 = reader.ReadBool();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(3, "ShowBranding");
					break;
					case 4:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					identifier135 = reader.ReadString();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(4, "GameFSRedirectMap");
					break;
					case 5:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					identifier136 = reader.ReadString();
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(5, "PartnerId");
					break;
					case 6:
					if (WireType == PlayerIOClient.Internal.MPB.WireFormatType.LengthDelimited)
					identifier137 = reader.ReadMessage(new ApiChannel.InsightState());
					else	throw new PlayerIOClient.Internal.MPB.ProtocolErrors.WrongWireTypeException(6, "PlayerInsightState");
					break;
					default:	reader.Skip(Id, WireType);	break;
				}
			}
			public int CalculateSize(object sizeCacheId)
			{
				if (cachedSizeId == sizeCacheId)
				return cachedSize;
				int size = 0;
				if (identifier132 != null)
				size += 1 + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(identifier132);
				if (identifier133 != null)
				size += 1 + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(identifier133);
				if (identifier134)
				size += 1 + PlayerIOClient.Internal.MPB.WireSize.GetBoolSize(identifier134);
				if (identifier135 != null)
				size += 1 + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(identifier135);
				if (identifier136 != null)
				size += 1 + PlayerIOClient.Internal.MPB.WireSize.GetStringSize(identifier136);
				if (identifier137 != null)
				size += 1 + PlayerIOClient.Internal.MPB.WireSize.GetMessageSize(identifier137, sizeCacheId);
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
		public abstract partial class identifier138<T>
		{
			#region Properties
			public ApiChannel Channel;
			#endregion
			#region Methods
			public abstract T Convert(ApiChannel.identifier131 output);
			public T Call()
			{
				return Convert(Channel.Call<ApiChannel.identifier124, ApiChannel.identifier131, PlayerIOError>(421, new ApiChannel.identifier124
				{
					identifier125 = GameId,
					identifier126 = SteamAppId,
					identifier127 = SteamSessionTicket,
					identifier128 = PlayerInsightSegments,
					identifier129 = ClientAPI,
					identifier130 = KeyValueEntryConverter.Convert(ClientInfo)
				}));
			}
			#endregion
			#region Generated
			private bool inUse;
			private Callback<T> onSuccess;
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
