/*
 * Holds a fixed record of thirty-four 64-bit values, fills it from the inherited payload buffer
 * and writes it back out through a BitStream. Parse reads the values 8 bytes apart, so the record
 * spans 272 bytes, and Serialize writes them in the same sequence. The numbered Value methods are
 * get and set pairs, one pair per field, numbered in field order. The setters do no checks, so any
 * assigned value goes straight into the next Serialize.
 */
using System;

sealed class ChainParameters : IBitSource
{
    private Int64 MTMTime;
    private Int64 Timestamp;
    private UInt64 FileSize;
    private Int64 WMIVersion;
    private UInt64 DataSize;
    private Int64 NumRecords;
    private Int64 N;
    private Int64 NExp;
    private Int64 M;
    private Int64 S;
    private Int64 ManagerPortComPid;
    private Int64 DefragComPid;
    private Int64 LastOpTime;
    private Int64 LastFilePtrIncTime;
    private Int64 LastDefragKeyTime;
    private Int64 GrowStartTime;
    private UInt64 IBTLockFlags;
    private Int64 IBTLockProcessId;
    private Int64 IBTLockThreadId;
    private Int64 IBTLockTime;
    private Int64 IBTFlags;
    private UInt64 IBLockFlags;
    private Int64 IBLockProcessId;
    private Int64 IBLockThreadId;
    private Int64 IBLockTime;
    private Int64 MaxFileSize;
    private UInt64 MaxBytes;
    private Int64 MaxRecords;
    private UInt64 Seed;
    private Int64 Unknown1;
    private UInt64 Unknown2;
    private UInt64 Unknown3;
    private UInt64 Unknown4;
    private UInt64 Unknown5;
    /// <summary>
    /// Every field keeps its default of zero until Parse runs or a setter assigns it.
    /// </summary>
    public ChainParameters()
    {
    }

    /// <summary>
    /// The body is empty, so fields change from zero only through Parse or a setter.
    /// </summary>
    public ChainParameters(byte[] buffer): base(buffer)
    {
        
    }

    /// <summary>
    /// Reads consecutive 8-byte values with BitConverter, which uses the machine's byte order. The
    /// offsets must stay in step with the write sequence in Serialize. The payload needs at least
    /// 272 bytes, because the last read starts at 264. A shorter payload makes BitConverter throw
    /// partway through, after the earlier fields are already assigned.
    /// </summary>
    protected override void Parse()
    {
        MTMTime = BitConverter.ToInt64(payload, 0);
        Timestamp = BitConverter.ToInt64(payload, 8);
        FileSize = BitConverter.ToUInt64(payload, 16);
        WMIVersion = BitConverter.ToInt64(payload, 24);
        DataSize = BitConverter.ToUInt64(payload, 32);
        NumRecords = BitConverter.ToInt64(payload, 40);
        N = BitConverter.ToInt64(payload, 48);
        NExp = BitConverter.ToInt64(payload, 56);
        M = BitConverter.ToInt64(payload, 64);
        S = BitConverter.ToInt64(payload, 72);
        ManagerPortComPid = BitConverter.ToInt64(payload, 80);
        DefragComPid = BitConverter.ToInt64(payload, 88);
        LastOpTime = BitConverter.ToInt64(payload, 96);
        LastFilePtrIncTime = BitConverter.ToInt64(payload, 104);
        LastDefragKeyTime = BitConverter.ToInt64(payload, 112);
        GrowStartTime = BitConverter.ToInt64(payload, 120);
        IBTLockFlags = BitConverter.ToUInt64(payload, 128);
        IBTLockProcessId = BitConverter.ToInt64(payload, 136);
        IBTLockThreadId = BitConverter.ToInt64(payload, 144);
        IBTLockTime = BitConverter.ToInt64(payload, 152);
        IBTFlags = BitConverter.ToInt64(payload, 160);
        IBLockFlags = BitConverter.ToUInt64(payload, 168);
        IBLockProcessId = BitConverter.ToInt64(payload, 176);
        IBLockThreadId = BitConverter.ToInt64(payload, 184);
        IBLockTime = BitConverter.ToInt64(payload, 192);
        MaxFileSize = BitConverter.ToInt64(payload, 200);
        MaxBytes = BitConverter.ToUInt64(payload, 208);
        MaxRecords = BitConverter.ToInt64(payload, 216);
        Seed = BitConverter.ToUInt64(payload, 224);
        Unknown1 = BitConverter.ToInt64(payload, 232);
        Unknown2 = BitConverter.ToUInt64(payload, 240);
        Unknown3 = BitConverter.ToUInt64(payload, 248);
        Unknown4 = BitConverter.ToUInt64(payload, 256);
        Unknown5 = BitConverter.ToUInt64(payload, 264);
    }

    /// <summary>
    /// Pair for the signed value at offset 0.
    /// </summary>
    public Int64 Value01()
    {
        return MTMTime;
    }

    public void Value01(Int64 value)
    {
        MTMTime = value;
    }

