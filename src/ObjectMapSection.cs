/*
 * Reads a symbol-table object from a bit-packed record whose layout depends on the file version,
 * and keeps its unique id, whether it carries extended data, and the handles it lists.
 * ReadFromBytes dispatches by version, and R21 shares the R18 reader. Each reader parses the fixed
 * fields, takes the handle count from them, then switches through SeekBitPosition to the handle
 * area. There it reads one or two leading handles before the listed handles. The constructor
 * writes a value derived from the drawing's creation time into viewList and sets that list's sort
 * key.
 */
using System.Collections.Generic;
using PelvoLix.Zaldezo;

/// <summary>
/// Represents a Symbol Table.
/// 
/// </summary>

internal sealed class ObjectMapSection : DrawingObject
{

    /// <summary>
    /// Remains null until ReadFromBytes runs for one of the handled versions.
    /// </summary>
    private List<ulong> objectHandles;

    /// <summary>
    /// Used both as the handle width for WriteHandle and as the argument to GetKeyMask.
    /// </summary>
    private int handleSize = 4;

    private ulong timestampMask = 906947027218088964uL;

    public ObjectMapSection(Drawing drawing, ViewList viewList, int sortKey, ulong handle): base(drawing)
    {
        objectKind = ObjectType.SymbolTable;
        viewList.WriteHandle(ComputeTimestampKey(drawing), handleSize, false);
        viewList.SetSortKey(sortKey);
    }

    public List<ulong> GetObjectHandles()
    {
        return objectHandles;
    }

    /// <summary>
    /// Unmatched versions leave every field untouched.
    /// </summary>
    internal override void ReadFromBytes(byte[] data, FileVersion version)
    {
        if (version == FileVersion.R15)
        {
            ReadR15(data);
            return;
        }

        if (version == FileVersion.R18)
        {
            ReadR18(data);
            return;
        }

        if (version == FileVersion.R21)
        {
            ReadR18(data);
            return;
        }

        if (version == FileVersion.R24)
        {
            ReadR24(data);
            return;
        }

        if (version == FileVersion.R27)
        {
            ReadR27(data);
        }
    }

    /// <summary>
    /// In this layout, both leading handles are always present and are read before the listed
    /// handles.
    /// </summary>
    private void ReadR15(byte[] data)
    {
        int bitPosition;
        int extendedDataSize;
        int handleCount;
        CompactInteger value;
        int i;
        BitStream stream = new BitStream(data);
        int headerLength;
        // Only the encoded length of the size prefix is kept, as the base for SeekBitPosition.
        stream.ReadCompactInt32WithLength(out headerLength);
        stream.ReadCompactSmallInt();
        bitPosition = stream.ReadInt32();
        value = new CompactInteger();
        value.ReadValue(stream);
        uniqueId = (value.GetValue());
        extendedDataSize = stream.ReadCompactSmallInt();
        if (extendedDataSize == 0)
        {
            hasXData = false;
        }
        else
        {
            ReadExtendedData(extendedDataSize, stream);
            hasXData = true;
        }

        stream.ReadSmallTagged();
        handleCount = stream.ReadSmallTagged();
        stream = SeekBitPosition(bitPosition, headerLength, data);
        // Both leading handles are read and discarded; only the loop's values are kept.
        value.ReadValue(stream);
        value.ReadValue(stream);
        objectHandles = new List<ulong>();
        for (i = 0; i < handleCount; i++)
        {
            value.ReadValue(stream);
            objectHandles.Add(value.GetValue());
        }
    }

    private void ReadR18(byte[] data)
    {
        int bitPosition;
        int extendedDataSize;
        int handleCount;
        CompactInteger value;
        int i;
        bool hasExtraHandle;
        BitStream stream = new BitStream(data);
        int headerLength;
        stream.ReadCompactInt32WithLength(out headerLength);
        stream.ReadCompactSmallInt();
        bitPosition = stream.ReadInt32();
        value = new CompactInteger();
        value.ReadValue(stream);
        uniqueId = (value.GetValue());
        extendedDataSize = stream.ReadCompactSmallInt();
        if (extendedDataSize == 0)
        {
            hasXData = false;
        }
        else
        {
            ReadExtendedData(extendedDataSize, stream);
            hasXData = true;
        }

        stream.ReadSmallTagged();
        // A 0 bit means a second leading handle precedes the listed handles.
        if (stream.ReadOneBit() == 0)
        {
            hasExtraHandle = true;
        }
        else
        {
            hasExtraHandle = false;
        }

        handleCount = stream.ReadSmallTagged();
        stream = SeekBitPosition(bitPosition, headerLength, data);
        value.ReadValue(stream);
        if (hasExtraHandle)
        {
            value.ReadValue(stream);
        }

        objectHandles = new List<ulong>();
        for (i = 0; i < handleCount; i++)
        {
            value.ReadValue(stream);
            objectHandles.Add(value.GetValue());
        }
    }

