using System;

/// <summary>
/// The R15 file header at offset 0: the version string, the maintenance version at 0x0B, the
/// preview address at 0x0D, the writing application's version and maintenance version at 0x11 and
/// 0x12, and the code page at 0x13. The section locator records that follow are read by
/// FileHeader5 and RecordTable. The later headers keep these fields at the same offsets.
/// </summary>
internal class HeaderR15
{
    private int maintVersion;
    private int previewAddress;
    private int acadVersion;
    private int acadMaintVersion;
    private int codePage;

    /// <summary>
    /// Takes the 81 header bytes that ObjectDataReader.ReadBytes fetches.
    /// </summary>
    public HeaderR15(byte[] data)
    {
        this.maintVersion = data[0x0B];
        this.previewAddress = BitConverter.ToInt32(data, 0x0D);
        this.acadVersion = data[0x11];
        this.acadMaintVersion = data[0x12];
        this.codePage = BitConverter.ToInt16(data, 0x13);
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
}
