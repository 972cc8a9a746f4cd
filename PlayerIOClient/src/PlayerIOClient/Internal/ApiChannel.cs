/*
 * Declares the base of the channel that carries protobuf API calls. It has an abstract token
 * setter and a pair of calls that send args of type A under a method number. They return an O
 * directly or through callbacks, and report failures as E. GetError decodes a failed answer's body
 * into that error type. KeyValue is the shared key/value message; several empty subclasses give
 * existing messages other names, and SimpleConnectRequest adds "Arg" properties over
 * SimpleConnectArgs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PlayerIOClient.Internal.MPB;

namespace PlayerIOClient.Internal
{
	// The API container's own half: the calls the message callers go through, and the messages they name that no file held.
	public abstract partial class ApiChannel
	{
		public abstract void SetToken(string token);
		public abstract O Call<A, O, E>(int method, A args) where A : IProtoMessage, new() where O : IProtoMessage, new() where E : Exception;
		public abstract void Call<A, O, E>(int method, A args, Callback<O> success, Callback<E> error) where A : IProtoMessage, new() where O : IProtoMessage, new() where E : Exception;

		// A failed call's answer: an ApiError, or for a registration the error with each field's complaint.
		protected E GetError<E>(Stream responseStream) where E : Exception
		{
			// Only the exact type PlayerIORegistrationError takes this path. Its body carries a
			// complaint for each registration field.
			if (typeof(E) == typeof(PlayerIORegistrationError))
			{
				return MessageSerializer.Deserialize<RegistrationError>(responseStream).ToError() as E;
			}
			ApiError error = MessageSerializer.Deserialize<ApiError>(responseStream);
			// PlayerIOError here is the class in PlayerIOClient.Internal, which derives from the
			// public one. The as E cast gives null when E is not that class or one of its bases.
			return new PlayerIOError((ErrorCode)error.ErrorCode, error.Message) as E;
		}

		public partial class KeyValue
		{
			private object cachedSizeId;
			private int cachedSize;
			public string Key { get; set; }
			public string Value { get; set; }

			public void Serialize(MessageWriter writer, object sizeCacheId)
			{
				// Field 1 is the key and field 2 the value, both length-delimited. A null side is
				// left out and reads back as null.
				if (Key != null)
				{
					writer.WriteTag(1, WireFormatType.LengthDelimited);
					writer.WriteString(Key);
				}
				if (Value != null)
				{
					writer.WriteTag(2, WireFormatType.LengthDelimited);
					writer.WriteString(Value);
				}
			}

			public void Deserialize(MessageReader reader)
			{
				int field;
				WireFormatType wireType;
				while (reader.ReadHeader(out field, out wireType))
				{
					// A repeated field overwrites the earlier one, so the last key or value in the
					// data wins. Field 1 or 2 with another wire type throws, and any other field
					// is skipped so it does not stop the read.
					if (field == 1 && wireType == WireFormatType.LengthDelimited) Key = reader.ReadString();
					else if (field == 2 && wireType == WireFormatType.LengthDelimited) Value = reader.ReadString();
					else if (field == 1 || field == 2) throw new ProtocolErrors.WrongWireTypeException((uint)field, field == 1 ? "Key" : "Value");
					else reader.Skip(field, wireType);
				}
			}

			public static List<Msg_KeyValue> Convert(Dictionary<string, string> values)
			{
				return ToList<Msg_KeyValue>(values);
			}

			internal static List<T> ToList<T>(Dictionary<string, string> values) where T : KeyValue, new()
			{
				// A null dictionary gives an empty list. Entries follow the dictionary's
				// enumeration order and hold the keys and values as they are at the time of the
				// call.
				List<T> list = new List<T>();
				if (values != null)
					foreach (KeyValuePair<string, string> pair in values)
						list.Add(new T { Key = pair.Key, Value = pair.Value });
				return list;
			}
		}

		// The same key/value message under the names the other callers use.
		public class KeyValueEntry : KeyValue { }
		public class Msg_KeyValue : KeyValue { }
		public class InsightState : PlayerInsightState { }
		public class SimpleConnectResponse : SimpleConnectOutput { }
		public class PlayerObjectList : PayVaultContents { }
		public class VaultEntry : PayVaultContents { }
		public class FileListInfo : PlayerInsightState { }
		public class Msg_CreditCurrency : Msg_SpendCurrency { }
		public class BuyItemOutputInfo : PayVaultRefreshOutput { }

		public class SimpleConnectRequest : SimpleConnectArgs
		{
			public string GameIdArg { get { return GameId; } set { GameId = value; } }
			public string UsernameOrEmailArg { get { return UsernameOrEmail; } set { UsernameOrEmail = value; } }
			public string PasswordArg { get { return Password; } set { Password = value; } }
			public List<string> PlayerInsightSegmentsArg { get { return PlayerInsightSegments; } set { PlayerInsightSegments = value; } }
			public string ClientAPIArg { get { return ClientAPI; } set { ClientAPI = value; } }
			/// <summary>
			/// This property can only be set. The entries are copied into a new
			/// List&lt;KeyValue&gt;, so later changes to the passed list do not reach ClientInfo;
			/// null stays null.
			/// </summary>
			public List<KeyValueEntry> ClientInfoArg { set { ClientInfo = value == null ? null : new List<KeyValue>(value); } }
		}
	}
}
