using System;
using System.IO;
using Google.Protobuf;

// The protobuf wire layer the message classes write and read with: a thin wrapper over Google.Protobuf's coded streams.
namespace PlayerIOClient.Internal.MPB
{
	public enum identifier662
	{
		Varint = 0,
		Fixed64 = 1,
		LengthDelimited = 2,
		StartGroup = 3,
		EndGroup = 4,
		Fixed32 = 5,
	}

	// The second name of identifier662's values.
	public static class WireType
	{
		public const identifier662 Varint = identifier662.Varint;
		public const identifier662 LengthDelimited = identifier662.LengthDelimited;
	}

	public interface identifier658
	{
		void Serialize(identifier684 writer, object sizeCacheId);
		void Deserialize(identifier682 reader);
		int CalculateSize(object sizeCacheId);
	}

	public interface IMessage : identifier658
	{
	}

	public class identifier684
	{
		private readonly Google.Protobuf.CodedOutputStream output;

		public identifier684(Stream stream)
		{
			output = new Google.Protobuf.CodedOutputStream(stream, true);
		}

		public void WriteTag(int fieldNumber, identifier662 wireType) { output.WriteTag(fieldNumber, (WireFormat.WireType)wireType); }
		public void WriteString(string value) { output.WriteString(value); }
		public void WriteInt32(int value) { output.WriteInt32(value); }
		public void WriteUInt32(uint value) { output.WriteUInt32(value); }
		public void WriteInt64(long value) { output.WriteInt64(value); }
		public void WriteBool(bool value) { output.WriteBool(value); }

		public void WriteMessage(identifier658 message, object sizeCacheId)
		{
			output.WriteLength(message.CalculateSize(sizeCacheId));
			message.Serialize(this, sizeCacheId);
		}

		public void Flush() { output.Flush(); }
	}

	public class identifier682
	{
		private readonly CodedInputStream input;

		public identifier682(Stream stream)
		{
			input = new CodedInputStream(stream, true);
		}

		public identifier682(byte[] data)
		{
			input = new CodedInputStream(data);
		}

		// False at the end of the message.
		public bool ReadHeader(out int fieldNumber, out identifier662 wireType)
		{
			uint tag = input.ReadTag();
			fieldNumber = WireFormat.GetTagFieldNumber(tag);
			wireType = (identifier662)WireFormat.GetTagWireType(tag);
			return tag != 0;
		}

		public string ReadString() { return input.ReadString(); }
		public int ReadInt32() { return input.ReadInt32(); }
		public uint ReadUInt32() { return input.ReadUInt32(); }
		public long ReadInt64() { return input.ReadInt64(); }
		public bool ReadBool() { return input.ReadBool(); }

		public T ReadMessage<T>(T message) where T : identifier658
		{
			message.Deserialize(new identifier682(input.ReadBytes().ToByteArray()));
			return message;
		}

		// Skips the field whose header was read last.
		public void Skip(int fieldNumber, identifier662 wireType)
		{
			input.SkipLastField();
		}
	}

	public class identifier683
	{
		public static int GetTagSize(int fieldNumber) { return Google.Protobuf.CodedOutputStream.ComputeTagSize(fieldNumber); }
		public static int GetStringSize(string value) { return Google.Protobuf.CodedOutputStream.ComputeStringSize(value); }
		public static int GetInt32Size(int value) { return Google.Protobuf.CodedOutputStream.ComputeInt32Size(value); }
		public static int GetUInt32Size(uint value) { return Google.Protobuf.CodedOutputStream.ComputeUInt32Size(value); }
		public static int GetInt64Size(long value) { return Google.Protobuf.CodedOutputStream.ComputeInt64Size(value); }
		public static int GetBoolSize(bool value) { return Google.Protobuf.CodedOutputStream.ComputeBoolSize(value); }

		public static int GetMessageSize(identifier658 message, object sizeCacheId)
		{
			int size = message.CalculateSize(sizeCacheId);
			return Google.Protobuf.CodedOutputStream.ComputeLengthSize(size) + size;
		}
	}

	// The other names of identifier683.
	public class SizeCalculator : identifier683
	{
	}

	public class CodedOutputStream : identifier683
	{
	}

	public static class identifier677
	{
		// A field came with another wire type than its message declares.
		public class identifier678 : Exception
		{
			public identifier678(uint fieldNumber, string fieldName)
				: base("Field " + fieldNumber + " (" + fieldName + ") has an unexpected wire type")
			{
			}
		}
	}

	public static class InvalidProtocolBufferException
	{
		public class ObjectCorruptedException : identifier677.identifier678
		{
			public ObjectCorruptedException(uint fieldNumber, string fieldName) : base(fieldNumber, fieldName) { }
		}

		public class InvalidWireTypeException : identifier677.identifier678
		{
			public InvalidWireTypeException(uint fieldNumber, string fieldName) : base(fieldNumber, fieldName) { }
		}
	}

	public static class ProtocolBufferException
	{
		public class UnexpectedWireTypeException : identifier677.identifier678
		{
			public UnexpectedWireTypeException(uint fieldNumber, string fieldName) : base(fieldNumber, fieldName) { }
		}
	}

	public static class identifier685
	{
		public static byte[] Serialize(identifier658 message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				identifier684 writer = new identifier684(stream);
				message.Serialize(writer, new object());
				writer.Flush();
				return stream.ToArray();
			}
		}

		public static T Deserialize<T>(Stream stream) where T : identifier658, new()
		{
			T message = new T();
			message.Deserialize(new identifier682(stream));
			return message;
		}
	}
}
