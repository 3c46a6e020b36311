/*
 * Reads a table object's list of handles from bytes, with the field layout chosen by file version.
 * Every reader skips the leading header fields, reads the unique id and any extended data, then
 * reads a count, one or two handles that are not kept, and count handles into handles. Versions
 * other than R15 through R27 read nothing, and handles stays null until a read succeeds. The
 * constructor writes a value derived from the drawing file's creation time into styles at slot
 * keyIndex.
 */
using System.Collections.Generic;
using PelvoLix.Zaldezo;

internal sealed class SymbolTableObject2 : DrawingObject
{
    private List<ulong> handles;
	/// <summary>
	/// Picks which key mask of the drawing ComputeHandle combines with keyMask.
	/// </summary>
	private int keyIndex = 5;
	private ulong keyMask = 979285000999355653;

	public SymbolTableObject2(Drawing drawing, TextStyleList styles, ulong handle) : base(drawing)
    {
		objectKind = ObjectType.SymbolTable;
		styles.WriteHandle(ComputeHandle(drawing), keyIndex, false);
    }

	public List<ulong> GetHashes()
    {
        return handles;
    }

    internal override void ReadFromBytes(byte[] data, FileVersion version)
    {
		if (version == FileVersion.R15)
        {
			ReadR15(data);
        }
		else if (version == FileVersion.R18)
        {
			ReadR18(data);
        }
		else if (version == FileVersion.R21)
        {
			ReadR21(data);
        }
		else if (version == FileVersion.R24)
		{
			ReadR24(data);
		}
		else if (version == FileVersion.R27)
		{
			ReadR27(data);
		}
	}

	private void ReadR15(byte[] data)
    {
        BitStream reader = new BitStream(data);
        reader.ReadCompactInt32();
        // These header values are read only to advance the reader.
        reader.ReadCompactSmallInt();
        reader.ReadInt32();
        CompactInteger value = new CompactInteger();
        value.ReadValue(reader);
        uniqueId = value.GetValue();
		int xdataSize = reader.ReadCompactSmallInt();
		if (xdataSize == 0)
		{
			hasXData = false;
		}
		else
		{
			ReadExtendedData(xdataSize, reader);
			hasXData = true;
		}
		reader.ReadSmallTagged();
        int count = reader.ReadSmallTagged();
        // Two handles are read and dropped before the counted list starts.
        value.ReadValue(reader);
        value.ReadValue(reader);
        handles = new List<ulong>();
        for (int i = 0; i < count; i++)
        {
            value.ReadValue(reader);
            handles.Add(value.GetValue());
        }
    }

	private void ReadR18(byte[] data)
    {
        BitStream reader = new BitStream(data);
        reader.ReadCompactInt32();
		reader.ReadCompactSmallInt();
        reader.ReadInt32();
        CompactInteger value = new CompactInteger();
        value.ReadValue(reader);
        uniqueId = value.GetValue();
		int xdataSize = reader.ReadCompactSmallInt();
		if (xdataSize == 0)
		{
			hasXData = false;
		}
		else
		{
			ReadExtendedData(xdataSize, reader);
            hasXData = true;
		}
		reader.ReadSmallTagged();
		bool hasOwner;
		// A 0 bit means an owner handle follows, so one extra handle is read and dropped before
		// the list.
		if (reader.ReadOneBit() == 0)
		{
			hasOwner = true;
		}
		else
		{
			hasOwner = false;
		}
		int count = reader.ReadSmallTagged();
		value.ReadValue(reader);
		if (hasOwner == true)
        {
			value.ReadValue(reader);
        }
		handles = new List<ulong>();
		for (int i = 0; i < count; i++)
		{
			value.ReadValue(reader);
			handles.Add(value.GetValue());
		}
	}

	private void ReadR21(byte[] data)
    {
		BitStream reader = new BitStream(data);
		reader.ReadCompactInt32();
		reader.ReadCompactSmallInt();
		reader.ReadInt32();
		CompactInteger value = new CompactInteger();
		value.ReadValue(reader);
		uniqueId = value.GetValue();
		int xdataSize = reader.ReadCompactSmallInt();
		if (xdataSize == 0)
		{
			hasXData = false;
		}
		else
		{
			ReadExtendedData(xdataSize, reader);
            hasXData = true;
		}
		reader.ReadSmallTagged();
		bool hasOwner;
		if (reader.ReadOneBit() == 0)
		{
			hasOwner = true;
		}
		else
		{
			hasOwner = false;
		}
		int count = reader.ReadSmallTagged();
		// Unlike R18, an extra bit sits between the count and the handles.
		reader.ReadOneBit();
		value.ReadValue(reader);
		if (hasOwner == true)
		{
			value.ReadValue(reader);
		}
		handles = new List<ulong>();
		for (int i = 0; i < count; i++)
		{
			value.ReadValue(reader);
			handles.Add(value.GetValue());
		}
	}

	private void ReadR24(byte[] data)
	{
		BitStream reader = new BitStream(data);
		reader.ReadCompactInt32();
		// Header fields here use different encodings from R21 and earlier; the rest matches R21.
		reader.ReadVarUInt64();
		reader.ReadTaggedInt();
		CompactInteger value = new CompactInteger();
		value.ReadValue(reader);
		uniqueId = value.GetValue();
		int xdataSize = reader.ReadCompactSmallInt();
		if (xdataSize == 0)
		{
			hasXData = false;
		}
		else
		{
			ReadExtendedData(xdataSize, reader);
			hasXData = true;
		}
		reader.ReadSmallTagged();
		bool hasOwner;
		if (reader.ReadOneBit() == 0)
		{
			hasOwner = true;
		}
		else
		{
			hasOwner = false;
		}
		int count = reader.ReadSmallTagged();
		reader.ReadOneBit();
		value.ReadValue(reader);
		if (hasOwner == true)
		{
			value.ReadValue(reader);
		}
		handles = new List<ulong>();
		for (int i = 0; i < count; i++)
		{
			value.ReadValue(reader);
			handles.Add(value.GetValue());
		}
	}

	private void ReadR27(byte[] data)
	{
		BitStream reader = new BitStream(data);
		reader.ReadCompactInt32();
		reader.ReadVarUInt64();
		reader.ReadTaggedInt();
		CompactInteger value = new CompactInteger();
		value.ReadValue(reader);
		uniqueId = value.GetValue();
		int xdataSize = reader.ReadCompactSmallInt();
		if (xdataSize == 0)
		{
			hasXData = false;
		}
		else
		{
			ReadExtendedData(xdataSize, reader);
			hasXData = true;
		}
		reader.ReadSmallTagged();
		bool hasOwner;
		if (reader.ReadOneBit() == 0)
		{
			hasOwner = true;
		}
		else
		{
			hasOwner = false;
		}
		// R27 adds a further bit before the count as well.
		reader.ReadOneBit();
		int count = reader.ReadSmallTagged();
		reader.ReadOneBit();
		value.ReadValue(reader);
		if (hasOwner == true)
		{
			value.ReadValue(reader);
		}
		handles = new List<ulong>();
		for (int i = 0; i < count; i++)
		{
			value.ReadValue(reader);
			handles.Add(value.GetValue());
		}
	}

	private ulong ComputeHandle(Drawing drawing)
	{
		// The key-mask XOR is subtracted from the creation-time ticks as unsigned values, so the
		// result wraps around when the subtrahend is larger.
		return (ulong)drawing.GetCore().GetFileInfo().CreationTimeUtc.Ticks - (keyMask ^ drawing.GetCore().GetKeyMask(keyIndex));
	}
}