    private void ReadR24(byte[] data)
    {
        int bitPosition;
        int extendedDataSize;
        int handleCount;
        CompactInteger value;
        int i;
        bool hasExtraHandle;
        BitStream stream = new BitStream(data);
        int objectSize;
        int headerLength;
        objectSize = stream.ReadCompactInt32WithLength(out headerLength);
        int bitSizeLength;
        // These versions store the handle area's size in bits, and the area occupies the end of
        // the object.
        int handleBits = ((int) (stream.ReadVarUInt64WithLength(out bitSizeLength)));
        int dataStart = headerLength + bitSizeLength;
        // For example, a 50-byte object with 96 handle bits gives 400 − 96 = 304.
        bitPosition = objectSize * 8 - handleBits;
        stream.ReadTaggedInt();
        value = new CompactInteger();
        value.ReadValue(stream);
        uniqueId = (value.GetValue());
        extendedDataSize = stream.ReadCompactSmallInt();
        if (extendedDataSize == 0)
        {
            hasXData = false;
        }
        else
        {
            ReadExtendedData(extendedDataSize, stream);
            hasXData = true;
        }

        stream.ReadSmallTagged();
        if (stream.ReadOneBit() == 0)
        {
            hasExtraHandle = true;
        }
        else
        {
            hasExtraHandle = false;
        }

        handleCount = stream.ReadSmallTagged();
        stream = SeekBitPosition(bitPosition, dataStart, data);
        value.ReadValue(stream);
        if (hasExtraHandle)
        {
            value.ReadValue(stream);
        }

        objectHandles = new List<ulong>();
        for (i = 0; i < handleCount; i++)
        {
            value.ReadValue(stream);
            objectHandles.Add(value.GetValue());
        }
    }

    private void ReadR27(byte[] data)
    {
        int bitPosition;
        int extendedDataSize;
        int handleCount;
        CompactInteger value;
        int i;
        bool hasExtraHandle;
        BitStream stream = new BitStream(data);
        int objectSize;
        int headerLength;
        objectSize = stream.ReadCompactInt32WithLength(out headerLength);
        int bitSizeLength;
        int handleBits = ((int) (stream.ReadVarUInt64WithLength(out bitSizeLength)));
        int dataStart = headerLength + bitSizeLength;
        bitPosition = objectSize * 8 - handleBits;
        stream.ReadTaggedInt();
        value = new CompactInteger();
        value.ReadValue(stream);
        uniqueId = (value.GetValue());
        extendedDataSize = stream.ReadCompactSmallInt();
        if (extendedDataSize == 0)
        {
            hasXData = false;
        }
        else
        {
            ReadExtendedData(extendedDataSize, stream);
            hasXData = true;
        }

        stream.ReadSmallTagged();
        if (stream.ReadOneBit() == 0)
        {
            hasExtraHandle = true;
        }
        else
        {
            hasExtraHandle = false;
        }

        // This extra bit is the only layout difference from R24, and it is read and discarded.
        stream.ReadOneBit();
        handleCount = stream.ReadSmallTagged();
        stream = SeekBitPosition(bitPosition, dataStart, data);
        value.ReadValue(stream);
        if (hasExtraHandle)
        {
            value.ReadValue(stream);
        }

        objectHandles = new List<ulong>();
        for (i = 0; i < handleCount; i++)
        {
            value.ReadValue(stream);
            objectHandles.Add(value.GetValue());
        }
    }

    /// <summary>
    /// Subtracts timestampMask XORed with the drawing's key mask from the creation time in ticks.
    /// The arithmetic is unsigned, so the result wraps instead of going negative.
    /// </summary>
    private ulong ComputeTimestampKey(Drawing drawing)
    {
        return (ulong)drawing.GetCore().GetFileInfo().CreationTimeUtc.Ticks - (timestampMask ^ drawing.GetCore().GetKeyMask(handleSize));
    }
}
