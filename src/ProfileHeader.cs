/*
 * Holds a fixed-layout header of twelve tag characters followed by 32- and 64-bit integer fields.
 * Parse reads each field at a fixed byte offset from payload, and Serialize writes the same fields
 * in the same order through BitStream. The getters and setters only expose the fields between
 * those two steps.
 */
using System;
using System.Text;

internal sealed class ProfileHeader : IBitSource
{
    /// <summary>
    /// Must be exactly 12 characters for Serialize to keep every later field at the offset Parse
    /// expects.
    /// </summary>
    private string tag;
    private int flags;
	private int pageSize;
	private int pageCount;
	private int depth;
	private int stride;
	private int offset;
	private int length;
	private int capacity;
	private long timestamp;
	private long checksum;
	private int alignment;
	private int columns;
	private int rows;
	private int layers;
	private int channels;
	private int mode;
	private long extent;
	private int level;
	private int slot;
	private int index;
	private uint token;

	public ProfileHeader()
    {

    }

	public ProfileHeader(byte[] data) : base(data)
    {
    }

	/// <summary>
	/// The last field ends at byte 108, so payload needs at least 108 bytes; BitConverter throws if
	/// a read runs past the end.
	/// </summary>
	protected override void Parse()
    {
        // Each byte becomes the char with that code, so byte values map one-to-one to characters 0
        // to 255.
        tag = Convert.ToChar(payload[0]).ToString() + Convert.ToChar(payload[1]).ToString();
		tag = tag + Convert.ToChar(payload[2]).ToString() + Convert.ToChar(payload[3]).ToString();
		tag = tag + Convert.ToChar(payload[4]).ToString() + Convert.ToChar(payload[5]).ToString();
		tag = tag + Convert.ToChar(payload[6]).ToString() + Convert.ToChar(payload[7]).ToString();
		tag = tag + Convert.ToChar(payload[8]).ToString() + Convert.ToChar(payload[9]).ToString();
		tag = tag + Convert.ToChar(payload[10]).ToString() + Convert.ToChar(payload[11]).ToString();
		flags = BitConverter.ToInt32(payload, 12);
		pageSize = BitConverter.ToInt32(payload, 16);
		pageCount = BitConverter.ToInt32(payload, 20);
		depth = BitConverter.ToInt32(payload, 24);
		stride = BitConverter.ToInt32(payload, 28);
		offset = BitConverter.ToInt32(payload, 32);
		length = BitConverter.ToInt32(payload, 36);
		capacity = BitConverter.ToInt32(payload, 40);
		// The two 64-bit fields take 8 bytes each, which is why alignment starts at 60 rather than
		// 56.
		timestamp = BitConverter.ToInt64(payload, 44);
		checksum = BitConverter.ToInt64(payload, 52);
		alignment = BitConverter.ToInt32(payload, 60);
		columns = BitConverter.ToInt32(payload, 64);
		rows = BitConverter.ToInt32(payload, 68);
		layers = BitConverter.ToInt32(payload, 72);
		channels = BitConverter.ToInt32(payload, 76);
		mode = BitConverter.ToInt32(payload, 80);
		// extent is 64-bit, so level starts at 92.
		extent = BitConverter.ToInt64(payload, 84);
		level = BitConverter.ToInt32(payload, 92);
		slot = BitConverter.ToInt32(payload, 96);
		index = BitConverter.ToInt32(payload, 100);
		token = BitConverter.ToUInt32(payload, 104);
	}

	public string GetTag()
    {
		return tag;
    }

	public void SetTag(string value)
	{
		tag = value;
	}

	public int GetFlags()
	{
		return flags;
	}

	public void SetFlags(int value)
	{
		flags = value;
	}

	public int GetPageSize()
	{
		return pageSize;
	}

	public void SetPageSize(int value)
	{
		pageSize = value;
	}

	public int GetPageCount()
	{
		return pageCount;
	}

	public void SetPageCount(int value)
	{
		pageCount = value;
	}

	public int GetDepth()
	{
		return depth;
	}

	public void SetDepth(int value)
	{
		depth = value;
	}

	public int GetStride()
	{
		return stride;
	}

	public void SetStride(int value)
	{
		stride = value;
	}

	public int GetOffset()
	{
		return offset;
	}

	public void SetOffset(int value)
	{
		offset = value;
	}

	public int GetLength()
	{
		return length;
	}

	public void SetLength(int value)
	{
		length = value;
	}

	public int GetCapacity()
	{
		return capacity;
	}

	public void SetCapacity(int value)
	{
		capacity = value;
	}

	public long GetTimestamp()
	{
		return timestamp;
	}

	public void SetTimestamp(long value)
	{
		timestamp = value;
	}

	public long GetChecksum()
	{
		return checksum;
	}

	public void SetChecksum(long value)
	{
		checksum = value;
	}

	public int GetAlignment()
	{
		return alignment;
	}

	public void SetAlignment(int value)
	{
		alignment = value;
	}

	public int GetColumns()
	{
		return columns;
	}

	public void SetColumns(int value)
	{
		columns = value;
	}

	public int GetRows()
	{
		return rows;
	}

	public void SetRows(int value)
	{
		rows = value;
	}

	public int GetLayers()
	{
		return layers;
	}

	public void SetLayers(int value)
	{
		layers = value;
	}

	public int GetChannels()
	{
		return channels;
	}

	public void SetChannels(int value)
	{
		channels = value;
	}

	public int GetMode()
	{
		return mode;
	}

	public void SetMode(int value)
	{
		mode = value;
	}

	public long GetExtent()
	{
		return extent;
	}

	public void SetExtent(long value)
	{
		extent = value;
	}

	public int GetLevel()
	{
		return level;
	}

	public void SetLevel(int value)
	{
		level = value;
	}

	public int GetSlot()
	{
		return slot;
	}

	public void SetSlot(int value)
	{
		slot = value;
	}

	public int GetIndex()
	{
		return index;
	}

	public void SetIndex(int value)
	{
		index = value;
	}

	public uint GetToken()
	{
		return token;
	}

	public void SetToken(uint value)
	{
		token = value;
	}

    /// <summary>
    /// Field order and widths must match Parse exactly; swapping any two writes or changing a width
    /// shifts every later offset.
    /// </summary>
    public override byte[] Serialize()
    {
        BitStream writer = new BitStream();
        writer.StartWriting();
        // The tag length is not checked, so a tag of other than 12 characters moves every
        // following field.
        byte[] bytes = Encoding.ASCII.GetBytes(tag);
        writer.WriteBytes(bytes);
        writer.WriteInt32(flags);
		writer.WriteInt32(pageSize);
		writer.WriteInt32(pageCount);
		writer.WriteInt32(depth);
		writer.WriteInt32(stride);
		writer.WriteInt32(offset);
		writer.WriteInt32(length);
		writer.WriteInt32(capacity);
		writer.WriteInt64(timestamp);
		writer.WriteInt64(checksum);
		writer.WriteInt32(alignment);
		writer.WriteInt32(columns);
		writer.WriteInt32(rows);
		writer.WriteInt32(layers);
		writer.WriteInt32(channels);
		writer.WriteInt32(mode);
		writer.WriteInt64(extent);
		writer.WriteInt32(level);
		writer.WriteInt32(slot);
		writer.WriteInt32(index);
		writer.WriteUInt32(token);
        bytes = writer.FinishWriting();
        return bytes;
    }
}
