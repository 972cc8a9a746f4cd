/*
 * Wraps Google.Protobuf's coded streams for the message classes. Each message implements
 * IProtoMessage. Serialize writes its set fields through MessageWriter, and Deserialize loops on
 * MessageReader.ReadHeader until it returns false. CalculateSize gives the byte count that
 * MessageWriter.WriteMessage writes as the length prefix of a nested message. WireSize computes
 * the pieces of those sizes, and MessageSerializer turns a whole message into bytes or reads one
 * from a stream. The classes declared under other names add nothing to the types they derive from.
 */
using System;
using System.IO;
using Google.Protobuf;

// The protobuf wire layer the message classes write and read with: a thin wrapper over Google.Protobuf's coded streams.
namespace PlayerIOClient.Internal.MPB
{
	/// <summary>
	/// The numbers are protobuf's own wire type codes, which lets MessageWriter and MessageReader
	/// cast them straight to and from WireFormat.WireType.
	/// </summary>
	public enum WireFormatType
	{
		Varint = 0,
		Fixed64 = 1,
		LengthDelimited = 2,
		StartGroup = 3,
		EndGroup = 4,
		Fixed32 = 5,
	}

	// The second name of WireFormatType's values.
	public static class WireType
	{
		public const WireFormatType Varint = WireFormatType.Varint;
		public const WireFormatType LengthDelimited = WireFormatType.LengthDelimited;
	}

	public interface IProtoMessage
	{
		/// <summary>
		/// sizeCacheId is one object shared through a whole serialization pass. A message may
		/// return the size it already computed for the same id.
		/// </summary>
		void Serialize(MessageWriter writer, object sizeCacheId);
		void Deserialize(MessageReader reader);
		int CalculateSize(object sizeCacheId);
	}

	public interface IMessage : IProtoMessage
	{
	}

	public class MessageWriter
	{
		private readonly Google.Protobuf.CodedOutputStream output;

		public MessageWriter(Stream stream)
		{
			// The true argument leaves the stream open. Written bytes stay in the buffer until
			// Flush.
			output = new Google.Protobuf.CodedOutputStream(stream, true);
		}

		public void WriteTag(int fieldNumber, WireFormatType wireType) { output.WriteTag(fieldNumber, (WireFormat.WireType)wireType); }
		public void WriteString(string value) { output.WriteString(value); }
		public void WriteInt32(int value) { output.WriteInt32(value); }
		public void WriteUInt32(uint value) { output.WriteUInt32(value); }
		public void WriteInt64(long value) { output.WriteInt64(value); }
		public void WriteBool(bool value) { output.WriteBool(value); }

		public void WriteMessage(IProtoMessage message, object sizeCacheId)
		{
			// The length is written before the body, so CalculateSize must count exactly the bytes
			// Serialize writes. Otherwise the reader splits the data in the wrong place.
			output.WriteLength(message.CalculateSize(sizeCacheId));
			message.Serialize(this, sizeCacheId);
		}

		public void Flush() { output.Flush(); }
	}

	public class MessageReader
	{
		private readonly CodedInputStream input;

		public MessageReader(Stream stream)
		{
			input = new CodedInputStream(stream, true);
		}

		public MessageReader(byte[] data)
		{
			input = new CodedInputStream(data);
		}

		// False at the end of the message.
		public bool ReadHeader(out int fieldNumber, out WireFormatType wireType)
		{
			// ReadTag gives 0 at the end of input. Otherwise the low three bits of the tag are the
			// wire type and the rest is the field number, so tag 18 reads as field 2 with wire
			// type 2 (LengthDelimited).
			uint tag = input.ReadTag();
			fieldNumber = WireFormat.GetTagFieldNumber(tag);
			wireType = (WireFormatType)WireFormat.GetTagWireType(tag);
			return tag != 0;
		}

