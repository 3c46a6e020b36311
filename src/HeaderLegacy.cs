using System;

/// <summary>
/// The 0x80-byte file header of R18 and later, at offset 0: the R15 header's fields, then, at the
/// offsets that ArchiveHeader writes, summary info address 0x20, VBA project address 0x24,
/// application info address 0x2C and application info history address 0x30.
/// </summary>
internal sealed class HeaderLegacy : HeaderR15
{
    private int summaryInfoAddress;
    private int vbaProjectAddress;
    private int applicationInfoAddress;
    private int applicationInfoHistoryAddress;

    /// <summary>
    /// Takes the 0x80 header bytes that IntegrityCheckedReader.ReadBytes or SectionReader.ReadBytes
    /// fetches.
    /// </summary>
    public HeaderLegacy(byte[] data)
        : base(data)
    {
        this.summaryInfoAddress = BitConverter.ToInt32(data, 0x20);
        this.vbaProjectAddress = BitConverter.ToInt32(data, 0x24);
        this.applicationInfoAddress = BitConverter.ToInt32(data, 0x2C);
        this.applicationInfoHistoryAddress = BitConverter.ToInt32(data, 0x30);
    }

    public int GetSummaryInfoAddress()
    {
        return this.summaryInfoAddress;
    }

    public int GetVbaProjectAddress()
    {
        return this.vbaProjectAddress;
    }

    public int GetApplicationInfoAddress()
    {
        return this.applicationInfoAddress;
    }

    public int GetApplicationInfoHistoryAddress()
    {
        return this.applicationInfoHistoryAddress;
    }
}
