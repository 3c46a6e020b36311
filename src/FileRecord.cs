/*
 * Holds the mutable metadata for one stored entry: positions, sizes, CRC, kind, alignment, name,
 * flags and index. It also keeps an ordered list of BlockExtents, and everything is reached
 * through plain getters and setters.
 */
using System.Collections.Generic;

internal sealed class FileRecord
{
    private long offset;
    private long size;
    private long compressedSize;
    private ulong crc;
    private long startPosition;
    private long endPosition;
    private long kind;
    private long alignment;
    private string name;
    private bool isEncrypted;
    /// <summary>
    /// Becomes true when SetKind receives 4 and is never cleared, so a later SetKind with another
    /// value leaves it true.
    /// </summary>
    private bool isLinked;
    private int index;
    private List<BlockExtents> blocks;

    public FileRecord()
    {
        this.blocks = new List<BlockExtents>();
        this.isEncrypted = false;
    }

    /// <summary>
    /// Starts in the same state as the parameterless constructor: an empty block list and
    /// isEncrypted false.
    /// </summary>
    public FileRecord(byte[] data)
    {
        this.blocks = new List<BlockExtents>();
        this.isEncrypted = false;
    }

    public long GetOffset()
    {
        return this.offset;
    }

    public void SetOffset(long value)
    {
        this.offset = value;
    }

    public long GetSize()
    {
        return this.size;
    }

    public void SetSize(long value)
    {
        this.size = value;
    }

    public long GetCompressedSize()
    {
        return this.compressedSize;
    }

    public void SetCompressedSize(long value)
    {
        this.compressedSize = value;
    }

    public ulong GetCrc()
    {
        return this.crc;
    }

    public void SetCrc(ulong value)
    {
        this.crc = value;
    }

    public long GetStartPosition()
    {
        return this.startPosition;
    }

    public void SetStartPosition(long value)
    {
        this.startPosition = value;
    }

    public long GetEndPosition()
    {
        return this.endPosition;
    }

    public void SetEndPosition(long value)
    {
        this.endPosition = value;
    }

    public long GetKind()
    {
        return this.kind;
    }

    public void SetKind(long value)
    {
        this.kind = value;
        // Kind 4 is the only value that raises isLinked; other kinds keep whatever isLinked
        // already was.
        if (this.kind == 4L)
        {
            this.isLinked = true;
        }
    }

    public bool IsLinkedFlag()
    {
        return this.isLinked;
    }

    public long GetAlignment()
    {
        return this.alignment;
    }

    public void SetAlignment(long value)
    {
        this.alignment = value;
    }

    public string GetName()
    {
        return this.name;
    }

    public void SetName(string value)
    {
        this.name = value;
    }

    public bool GetIsEncrypted()
    {
        return this.isEncrypted;
    }

    public void SetEncrypted(bool value)
    {
        this.isEncrypted = value;
    }

    public int GetIndex()
    {
        return this.index;
    }

    public void SetIndex(int value)
    {
        this.index = value;
    }

    /// <summary>
    /// Returns the record's own list rather than a copy, so changes made by the caller alter this
    /// record.
    /// </summary>
    public List<BlockExtents> GetBlocks()
    {
        return this.blocks;
    }

    /// <summary>
    /// Blocks keep the order in which they were added.
    /// </summary>
    public void AddBlock(BlockExtents block)
    {
        this.blocks.Add(block);
    }
}
