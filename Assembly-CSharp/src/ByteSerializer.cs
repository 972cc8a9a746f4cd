/*
 * Packs values into a growing byte list and reads them back in the same order, with no type tags,
 * so every read sequence must mirror its write sequence exactly. Add overloads append fixed-width
 * values through BitConverter in the platform's byte order, and strings and byte arrays carry a
 * 4-byte length prefix. BeginRead copies the written bytes into a read buffer and rewinds a
 * cursor, and each Get call advances that cursor by the width it consumes. PeekLong reads without
 * advancing, and bytes added after BeginRead are not seen until it is called again.
 */
using System;
using System.Collections.Generic;
using LanleVo.Simulation;
using System.Text;
using System.Linq;

public class ByteSerializer : Serializer
{
    public SaveVersion SaveVersion {get;set;}

    readonly List<byte> _bytes = new List<byte>();

    /// <summary>
    /// Read cursor into _read; for example, after GetInt then GetBoolean it sits at 5.
    /// </summary>
    int _marker;
    byte[] _read;
    int _lastMarkedLength;

    public ByteSerializer()
    {
    }

    /// <summary>
    /// With null bytes nothing is loaded and BeginRead is not called, so _read stays null;
    /// otherwise the bytes are copied in and the cursor is set to the start, ready for Get calls.
    /// </summary>
    public ByteSerializer(byte[] bytes, bool decompress)
    {
        if (bytes == null)
        {
            return;
        }

        if (decompress)
        {
            bytes = Decompress(bytes);
        }

        _bytes.AddRange(bytes.ToArray());
        BeginRead();
    }

    public void EndSection(string section)
    {
    }

    public void AppendBytes(byte[] bytes)
    {
        _bytes.AddRange(bytes);
    }

    public byte[] GetBytes(bool compress)
    {
        byte[] result = _bytes.ToArray();

        if (compress)
        {
            result = Compress(result);
        }

        return result;
    }

    public void BeginRead()
    {
        _read = _bytes.ToArray();
        _marker = 0;
    }

    public void Add(bool value)
    {
        _bytes.Add((byte)(value ? 1 : 0));
    }

    public void Add(double value)
    {
        _bytes.AddRange(BitConverter.GetBytes(value).ToArray());
    }

    public void Add(float value)
    {
        _bytes.AddRange(BitConverter.GetBytes(value).ToArray());
    }

    public void Add(int value)
    {
        _bytes.AddRange(BitConverter.GetBytes(value).ToArray());
    }

    public void Add(byte value)
    {
        _bytes.Add(value);
    }

    public void Add(long value)
    {
        _bytes.AddRange(BitConverter.GetBytes(value).ToArray());
    }

    /// <summary>
    /// Unless neverNull is set, a presence byte comes before the coordinates, so a location takes 9
    /// bytes (or 1 when null) instead of 8; GetWorldLoc must be given the same flag.
    /// </summary>
    public void Add(WorldLoc loc, bool neverNull)
    {
        Assert.Test(!neverNull || loc != null);

        if (!neverNull)
        {
            Add(loc != null);
            if (loc == null)
            {
                return;
            }
        }

        Add(loc.X);
        Add(loc.Y);
    }

    public WorldLoc GetWorldLoc(bool neverNull)
    {
        if (!neverNull && !GetBoolean())
        {
            return null;
        }

        float x = GetFloat();
        float y = GetFloat();

        return new WorldLoc(x, y);
    }

    public void Add(DateTime value)
    {
        Add(value.Ticks);
    }

    /// <summary>
    /// Null is written as an empty string: a 4-byte UTF-8 byte count followed by the bytes, so "ab"
    /// takes 6 bytes.
    /// </summary>
    public void Add(string value)
    {
        if (value == null)
        {
            value = string.Empty;
        }

        byte[] bytes = Encoding.UTF8.GetBytes(value);

        _bytes.AddRange(BitConverter.GetBytes(bytes.Length).ToArray());
        _bytes.AddRange(bytes.ToArray());
    }

    public void Add(uint value)
    {
        _bytes.AddRange(BitConverter.GetBytes(value));
    }

    public void Add(byte[] bytes)
    {
        Add(bytes.Length);
        _bytes.AddRange(bytes);
    }

    public byte[] GetSubBytes()
    {
        int length = GetInt();

        byte[] bytes = new byte[length];

        for (int i = 0; i < length; ++i)
        {
            bytes[i] = _read[_marker];
            _marker++;
        }

        return bytes;
    }

    public bool GetBoolean()
    {
        // Only a byte of exactly 1 reads as true; any other value reads as false.
        bool result = _read[_marker] == 1;
        _marker++;
        return result;
    }

    public double GetDouble()
    {
        double result = BitConverter.ToDouble(_read, _marker);
        _marker += 8;
        return result;
    }

    public float GetFloat()
    {
        float result = BitConverter.ToSingle(_read, _marker);
        _marker += 4;
        return result;
    }

    public int GetInt()
    {
        int result = BitConverter.ToInt32(_read, _marker);
        _marker += 4;
        return result;
    }

    public byte GetByte()
    {
        byte result = _read[_marker];
        _marker++;
        return result;
    }

    public long GetLong()
    {
        long result = BitConverter.ToInt64(_read, _marker);
        _marker += 8;
        return result;
    }

    public long PeekLong()
    {
        long result = BitConverter.ToInt64(_read, _marker);
        return result;
    }

    /// <summary>
    /// Reads the length prefix, then that many UTF-8 bytes; an empty result becomes null, so null
    /// and empty strings both come back as null.
    /// </summary>
    public string GetString()
    {
        int byteLength = BitConverter.ToInt32(_read, _marker);

        _marker += 4;

        string str = Encoding.UTF8.GetString(_read, _marker, byteLength);

        _marker += byteLength;

        if (string.IsNullOrEmpty(str))
        {
            str = null;
        }

        return str;
    }

    public DateTime GetDateTime()
    {
        // The stored ticks carry no kind, so the result is always marked UTC, whatever kind was
        // written.
        DateTime result = new DateTime(GetLong(), DateTimeKind.Utc);
        return result;
    }

    static byte[] Compress(byte[] bytes)
    {
        return bytes;
    }

    static byte[] Decompress(byte[] bytes)
    {
        return bytes;
    }
}
