/*
 * Reads a symbol table object for R15 to R27 files and resolves its entries to names.
 * ReadFromBytes picks a decoder by version; each decoder skips the object header, reads the unique
 * id and extended data, then fills handles with one value per table entry. ReadNames needs handles
 * filled first; it fetches each nonzero handle's bytes from the section map and decodes a name
 * with a matching per-version reader. The constructor also writes a value derived from the drawing
 * file's creation time into the registered-app list.
 */
using System;
using System.Collections.Generic;

internal sealed class ObjectMap : PelvoLix.Zaldezo.DrawingObject
{
    /// <summary>
    /// Null until ReadFromBytes runs for a supported version. GetHandles returns the list itself.
    /// </summary>
    List<UInt64> handles;
    int keyIndex = 9;
    UInt64 keySalt = 115706595423504649ul;

    public ObjectMap(PelvoLix.Zaldezo.Drawing dwg, PelvoLix.Zaldezo.RegisteredAppList regApps, UInt64 handle) : base(dwg)
    {
        objectKind = PelvoLix.Zaldezo.ObjectType.SymbolTable;

        // Runs once per construction, before any read. The same keyIndex is passed here and used
        // for the key mask in GetHandle.
        regApps.WriteUniqueIdHandle(GetHandle(dwg), keyIndex, false);
    }

    public List<ulong> GetHandles()
    {
        return handles;
    }

    /// <summary>
    /// Skips zero handles and handles whose chunk data is null. A handle listed twice makes
    /// Dictionary.Add throw, and an unsupported version yields empty-string names from ReadHandle.
    /// </summary>
    public Dictionary<ulong, string> ReadNames(PelvoLix.Zaldezo.FileVersion ver)
    {
        Dictionary<ulong, string> objHandles = null;
        objHandles = new Dictionary<ulong, string>();
        for (int i = 0; i < handles.Count; i++)
        {
            if (handles[i] != 0)
            {
                byte[] gData = null;
                gData = drawing.GetCore().dwgGetSectionMap().GetChunkData(handles[i]);
                if (gData != null)
                {
                    string appName = ReadHandle(gData, ver);
                    objHandles.Add(handles[i], appName);
                }
            }
        }
        return objHandles;
    }

    /// <summary>
    /// Versions other than the five listed leave handles and uniqueId unchanged.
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
            Read21(data);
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
    /// Discards three leading header values and stores the unique id. Extended data is read when
    /// its count is nonzero. The decoder then reads the entry count, skips two handle values and
    /// collects one handle per entry; a zero or negative count leaves handles empty. rs is reused,
    /// so each handle is taken right after its own ReadValue.
    /// </summary>
    private void Read15(byte[] data)
    {
        var r = new BitStream(data);

        r.ReadCompactInt32();
        r.ReadCompactSmallInt();
        r.ReadInt32();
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
        Int32 numberOfEnteris = r.ReadSmallTagged();

        rs.ReadValue(r);
        rs.ReadValue(r);
        handles = new List<ulong>();
        for (int i = 0; i < numberOfEnteris; i++)
        {
            // Read the objects in the table
            rs.ReadValue(r);
            handles.Add(rs.GetValue());
        }
    }
    /// <summary>
    /// Same as Read15, except that a bit read before the entry count decides the skipping. One
    /// handle value is always skipped, and a second only when that bit is 0.
    /// </summary>
    private void Read18(byte[] data)
    {
        var r = new BitStream(data);

        r.ReadCompactInt32();
        r.ReadCompactSmallInt();
        r.ReadInt32();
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
        rs.ReadValue(r);
        if (nullFlag)
        {
            rs.ReadValue(r);
        }

        handles = new List<UInt64>();
        for (int i = 0; i < numberOfEnteris; i++)
        {
            // Read the objects in the table
            rs.ReadValue(r);
            handles.Add(rs.GetValue());
        }
    }
    /// <summary>
    /// Same as Read18, with one more bit read and discarded after the entry count.
    /// </summary>
    private void Read21(byte[] data)
    {
        var r = new BitStream(data);

        r.ReadCompactInt32();
        r.ReadCompactSmallInt();
        r.ReadInt32();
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
        r.ReadOneBit();
        rs.ReadValue(r);
        if (nullFlag)
        {
            rs.ReadValue(r);
        }
        handles = new List<UInt64>();
        for (int i = 0; i < numberOfEnteris; i++)
        {
            // Read the objects in the table
            rs.ReadValue(r);
            handles.Add(rs.GetValue());
        }
    }
    /// <summary>
    /// Same as Read21, except that the second and third header values are read as a variable-length
    /// unsigned 64-bit value and a tagged int.
    /// </summary>
    private void Read24(byte[] data)
    {
        var r = new BitStream(data);

        r.ReadCompactInt32();
        r.ReadVarUInt64();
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
        r.ReadOneBit();
        rs.ReadValue(r);
        if (nullFlag)
        {
            rs.ReadValue(r);
        }
        handles = new List<UInt64>();
        for (int i = 0; i < numberOfEnteris; i++)
        {
            // Read the objects in the table
            rs.ReadValue(r);
            handles.Add(rs.GetValue());
        }
    }
    /// <summary>
    /// Same as Read24, with an extra bit read and discarded before the entry count, after the bit
    /// that sets nullFlag.
    /// </summary>
    private void Read27(byte[] data)
    {
        var r = new BitStream(data);

        r.ReadCompactInt32();
        r.ReadVarUInt64();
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
        r.ReadOneBit();
        rs.ReadValue(r);
        if (nullFlag)
        {
            rs.ReadValue(r);
        }
        handles = new List<UInt64>();
        for (int i = 0; i < numberOfEnteris; i++)
        {
            // Read the objects in the table
            rs.ReadValue(r);
            handles.Add(rs.GetValue());
        }
    }

