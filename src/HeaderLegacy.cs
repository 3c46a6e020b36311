using System;

/// <summary>
/// The 0x80-byte file header of R18 and later, at offset 0. The fields sit at the offsets that
/// ArchiveHeader writes: maintenance version 0x0B, preview address 0x0D, the writing
/// application's version and maintenance version 0x11 and 0x12, code page 0x13, summary info
/// address 0x20, VBA project address 0x24, application info address 0x2C and application info
/// history address 0x30.
/// </summary>
internal sealed class HeaderLegacy
{
    private int maintVersion;
    private int previewAddress;
    private int acadVersion;
    private int acadMaintVersion;
    private int codePage;
    private int summaryInfoAddress;
    private int vbaProjectAddress;
    private int applicationInfoAddress;
    private int applicationInfoHistoryAddress;

    /// <summary>
    /// Takes the 0x80 header bytes that IntegrityCheckedReader.ReadBytes or SectionReader.ReadBytes
    /// fetches.
    /// </summary>
    public HeaderLegacy(byte[] data)
    {
        this.maintVersion = data[0x0B];
        this.previewAddress = BitConverter.ToInt32(data, 0x0D);
        this.acadVersion = data[0x11];
        this.acadMaintVersion = data[0x12];
        this.codePage = BitConverter.ToInt16(data, 0x13);
        this.summaryInfoAddress = BitConverter.ToInt32(data, 0x20);
        this.vbaProjectAddress = BitConverter.ToInt32(data, 0x24);
        this.applicationInfoAddress = BitConverter.ToInt32(data, 0x2C);
        this.applicationInfoHistoryAddress = BitConverter.ToInt32(data, 0x30);
    }

    public int GetMaintVersion()
    {
        return this.maintVersion;
    }

    public int GetPreviewAddress()
    {
        return this.previewAddress;
    }

    public int GetAcadVersion()
    {
        return this.acadVersion;
    }

    public int GetAcadMaintVersion()
    {
        return this.acadMaintVersion;
    }

    public int GetCodePage()
    {
        return this.codePage;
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
