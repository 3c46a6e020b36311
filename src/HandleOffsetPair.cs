/// <summary>
/// Immutable pairing of an unsigned handle with a signed 64-bit offset, which HandleComparer and
/// OffsetComparer2 sort.
/// </summary>
internal sealed class HandleOffsetPair
{
    private ulong m_ulHandle;
    private long m_lOffset;

    public HandleOffsetPair(ulong handle, long offset)
    {
        m_ulHandle = handle;
        m_lOffset = offset;
    }

    public ulong GetHandle()
    {
        return m_ulHandle;
    }

    public long GetOffset()
    {
        return m_lOffset;
    }
}