		public string ReadString() { return input.ReadString(); }
		public int ReadInt32() { return input.ReadInt32(); }
		public uint ReadUInt32() { return input.ReadUInt32(); }
		public long ReadInt64() { return input.ReadInt64(); }
		public bool ReadBool() { return input.ReadBool(); }

		public T ReadMessage<T>(T message) where T : IProtoMessage
		{
			// The nested message is read from its own copy of its bytes. Its ReadHeader loop
			// therefore ends at its own end instead of running on into the parent's fields.
			message.Deserialize(new MessageReader(input.ReadBytes().ToByteArray()));
			return message;
		}

		// Skips the field whose header was read last.
		public void Skip(int fieldNumber, WireFormatType wireType)
		{
			// This skips the field of the tag that the last ReadHeader read, so it must come
			// straight after that call.
			input.SkipLastField();
		}
	}

	public class WireSize
	{
		/// <summary>
		/// Inside this namespace the name CodedOutputStream means the empty class below, so
		/// Google's type is named in full here and in MessageWriter.
		/// </summary>
		public static int GetTagSize(int fieldNumber) { return Google.Protobuf.CodedOutputStream.ComputeTagSize(fieldNumber); }
		public static int GetStringSize(string value) { return Google.Protobuf.CodedOutputStream.ComputeStringSize(value); }
		public static int GetInt32Size(int value) { return Google.Protobuf.CodedOutputStream.ComputeInt32Size(value); }
		public static int GetUInt32Size(uint value) { return Google.Protobuf.CodedOutputStream.ComputeUInt32Size(value); }
		public static int GetInt64Size(long value) { return Google.Protobuf.CodedOutputStream.ComputeInt64Size(value); }
		public static int GetBoolSize(bool value) { return Google.Protobuf.CodedOutputStream.ComputeBoolSize(value); }

		public static int GetMessageSize(IProtoMessage message, object sizeCacheId)
		{
			int size = message.CalculateSize(sizeCacheId);
			// For example, a 200-byte message needs a 2-byte varint length, so it takes 202 bytes
			// in its parent.
			return Google.Protobuf.CodedOutputStream.ComputeLengthSize(size) + size;
		}
	}

	// The other names of WireSize.
	public class SizeCalculator : WireSize
	{
	}

	public class CodedOutputStream : WireSize
	{
	}

	public static class ProtocolErrors
	{
		// A field came with another wire type than its message declares.
		public class WrongWireTypeException : Exception
		{
			public WrongWireTypeException(uint fieldNumber, string fieldName)
				: base("Field " + fieldNumber + " (" + fieldName + ") has an unexpected wire type")
			{
			}
		}
	}

	public static class InvalidProtocolBufferException
	{
		public class ObjectCorruptedException : ProtocolErrors.WrongWireTypeException
		{
			public ObjectCorruptedException(uint fieldNumber, string fieldName) : base(fieldNumber, fieldName) { }
		}

		public class InvalidWireTypeException : ProtocolErrors.WrongWireTypeException
		{
			public InvalidWireTypeException(uint fieldNumber, string fieldName) : base(fieldNumber, fieldName) { }
		}
	}

	public static class ProtocolBufferException
	{
		public class UnexpectedWireTypeException : ProtocolErrors.WrongWireTypeException
		{
			public UnexpectedWireTypeException(uint fieldNumber, string fieldName) : base(fieldNumber, fieldName) { }
		}
	}

	public static class MessageSerializer
	{
		public static byte[] Serialize(IProtoMessage message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				MessageWriter writer = new MessageWriter(stream);
				// A new object as the size cache id makes each call compute sizes again instead of
				// using ones cached from an earlier pass.
				message.Serialize(writer, new object());
				// Flush must come before ToArray, or buffered bytes would be missing from the
				// result.
				writer.Flush();
				return stream.ToArray();
			}
		}

		public static T Deserialize<T>(Stream stream) where T : IProtoMessage, new()
		{
			T message = new T();
			// The message reads until the stream ends, and the stream is left open.
			message.Deserialize(new MessageReader(stream));
			return message;
		}
	}
}