    /// <summary>
    /// Pair for the signed value at offset 8.
    /// </summary>
    public Int64 Value02()
    {
        return Timestamp;
    }

    public void Value02(Int64 value)
    {
        Timestamp = value;
    }

    /// <summary>
    /// Pair for the unsigned value at offset 16.
    /// </summary>
    public UInt64 Value03()
    {
        return FileSize;
    }

    public void Value03(UInt64 value)
    {
        FileSize = value;
    }

    /// <summary>
    /// Pair for the signed value at offset 24.
    /// </summary>
    public Int64 Value04()
    {
        return WMIVersion;
    }

    public void Value04(Int64 value)
    {
        WMIVersion = value;
    }

    /// <summary>
    /// Pair for the unsigned value at offset 32.
    /// </summary>
    public UInt64 Value05()
    {
        return DataSize;
    }

    public void Value05(UInt64 value)
    {
        DataSize = value;
    }

    /// <summary>
    /// Pair for the signed value at offset 40.
    /// </summary>
    public Int64 Value06()
    {
        return NumRecords;
    }

    public void Value06(Int64 value)
    {
        NumRecords = value;
    }

    /// <summary>
    /// Pair for the signed value at offset 48.
    /// </summary>
    public Int64 Value07()
    {
        return N;
    }

    public void Value07(Int64 value)
    {
        N = value;
    }

    /// <summary>
    /// Pair for the signed value at offset 56.
    /// </summary>
    public Int64 Value08()
    {
        return NExp;
    }

    public void Value08(Int64 value)
    {
        NExp = value;
    }

    /// <summary>
    /// Pair for the signed value at offset 64.
    /// </summary>
    public Int64 Value09()
    {
        return M;
    }

    public void Value09(Int64 value)
    {
        M = value;
    }

    /// <summary>
    /// Pair for the signed value at offset 72.
    /// </summary>
    public Int64 Value10()
    {
        return S;
    }

    public void Value10(Int64 value)
    {
        S = value;
    }

    /// <summary>
    /// Pair for the signed value at offset 80.
    /// </summary>
    public Int64 Value11()
    {
        return ManagerPortComPid;
    }

    public void Value11(Int64 value)
    {
        ManagerPortComPid = value;
    }

    /// <summary>
    /// Pair for the signed value at offset 88.
    /// </summary>
    public Int64 Value12()
    {
        return DefragComPid;
    }

    public void Value12(Int64 value)
    {
        DefragComPid = value;
    }

    /// <summary>
    /// Pair for the signed value at offset 96.
    /// </summary>
    public Int64 Value13()
    {
        return LastOpTime;
    }

    public void Value13(Int64 value)
    {
        LastOpTime = value;
    }

    /// <summary>
    /// Pair for the signed value at offset 104.
    /// </summary>
    public Int64 Value14()
    {
        return LastFilePtrIncTime;
    }

    public void Value14(Int64 value)
    {
        LastFilePtrIncTime = value;
    }

    /// <summary>
    /// Pair for the signed value at offset 112.
    /// </summary>
    public Int64 Value15()
    {
        return LastDefragKeyTime;
    }

    public void Value15(Int64 value)
    {
        LastDefragKeyTime = value;
    }

    /// <summary>
    /// Pair for the signed value at offset 120.
    /// </summary>
    public Int64 Value16()
    {
        return GrowStartTime;
    }

    public void Value16(Int64 value)
    {
        GrowStartTime = value;
    }

    /// <summary>
    /// Pair for the unsigned value at offset 128.
    /// </summary>
    public UInt64 Value17()
    {
        return IBTLockFlags;
    }

    public void Value17(UInt64 value)
    {
        IBTLockFlags = value;
    }

    /// <summary>
    /// Pair for the signed value at offset 136.
    /// </summary>
    public Int64 Value18()
    {
        return IBTLockProcessId;
    }

    public void Value18(Int64 value)
    {
        IBTLockProcessId = value;
    }

    /// <summary>
    /// Pair for the signed value at offset 144.
    /// </summary>
    public Int64 Value19()
    {
        return IBTLockThreadId;
    }

    public void Value19(Int64 value)
    {
        IBTLockThreadId = value;
    }

    /// <summary>
    /// Pair for the signed value at offset 152.
    /// </summary>
    public Int64 Value20()
    {
        return IBTLockTime;
    }

    public void Value20(Int64 value)
    {
        IBTLockTime = value;
    }

    /// <summary>
    /// Pair for the signed value at offset 160.
    /// </summary>
    public Int64 Value21()
    {
        return IBTFlags;
    }

    public void Value21(Int64 value)
    {
        IBTFlags = value;
    }

    /// <summary>
    /// Pair for the unsigned value at offset 168.
    /// </summary>
    public UInt64 Value22()
    {
        return IBLockFlags;
    }

    public void Value22(UInt64 value)
    {
        IBLockFlags = value;
    }

