/*
 * Holds one entry's offset, size, padded size, checksum, next offset, flags and hash. Every field
 * except the offset has a getter and a setter; the offset has only a getter and is set by a
 * constructor. OffsetComparer and SizeComparer sort these entries by offset and by size.
 */
using System;

internal sealed class BlockEntry
{
    private Int64 offset;
    private Int64 size;
    private Int64 paddedSize;
    private Int64 checksum;
    private Int64 nextOffset;
    private UInt32 flags;
    private ulong hash;

    public BlockEntry(Int64 offset, Int64 size, Int64 paddedSize)
    {
        this.offset = offset;
        this.size = size;
        this.paddedSize = paddedSize;
    }

    /// <summary>
    /// Also fills the checksum. nextOffset, flags and hash keep their default of zero.
    /// </summary>
    public BlockEntry(Int64 _offset, Int64 _size, Int64 _paddedSize, Int64 _checksum)
    {
        this.offset = _offset;
        this.size = _size;
        this.paddedSize = _paddedSize;

        this.checksum = _checksum;
    }

    /// <summary>
    /// The parameters come as offset, size, padded size, next offset, then checksum. This differs
    /// from the order of the four-argument constructor, so callers must not swap the two values.
    /// </summary>
    public BlockEntry(Int64 _offset, Int64 _size, Int64 _paddedSize, Int64 _nextOffset, Int64 _checksum, UInt32 _flags, ulong _hash)
    {
        this.offset = _offset;
        this.size = _size;
        this.paddedSize = _paddedSize;

        this.checksum = _checksum;
        this.nextOffset = _nextOffset;
        this.flags = _flags;

        this.hash = _hash;
    }

    public Int64 GetOffset()
    {
        return offset;
    }
    public Int64 GetSize()
    {
        return size;
    }

    public void SetSize(Int64 _size)
    {
        size = _size;
    }

    public Int64 GetPaddedSize()
    {
        return paddedSize;
    }

    public void SetPaddedSize(Int64 _paddedSize)
    {
        paddedSize = _paddedSize;
    }

    public Int64 GetNextOffset()
    {
        return nextOffset;
    }

    public void SetNextOffset(Int64 _nextOffset)
    {
        nextOffset = _nextOffset;
    }

    public Int64 GetChecksum()
    {
        return checksum;
    }

    public void SetChecksum(Int64 _checksum)
    {
        checksum = _checksum;
    }

    public UInt32 GetFlags()
    {
        return flags;
    }

    public void SetFlags(UInt32 _flags)
    {
        flags = _flags;
    }

    public ulong GetHash()
    {
        return hash;
    }

    public void SetHash(ulong _hash)
    {
        hash = _hash;
    }
}
