/*
 * Reads a symbol table object's entry handles for R15 to R27 files. Each decoder reads the
 * object's fields up to the entry count from the start of the data. It then calls SeekBitPosition
 * with a position computed from the header to open a new reader where the handle values start.
 * From there it skips the table's own leading handles and collects one per entry. R21 data is read
 * with the R18 decoder.
 */
using System;
using System.Collections.Generic;

internal sealed class ObjectTable : PelvoLix.Zaldezo.DrawingObject
{
    /// <summary>
    /// Null until ReadFromBytes runs for one of the five versions. GetHandles returns the list
    /// itself.
    /// </summary>
    List<UInt64> handles;

    public ObjectTable(PelvoLix.Zaldezo.Drawing dwg)
        : base(dwg)
    {
        objectKind = PelvoLix.Zaldezo.ObjectType.SymbolTable;
    }

    public List<UInt64> GetHandles()
    {
        return handles;
    }

    /// <summary>
    /// R21 shares the R18 layout here; other versions leave handles unchanged.
    /// </summary>
    internal override void ReadFromBytes(byte[] data, PelvoLix.Zaldezo.FileVersion ver)
    {
        if (ver == PelvoLix.Zaldezo.FileVersion.R15)
        {
            Read15(data);
        }
        else if (ver == PelvoLix.Zaldezo.FileVersion.R18)
        {
            Read18(data);
        }
        else if (ver == PelvoLix.Zaldezo.FileVersion.R21)
        {
            Read18(data);
        }
        else if (ver == PelvoLix.Zaldezo.FileVersion.R24)
        {
            Read24(data);
        }
        else if (ver == PelvoLix.Zaldezo.FileVersion.R27)
        {
            Read27(data);
        }
    }
    /// <summary>
    /// rsPos is the length reported for the first value, and sizeInBits is the Int32 read third;
    /// both go to SeekBitPosition. After the seek, two handle values are skipped and the rest
    /// collected. A zero or negative count leaves handles empty.
    /// </summary>
    private void Read15(byte[] data)
    {
        Int32 rsPos;
        BitStream reader = new BitStream(data);
        reader.ReadCompactInt32WithLength(out rsPos);
        reader.ReadCompactSmallInt();
        Int32 sizeInBits = reader.ReadInt32();
        CompactInteger rs = new CompactInteger();
        rs.ReadValue(reader);
        uniqueId = rs.GetValue();
        Int32 numEED = reader.ReadCompactSmallInt();
        if (numEED == 0)
        {
            hasXData = false;
        }
        else
        {
            ReadExtendedData(numEED, reader);
            hasXData = true;
        }
        reader.ReadSmallTagged();
        Int32 numberOfEnteris = reader.ReadSmallTagged();
        // The reader is replaced, so every later read comes from the seeked position, not from
        // where the field reads stopped.
        reader = SeekBitPosition(sizeInBits, rsPos, data);
        rs.ReadValue(reader);
        rs.ReadValue(reader);
        handles = new List<UInt64>();
        for (int i = 0; i < numberOfEnteris; i++)
        {
            // rs is reused; each handle is taken right after its own ReadValue.
            rs.ReadValue(reader);
            handles.Add(rs.GetValue());
        }
    }
    /// <summary>
    /// Like Read15, but a bit before the entry count decides whether one or two leading handle
    /// values are skipped. The second is read only when the bit is 0.
    /// </summary>
    private void Read18(byte[] data)
    {
        Int32 rsPos;
        BitStream reader = new BitStream(data);
        reader.ReadCompactInt32WithLength(out rsPos);
        reader.ReadCompactSmallInt();
        Int32 sizeInBits = reader.ReadInt32();
        CompactInteger rs = new CompactInteger();
        rs.ReadValue(reader);
        uniqueId = rs.GetValue();
        Int32 numEED = reader.ReadCompactSmallInt();
        if (numEED == 0)
        {
            hasXData = false;
        }
        else
        {
            ReadExtendedData(numEED, reader);
            hasXData = true;
        }
        reader.ReadSmallTagged();
        bool nullFlag;
        if (reader.ReadOneBit() == 0)
            nullFlag = true;
        else
            nullFlag = false;
        Int32 numberOfEnteris = reader.ReadSmallTagged();
        reader = SeekBitPosition(sizeInBits, rsPos, data);
        rs.ReadValue(reader);
        if (nullFlag)
        {
            rs.ReadValue(reader);
        }
        handles = new List<UInt64>();
        for (int i = 0; i < numberOfEnteris; i++)
        {
            rs.ReadValue(reader);
            handles.Add(rs.GetValue());
        }
    }
    /// <summary>
    /// Computes the seek arguments from the first two values. The first is the object size in bytes
    /// times 8 minus the second value, so 50 and 260 give 400 - 260 = 140. The second is the two
    /// reported lengths added together.
    /// </summary>
    private void Read24(byte[] data)
    {
        int ds;
        Int32 rsPos;
        BitStream r = new BitStream(data);
        int mainds = r.ReadCompactInt32WithLength(out rsPos);
        Int32 sizeInBits = (int)r.ReadVarUInt64WithLength(out ds);

        int totalSizeBits = mainds * 8 - sizeInBits;
        Int32 stringStreamPosition = rsPos + ds;

        r.ReadTaggedInt();
        CompactInteger rs = new CompactInteger();
        rs.ReadValue(r);
        uniqueId = rs.GetValue();
        Int32 numEED = r.ReadCompactSmallInt();
        if (numEED == 0)
        {
            hasXData = false;
        }
        else
        {
            ReadExtendedData(numEED, r);
            hasXData = true;
        }
        r.ReadSmallTagged();
        bool nullFlag;
        if (r.ReadOneBit() == 0)
            nullFlag = true;
        else
            nullFlag = false;
        Int32 numberOfEnteris = r.ReadSmallTagged();
        r = SeekBitPosition(totalSizeBits, stringStreamPosition, data);
        rs.ReadValue(r);
        if (nullFlag)
        {
            rs.ReadValue(r);
        }

        handles = new List<UInt64>();
        for (int i = 0; i < numberOfEnteris; i++)
        {
            rs.ReadValue(r);
            handles.Add(rs.GetValue());
        }
    }
    /// <summary>
    /// Same as Read24, with an extra bit read and discarded before the entry count.
    /// </summary>
    private void Read27(byte[] data)
    {
        int ds;
        Int32 rsPos;
        BitStream r = new BitStream(data);
        int mainds = r.ReadCompactInt32WithLength(out rsPos);
        Int32 sizeInBits = (int)r.ReadVarUInt64WithLength(out ds);

        int totalSizeBits = mainds * 8 - sizeInBits;
        Int32 stringStreamPosition = rsPos + ds;

        r.ReadTaggedInt();
        CompactInteger rs = new CompactInteger();
        rs.ReadValue(r);
        uniqueId = rs.GetValue();
        Int32 numEED = r.ReadCompactSmallInt();
        if (numEED == 0)
        {
            hasXData = false;
        }
        else
        {
            ReadExtendedData(numEED, r);
            hasXData = true;
        }
        r.ReadSmallTagged();
        bool nullFlag;
        if (r.ReadOneBit() == 0)
            nullFlag = true;
        else
            nullFlag = false;
        r.ReadOneBit();
        Int32 numberOfEnteris = r.ReadSmallTagged();
        r = SeekBitPosition(totalSizeBits, stringStreamPosition, data);
        rs.ReadValue(r);
        if (nullFlag)
        {
            rs.ReadValue(r);
        }

        handles = new List<UInt64>();
        for (int i = 0; i < numberOfEnteris; i++)
        {
            rs.ReadValue(r);
            handles.Add(rs.GetValue());
        }
    }
}