    /// <summary>
    /// Pair for the signed value at offset 176.
    /// </summary>
    public Int64 Value23()
    {
        return IBLockProcessId;
    }

    public void Value23(Int64 value)
    {
        IBLockProcessId = value;
    }

    /// <summary>
    /// Pair for the signed value at offset 184.
    /// </summary>
    public Int64 Value24()
    {
        return IBLockThreadId;
    }

    public void Value24(Int64 value)
    {
        IBLockThreadId = value;
    }

    /// <summary>
    /// Pair for the signed value at offset 192.
    /// </summary>
    public Int64 Value25()
    {
        return IBLockTime;
    }

    public void Value25(Int64 value)
    {
        IBLockTime = value;
    }

    /// <summary>
    /// Pair for the signed value at offset 200.
    /// </summary>
    public Int64 Value26()
    {
        return MaxFileSize;
    }

    public void Value26(Int64 value)
    {
        MaxFileSize = value;
    }

    /// <summary>
    /// Pair for the unsigned value at offset 208.
    /// </summary>
    public UInt64 Value27()
    {
        return MaxBytes;
    }

    public void Value27(UInt64 value)
    {
        MaxBytes = value;
    }

    /// <summary>
    /// Pair for the signed value at offset 216.
    /// </summary>
    public Int64 Value28()
    {
        return MaxRecords;
    }

    public void Value28(Int64 value)
    {
        MaxRecords = value;
    }

    /// <summary>
    /// Pair for the unsigned value at offset 224.
    /// </summary>
    public UInt64 Value29()
    {
        return Seed;
    }

    public void Value29(UInt64 value)
    {
        Seed = value;
    }

    /// <summary>
    /// Pair for the signed value at offset 232.
    /// </summary>
    public Int64 Value30()
    {
        return Unknown1;
    }

    public void Value30(Int64 value)
    {
        Unknown1 = value;
    }

    /// <summary>
    /// Pair for the unsigned value at offset 240.
    /// </summary>
    public UInt64 Value31()
    {
        return Unknown2;
    }

    public void Value31(UInt64 value)
    {
        Unknown2 = value;
    }

    /// <summary>
    /// Pair for the unsigned value at offset 248.
    /// </summary>
    public UInt64 Value32()
    {
        return Unknown3;
    }

    public void Value32(UInt64 value)
    {
        Unknown3 = value;
    }

    /// <summary>
    /// Pair for the unsigned value at offset 256.
    /// </summary>
    public UInt64 Value33()
    {
        return Unknown4;
    }

    public void Value33(UInt64 value)
    {
        Unknown4 = value;
    }

    /// <summary>
    /// Pair for the unsigned value at offset 264, the last one written.
    /// </summary>
    public UInt64 Value34()
    {
        return Unknown5;
    }

    public void Value34(UInt64 value)
    {
        Unknown5 = value;
    }

    /// <summary>
    /// Writes the fields in exactly the order Parse reads them, using WriteInt64 for signed fields
    /// and WriteUInt64 for unsigned ones. StartWriting comes first and FinishWriting last. A new
    /// field must be written at the same position as its read offset, or the two sides fall out of
    /// step.
    /// </summary>
    public override byte[] Serialize()
    {
        BitStream converter = new BitStream();
        converter.StartWriting();
        converter.WriteInt64(MTMTime);
        converter.WriteInt64(Timestamp);
        converter.WriteUInt64(FileSize);
        converter.WriteInt64(WMIVersion);
        converter.WriteUInt64(DataSize);
        converter.WriteInt64(NumRecords);
        converter.WriteInt64(N);
        converter.WriteInt64(NExp);
        converter.WriteInt64(M);
        converter.WriteInt64(S);
        converter.WriteInt64(ManagerPortComPid);
        converter.WriteInt64(DefragComPid);
        converter.WriteInt64(LastOpTime);
        converter.WriteInt64(LastFilePtrIncTime);
        converter.WriteInt64(LastDefragKeyTime);
        converter.WriteInt64(GrowStartTime);
        converter.WriteUInt64(IBTLockFlags);
        converter.WriteInt64(IBTLockProcessId);
        converter.WriteInt64(IBTLockThreadId);
        converter.WriteInt64(IBTLockTime);
        converter.WriteInt64(IBTFlags);
        converter.WriteUInt64(IBLockFlags);
        converter.WriteInt64(IBLockProcessId);
        converter.WriteInt64(IBLockThreadId);
        converter.WriteInt64(IBLockTime);
        converter.WriteInt64(MaxFileSize);
        converter.WriteUInt64(MaxBytes);
        converter.WriteInt64(MaxRecords);
        converter.WriteUInt64(Seed);
        converter.WriteInt64(Unknown1);
        converter.WriteUInt64(Unknown2);
        converter.WriteUInt64(Unknown3);
        converter.WriteUInt64(Unknown4);
        converter.WriteUInt64(Unknown5);
        var retBuffer = converter.FinishWriting();
        return retBuffer;
    }
}