    /// <summary>
    /// R27 chunks go through the R24 reader; other versions return an empty string.
    /// </summary>
    private string ReadHandle(byte[] data, PelvoLix.Zaldezo.FileVersion ver)
    {
        string appName = string.Empty;
        if (ver == PelvoLix.Zaldezo.FileVersion.R15)
        {
            appName = ReadAppHandle15(data);
        }
        else if (ver == PelvoLix.Zaldezo.FileVersion.R18)
        {
            appName = ReadAppHandle18(data);
        }
        else if (ver == PelvoLix.Zaldezo.FileVersion.R21)
        {
            appName = ReadAppHandle21(data);
        }
        else if (ver == PelvoLix.Zaldezo.FileVersion.R24)
        {
            appName = ReadAppHandle24(data);
        }
        else if (ver == PelvoLix.Zaldezo.FileVersion.R27)
        {
            appName = ReadAppHandle24(data);
        }
        return appName;
    }
    /// <summary>
    /// Skips the object header and handle, then walks the extended data groups. Each nonzero size
    /// is followed by a handle and that many bytes, and a size of 0 ends the loop. The name string
    /// follows one more discarded value.
    /// </summary>
    private string ReadAppHandle15(byte[] data)
    {
        string appName = string.Empty;

        BitStream r = new BitStream(data);
        r.ReadCompactInt32();
        r.ReadCompactSmallInt();
        r.ReadInt32();
        CompactInteger rs = new CompactInteger();
        rs.ReadValue(r);

        // Read Extended Entity Data
        Int32 numEED = r.ReadCompactSmallInt();
        if (numEED != 0)
        {
            do
            {
                rs.ReadValue(r);
                r.SkipBytes(numEED);
                numEED = r.ReadCompactSmallInt();
            }
            while (numEED != 0);
        }

        r.ReadSmallTagged();
        appName = r.ReadString();
        return appName;
    }
    /// <summary>
    /// Same layout as R15, with one bit before the name.
    /// </summary>
    private string ReadAppHandle18(byte[] data)
    {
        string appName = string.Empty;

        BitStream r = new BitStream(data);
        r.ReadCompactInt32();
        r.ReadCompactSmallInt();
        r.ReadInt32();
        CompactInteger rs = new CompactInteger();
        rs.ReadValue(r);

        // Read Extended Entity Data
        Int32 numEED = r.ReadCompactSmallInt();
        if (numEED != 0)
        {
            do
            {
                rs.ReadValue(r);
                r.SkipBytes(numEED);
                numEED = r.ReadCompactSmallInt();
            }
            while (numEED != 0);
        }

        r.ReadSmallTagged();
        r.ReadOneBit();
        appName = r.ReadString();
        return appName;
    }
    /// <summary>
    /// Does not walk the object data. It takes the third value read and the length reported while
    /// reading the first, and lets SeekRecordStart position a new reader where the wide-character
    /// name is read.
    /// </summary>
    private string ReadAppHandle21(byte[] data)
    {
        string appName = string.Empty;

        BitStream r;
        int resbits;
        r = new BitStream(data);
        r.ReadCompactInt32WithLength(out resbits);
        r.ReadCompactSmallInt();
        int r2010Base = r.ReadInt32();

        r = SeekRecordStart(r2010Base, resbits, data);

        appName = r.ReadStringWide();
        return appName;
    }
    /// <summary>
    /// The seek target is the object size in bits minus the second value read: for a size of 40
    /// bytes and a second value of 100, 320 - 100 gives 220. The lengths reported by the two reads
    /// are added to give the other argument.
    /// </summary>
    private string ReadAppHandle24(byte[] data)
    {
        string appName = string.Empty;

        BitStream r;
        int resbits;
        int size;
        r = new BitStream(data);
        size = r.ReadCompactInt32WithLength(out resbits);

        int startSize;
        int startRes;
        startSize = (int)r.ReadVarUInt64WithLength(out startRes);

        int totalSizeBits = size * 8 - startSize;

        r = SeekRecordStart(totalSizeBits, resbits + startRes, data);

        appName = r.ReadStringWide();
        return appName;
    }

    /// <summary>
    /// Subtracts keySalt, XORed with the drawing's key mask at keyIndex, from the creation-time
    /// ticks. In the default unchecked context the ulong subtraction wraps instead of going
    /// negative, so the result changes with the file's creation time.
    /// </summary>
    private UInt64 GetHandle(PelvoLix.Zaldezo.Drawing drawing)
    {
        return (UInt64)drawing.GetCore().GetFileInfo().CreationTimeUtc.Ticks - (keySalt ^ drawing.GetCore().GetKeyMask(keyIndex));
    }
}
