/*
 * Reads a symbol-table object whose body is a list of handles, in five bit-level layouts chosen by
 * file version. Each reader skips the leading fields, reads the object's own handle into uniqueId
 * and consumes any extended data. It then reads a handle count and collects that many handles,
 * plus two trailing ones, into m_ui64List. Later layouts add flag bits that shift every following
 * field, so the read order in each method must match its version exactly. Separately, the
 * constructor passes a value derived from the parent drawing's file creation time to the linetype
 * list.
 */
using System.Collections.Generic;
using PelvoLix.Zaldezo;

internal sealed class HandleTableObject2 : DrawingObject
{
    /// <summary>
    /// Null until ReadFromBytes runs with a supported version; after that it holds the handle count
    /// plus two entries.
    /// </summary>
    private List<ulong> m_ui64List;

    private int m_ui32R15_r18 = 2;

    private ulong m_ulEpochDifference = 761136383655428610;

    public HandleTableObject2(Drawing parentDrawing, LinetypeList linetypeList, ulong firstObjectMapElementOffset)
        : base(parentDrawing)
    {
        objectKind = ObjectType.SymbolTable;
        // getHandle and this call both pass m_ui32R15_r18, so the same value, 2, selects the key
        // mask and is handed to UpdateHandle.
        linetypeList.UpdateHandle(getHandle(parentDrawing), m_ui32R15_r18, false);
    }

    public List<ulong> GetHandles()
    {
        return m_ui64List;
    }

    /// <summary>
    /// Versions other than R15, R18, R21, R24 and R27 match no case, so nothing is read and
    /// GetHandles returns null.
    /// </summary>
    internal override void ReadFromBytes(byte[] dataStream, FileVersion version)
    {
        switch (version)
        {
            case FileVersion.R15:
                {
                    initialiseR15(dataStream);
                }
                break;
            case FileVersion.R18:
                {
                    initialiseR18(dataStream);
                }
                break;
            case FileVersion.R21:
                {
                    initialiseR21(dataStream);
                }
                break;
            case FileVersion.R24:
                {
                    initialiseR24(dataStream);
                }
                break;
            case FileVersion.R27:
                {
                    initialiseR27(dataStream);
                }
                break;
        }
    }

    private void initialiseR15(byte[] dataStream)
    {
        int i, objectHandleCount;
        CompactInteger rs;
        int extendedDataSize;

        BitStream bitReader = new BitStream(dataStream);

        // These three leading values are read only to advance the stream; none of them is kept.
        bitReader.ReadCompactInt32();
        bitReader.ReadCompactSmallInt();
        bitReader.ReadInt32();

        rs = new CompactInteger();
        // One CompactInteger is reused for every handle in this method, so each GetValue must be
        // taken before the next ReadValue.
        rs.ReadValue(bitReader);

        uniqueId = rs.GetValue();

        // A non-zero size means extended data follows, and it must be consumed before the handle
        // fields.
        extendedDataSize = bitReader.ReadCompactSmallInt();
        if (extendedDataSize == 0)
        {
            hasXData = false;
        }
        else
        {
            ReadExtendedData(extendedDataSize, bitReader);
            hasXData = true;
        }
        // This value is read only to advance the stream, so the next read lands on the handle
        // count.
        bitReader.ReadSmallTagged();
        objectHandleCount = bitReader.ReadSmallTagged();

        // Two handles are read and dropped before the list. R15 always has both, whereas later
        // layouts read the second only when a flag bit is clear.
        rs.ReadValue(bitReader);
        rs.ReadValue(bitReader);

        m_ui64List = new List<ulong>();

        for (i = 0; i < objectHandleCount; i++)
        {
            rs.ReadValue(bitReader);
            m_ui64List.Add(rs.GetValue());
        }
        // Two more handles follow the list and are appended, so a count of 3 yields 5 entries.
        rs.ReadValue(bitReader);
        m_ui64List.Add(rs.GetValue());

        rs.ReadValue(bitReader);
        m_ui64List.Add(rs.GetValue());
    }

    private void initialiseR18(byte[] dataStream)
    {
        int i, objectHandleCount;
        CompactInteger rs;
        int extendedDataSize;
        bool bRSType;

        BitStream bitReader = new BitStream(dataStream);

        bitReader.ReadCompactInt32();
        bitReader.ReadCompactSmallInt();
        bitReader.ReadInt32();

        rs = new CompactInteger();
        rs.ReadValue(bitReader);

        uniqueId = rs.GetValue();

        extendedDataSize = bitReader.ReadCompactSmallInt();
        if (extendedDataSize == 0)
        {
            hasXData = false;
        }
        else
        {
            ReadExtendedData(extendedDataSize, bitReader);
            hasXData = true;
        }
        bitReader.ReadSmallTagged();

        // A zero bit means the extra handle before the list is present.
        if (bitReader.ReadOneBit() == 0)
        {
            bRSType = true;
        }
        else
        {
            bRSType = false;
        }

        objectHandleCount = bitReader.ReadSmallTagged();

        rs.ReadValue(bitReader);
        if (bRSType)
        {
            rs.ReadValue(bitReader);
        }
        m_ui64List = new List<ulong>();

        for (i = 0; i < objectHandleCount; i++)
        {
            rs.ReadValue(bitReader);
            m_ui64List.Add(rs.GetValue());
        }
        rs.ReadValue(bitReader);
        m_ui64List.Add(rs.GetValue());

        rs.ReadValue(bitReader);
        m_ui64List.Add(rs.GetValue());
    }

