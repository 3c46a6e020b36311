using System;
using System.Text;

/// <summary>
/// Fixed-layout header. Apply parses 52 bytes from payload, and the serializer writes the same 52
/// bytes plus 76 zero bytes, 128 in total.
/// </summary>
internal sealed class ArchiveHeader : PayloadBase
{
	private string signature;

	private byte[] key;

	private int format;

	private byte mode;

	private int size;

	private int depth;

	private int scale;

	private int width;

	private byte[] nonce;

	private int origin;

	private int limit;

	private int start;

	private int finish;

	private int step;

	private int span;

	private int extent;

	public ArchiveHeader()
	{
	}

	public ArchiveHeader(byte[] data) : base(data)
	{
	}

	/// <summary>
	/// Payload must hold at least 52 bytes, because the last field is read from offsets 48 to 51. A
	/// shorter array makes the indexing or BitConverter throw.
	/// </summary>
	public override void Apply()
	{
		// Each of the first six bytes becomes one char (byte 0x41 gives 'A'), producing a
		// 6-character signature.
		signature = System.Convert.ToChar(payload[0]).ToString() + System.Convert.ToChar(payload[1]).ToString();
		signature = signature + System.Convert.ToChar(payload[2]).ToString() + System.Convert.ToChar(payload[3]).ToString();
		signature = signature + System.Convert.ToChar(payload[4]).ToString() + System.Convert.ToChar(payload[5]).ToString();
		// Fresh arrays are allocated for key and nonce, so later changes to payload do not reach
		// them.
		key = new byte[5];
		key[0] = payload[6];
		key[1] = payload[7];
		key[2] = payload[8];
		key[3] = payload[9];
		key[4] = payload[10];
		format = System.Convert.ToInt32(payload[11]);
		mode = payload[12];
		// BitConverter uses the machine's byte order, which is little-endian on usual .NET
		// Framework hosts. The matching writes must use that same order for a round trip.
		size = BitConverter.ToInt32(payload, 13);
		depth = System.Convert.ToInt32(payload[17]);
		scale = System.Convert.ToInt32(payload[18]);
		// Offsets 19 and 20 hold a 16-bit value, read signed here.
		width = BitConverter.ToInt16(payload, 19);
		nonce = new byte[3];
		nonce[0] = payload[21];
		nonce[1] = payload[22];
		nonce[2] = payload[23];
		origin = BitConverter.ToInt32(payload, 24);
		limit = BitConverter.ToInt32(payload, 28);
		start = BitConverter.ToInt32(payload, 32);
		finish = BitConverter.ToInt32(payload, 36);
		step = BitConverter.ToInt32(payload, 40);
		span = BitConverter.ToInt32(payload, 44);
		extent = BitConverter.ToInt32(payload, 48);
	}

	public string GetSignature()
	{
		return signature;
	}

	public void SetSignature(string value)
	{
		signature = value;
	}

	public byte[] GetKey()
	{
		return key;
	}

	public void SetKey(byte[] value)
	{
		key = value;
	}

	public int GetFormat()
	{
		return format;
	}

	public void SetFormat(int value)
	{
		format = value;
	}

	public byte GetMode()
	{
		return mode;
	}

	public void SetMode(byte value)
	{
		mode = value;
	}

	public int GetSize()
	{
		return size;
	}

	public void SetSize(int value)
	{
		size = value;
	}

	public int GetDepth()
	{
		return depth;
	}

	public void SetDepth(int value)
	{
		depth = value;
	}

	public int GetScale()
	{
		return scale;
	}

	public void SetScale(int value)
	{
		scale = value;
	}

	public int GetWidth()
	{
		return width;
	}

	public void SetWidth(int value)
	{
		width = value;
	}

	public byte[] GetNonce()
	{
		return nonce;
	}

	public void SetNonce(byte[] value)
	{
		nonce = value;
	}

	public int GetOrigin()
	{
		return origin;
	}

	public void SetOrigin(int value)
	{
		origin = value;
	}

	public int GetLimit()
	{
		return limit;
	}

	public void SetLimit(int value)
	{
		limit = value;
	}

	public int GetStart()
	{
		return start;
	}

	public void SetStart(int value)
	{
		start = value;
	}

	public int GetFinish()
	{
		return finish;
	}

	public void SetFinish(int value)
	{
		finish = value;
	}

	public int GetStep()
	{
		return step;
	}

	public void SetStep(int value)
	{
		step = value;
	}

	public int GetSpan()
	{
		return span;
	}

	public void SetSpan(int value)
	{
		span = value;
	}

	public int GetExtent()
	{
		return extent;
	}

	public void SetExtent(int value)
	{
		extent = value;
	}

	/// <summary>
	/// Field order and sizes must mirror the offsets in Apply. Reordering either side breaks the
	/// round trip.
	/// </summary>
	public override byte[] ToBytes()
	{
		BitStream stream = new BitStream();
		stream.StartWriting();
		// ASCII gives one byte per char. The signature must be exactly 6 characters, or every
		// later offset shifts.
		byte[] bytes = Encoding.ASCII.GetBytes(signature);
		stream.WriteBytes(bytes);
		// Key must be 5 bytes and nonce 3 bytes. These setters accept arrays of any length, so the
		// lengths are not enforced.
		stream.WriteBytes(key);
		// Only the low byte of format, depth and scale is written. For example, 300 is stored as
		// 44.
		stream.WriteByte((byte)format);
		stream.WriteByte(mode);
		stream.WriteInt32(size);
		stream.WriteByte((byte)depth);
		stream.WriteByte((byte)scale);
		stream.WriteUInt16(width);
		stream.WriteBytes(nonce);
		stream.WriteInt32(origin);
		stream.WriteInt32(limit);
		stream.WriteInt32(start);
		stream.WriteInt32(finish);
		stream.WriteInt32(step);
		stream.WriteInt32(span);
		stream.WriteInt32(extent);
		// 76 zero bytes of padding bring the header to 128 bytes.
		byte[] array = new byte[76];
		stream.WriteBytes(array);
		return stream.FinishWriting();
	}
}
