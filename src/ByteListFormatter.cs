/// <summary>
/// Holds a byte array and a highest index, and renders the array as one string. The GaloisField
/// constructor sizes the array to twice the field's correction capacity plus one, so every index
/// from 0 through the count is valid.
/// </summary>
internal sealed class ByteListFormatter
{
    private int m_maxValue;
    private byte[] m_bArray;

    public ByteListFormatter(int maxValue, int arraySize)
    {
        m_maxValue = maxValue;
        m_bArray = new byte[arraySize];
    }

    public ByteListFormatter(GaloisField result)
    {
        m_maxValue = result.GetCorrectionCapacity() * 2;
        m_bArray = new byte[m_maxValue + 1];
    }

    public int GetCount()
    {
        // Returns the highest index FormatBytes prints, which is one less than the number of bytes
        // it prints.
        return m_maxValue;
    }
    /// <summary>
    /// A value at or above the array length makes FormatBytes throw IndexOutOfRangeException.
    /// </summary>
    public void SetCount(int maxValue)
    {
        m_maxValue = maxValue;
    }
    public byte[] GetData()
    {
        return m_bArray;
    }

    public string FormatBytes()
    {
        int i;
        // Byte 0 is written bare. Each later byte is preceded by a separator and followed by its
        // index, so a count of 2 yields byte 0, then byte 1 with index 1, then byte 2 with index
        // 2.
        string stringBinary = m_bArray[0].ToString(StringLookup.GetString(-704704453));

        for (i = 1; i <= m_maxValue; i++)
        {
            string separator = StringLookup.GetString(-704704462);
            string hexBinary = m_bArray[i].ToString(StringLookup.GetString(-704704453));
            string indexSeparator = StringLookup.GetString(-704704476);
            string indexText = i.ToString(StringLookup.GetString(-704704481));
            stringBinary += separator;
            stringBinary += hexBinary;
            stringBinary += indexSeparator;
            stringBinary += indexText;
        }

        return stringBinary;
    }
}
