/// <summary>
/// Wraps a byte array with indexed get and set. The default constructor allocates 16 bytes, while
/// the other constructor stores the given array itself, so writes reach the caller's array. Indexes
/// outside the array throw.
/// </summary>
internal sealed class Fixed16Buffer
{
    private byte[] m_byte4ByteDataArray;

    public Fixed16Buffer()
    {
        m_byte4ByteDataArray = new byte[16];
    }

    public Fixed16Buffer(byte[] dataArray)
    {
        m_byte4ByteDataArray = dataArray;
    }

    public void SetByte(byte theByte, int index)
    {
        m_byte4ByteDataArray[index] = theByte;
    }

    public byte GetByte(int index)
    {
        return m_byte4ByteDataArray[index];
    }
}