    private void initialiseR21(byte[] dataStream)
    {
        int i, objectHandleCount;
        CompactInteger rs;
        int extendedDataSize;
        bool bRSType;

        BitStream bitReader = new BitStream(dataStream);

        bitReader.ReadCompactInt32();
        bitReader.ReadCompactSmallInt();
        bitReader.ReadInt32();

        rs = new CompactInteger();
        rs.ReadValue(bitReader);

        uniqueId = rs.GetValue();

        extendedDataSize = bitReader.ReadCompactSmallInt();
        if (extendedDataSize == 0)
        {
            hasXData = false;
        }
        else
        {
            ReadExtendedData(extendedDataSize, bitReader);
            hasXData = true;
        }
        bitReader.ReadSmallTagged();

        if (bitReader.ReadOneBit() == 0)
        {
            bRSType = true;
        }
        else
        {
            bRSType = false;
        }

        objectHandleCount = bitReader.ReadSmallTagged();

        // R21 adds one bit after the count, read only to keep the following fields aligned.
        bitReader.ReadOneBit();

        rs.ReadValue(bitReader);
        if (bRSType)
        {
            rs.ReadValue(bitReader);
        }
        m_ui64List = new List<ulong>();

        for (i = 0; i < objectHandleCount; i++)
        {
            rs.ReadValue(bitReader);
            m_ui64List.Add(rs.GetValue());
        }
        rs.ReadValue(bitReader);
        m_ui64List.Add(rs.GetValue());

        rs.ReadValue(bitReader);
        m_ui64List.Add(rs.GetValue());
    }

    private void initialiseR24(byte[] dataStream)
    {
        int i, objectHandleCount;
        CompactInteger rs;
        int extendedDataSize;
        bool bRSType;

        BitStream bitReader = new BitStream(dataStream);

        bitReader.ReadCompactInt32();
        // R24 reads the second and third leading values with different reader methods than R21.
        bitReader.ReadVarUInt64();
        bitReader.ReadTaggedInt();

        rs = new CompactInteger();
        rs.ReadValue(bitReader);

        uniqueId = rs.GetValue();

        extendedDataSize = bitReader.ReadCompactSmallInt();
        if (extendedDataSize == 0)
        {
            hasXData = false;
        }
        else
        {
            ReadExtendedData(extendedDataSize, bitReader);
            hasXData = true;
        }
        bitReader.ReadSmallTagged();

        if (bitReader.ReadOneBit() == 0)
        {
            bRSType = true;
        }
        else
        {
            bRSType = false;
        }

        objectHandleCount = bitReader.ReadSmallTagged();

        bitReader.ReadOneBit();
        rs.ReadValue(bitReader);
        if (bRSType)
        {
            rs.ReadValue(bitReader);
        }
        m_ui64List = new List<ulong>();

        for (i = 0; i < objectHandleCount; i++)
        {
            rs.ReadValue(bitReader);
            m_ui64List.Add(rs.GetValue());
        }
        rs.ReadValue(bitReader);
        m_ui64List.Add(rs.GetValue());

        rs.ReadValue(bitReader);
        m_ui64List.Add(rs.GetValue());
    }

    private void initialiseR27(byte[] dataStream)
    {
        int i, objectHandleCount;
        CompactInteger rs;
        int extendedDataSize;
        bool bRSType;

        BitStream bitReader = new BitStream(dataStream);

        bitReader.ReadCompactInt32();
        bitReader.ReadVarUInt64();
        bitReader.ReadTaggedInt();

        rs = new CompactInteger();
        rs.ReadValue(bitReader);

        uniqueId = rs.GetValue();

        extendedDataSize = bitReader.ReadCompactSmallInt();
        if (extendedDataSize == 0)
        {
            hasXData = false;
        }
        else
        {
            ReadExtendedData(extendedDataSize, bitReader);
            hasXData = true;
        }
        bitReader.ReadSmallTagged();

        if (bitReader.ReadOneBit() == 0)
        {
            bRSType = true;
        }
        else
        {
            bRSType = false;
        }

        // R27 has one more bit between the flag and the count, on top of the bit after the count.
        bitReader.ReadOneBit();
        objectHandleCount = bitReader.ReadSmallTagged();

        bitReader.ReadOneBit();
        rs.ReadValue(bitReader);
        if (bRSType)
        {
            rs.ReadValue(bitReader);
        }
        m_ui64List = new List<ulong>();

        for (i = 0; i < objectHandleCount; i++)
        {
            rs.ReadValue(bitReader);
            m_ui64List.Add(rs.GetValue());
        }
        rs.ReadValue(bitReader);
        m_ui64List.Add(rs.GetValue());

        rs.ReadValue(bitReader);
        m_ui64List.Add(rs.GetValue());
    }

    /// <summary>
    /// Subtracts the class constant, XORed with the core's key mask, from the file's UTC creation
    /// time in ticks. The ulong arithmetic wraps in C#'s default unchecked context rather than
    /// throwing.
    /// </summary>
    private ulong getHandle(Drawing parentDrawing)
    {
        ulong ticks = ((ulong)parentDrawing.GetCore().GetFileInfo().CreationTimeUtc.Ticks) - (m_ulEpochDifference ^ parentDrawing.GetCore().GetKeyMask(m_ui32R15_r18));
        return ticks;
    }
}
