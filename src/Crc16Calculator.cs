/// <summary>
/// Table-driven 16-bit CRC of the DWG format (reflected polynomial 0xA001, the CRC-16/ARC table),
/// starting from a caller-supplied seed, usually 0xC0C1, with no final inversion.
/// </summary>
sealed class Crc16Calculator
{
    private static readonly ushort[] crc16_table = CreateTable();

    private byte[] pSrc;
    private long start;
    private long length;
    private ushort seed;

    public Crc16Calculator(byte[] src, long len, ushort seed)
    {
        pSrc = src;
        start = 0;
        length = len;
        this.seed = seed;
    }

    /// <summary>
    /// Covers len bytes from index offset; only the low 16 bits of seed are used.
    /// </summary>
    public Crc16Calculator(byte[] src, long offset, long len, int seed)
    {
        pSrc = src;
        start = offset;
        length = len;
        this.seed = (ushort)seed;
    }

    /// <summary>
    /// Each byte is folded in low end first: the state moves down one byte and the table entry of
    /// the byte XORed with the old low byte is added in.
    /// </summary>
    public ushort ComputeSum()
    {
        ushort crc = seed;
        long end = start + length;
        for (long index = start; index < end; index++)
        {
            crc = (ushort)((crc >> 8) ^ crc16_table[(crc ^ pSrc[index]) & 0xFF]);
        }
        return crc;
    }

    /// <summary>
    /// Entry n is the CRC of the single byte n from a zero state, shifting right eight times with
    /// the reflected polynomial 0xA001.
    /// </summary>
    private static ushort[] CreateTable()
    {
        ushort[] table = new ushort[256];
        for (int n = 0; n < 256; n++)
        {
            int value = n;
            for (int bit = 0; bit < 8; bit++)
            {
                if ((value & 1) != 0)
                {
                    value = (value >> 1) ^ 0xA001;
                }
                else
                {
                    value >>= 1;
                }
            }
            table[n] = (ushort)value;
        }
        return table;
    }
}
