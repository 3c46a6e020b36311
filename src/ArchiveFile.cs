/*
 * Reads and writes a container whose payload sits between two fixed 16-byte sentinels and holds a
 * small table of typed blocks. The two-argument constructor stores the raw bytes and base offset,
 * then runs Parse. Parse walks the table, keeps the type-1 block as headerBlock, and takes a type
 * 2 or 6 block as dataBlock, copying both through CopyRange. LocateSignatures and FindSignature
 * scan a TempFileStream for the two sentinels to find the span to load. Serialize rebuilds the
 * same layout from headerBlock, dataBlock, blockType and baseOffset, or writes an empty table when
 * dataBlock is null.
 */
using PelvoLix.Zaldezo.Exceptions;

internal sealed class ArchiveFile
{
    private int formatVersion;
    /// <summary>
    /// Absolute position of rawData's first byte. Block starts in the table are absolute, so Parse
    /// subtracts this value and SerializeWithBlocks adds it.
    /// </summary>
    private int baseOffset;
    private int blockCount;
    private byte[] headerBlock;
    private byte[] dataBlock;
    private byte[] rawData;
    /// <summary>
    /// Type code of the data block (2 or 6) as last seen by Parse; SerializeWithBlocks writes it
    /// back as the second table entry's type, and it stays 0 if no such entry was read.
    /// </summary>
    private byte blockType;
    /// <summary>
    /// Only held through SetChecksum and GetChecksum; neither serializer writes it.
    /// </summary>
    private ulong checksum;

    public ArchiveFile()
    {
    }

    public ArchiveFile(byte[] data, int offset)
    {
        // baseOffset must be assigned before Parse runs, because every block start is rebased with
        // it.
        this.baseOffset = offset;
        this.rawData = data;
        this.Parse();
    }

    public int GetFormatVersion()
    {
        return this.formatVersion;
    }

    public int GetBaseOffset()
    {
        return this.baseOffset;
    }

    public void SetBaseOffset(int offset)
    {
        this.baseOffset = offset;
    }

    public int GetBlockCount()
    {
        return this.blockCount;
    }

    public byte[] GetHeaderBlock()
    {
        return this.headerBlock;
    }

    public byte[] GetDataBlock()
    {
        return this.dataBlock;
    }

    private void Parse()
    {
        byte[] firstBlock = null;
        BitStream stream = new BitStream(this.rawData);
        stream.ReadUniqueId();
        // Receives the first Int32 after the id; both serializers put the count of payload bytes
        // that follow it in this position.
        this.formatVersion = stream.ReadInt32();
        this.blockCount = stream.ReadByte();
        // Each table entry is a type byte, an absolute start and a length. Entries of other types
        // are still read, so the reader stays aligned on the next entry.
        for (int i = 0; i < this.blockCount; i++)
        {
            int num2 = stream.ReadByte();
            int start = stream.ReadInt32();
            int num4 = stream.ReadInt32();
            if (num2 == 1)
            {
                // Held until a type 2 or 6 entry arrives. headerBlock is set only if a type-1
                // entry comes before that entry.
                firstBlock = this.CopyRange(start - this.baseOffset, num4);
            }
            else if (num2 == 2)
            {
                this.blockType = 2;
                this.headerBlock = firstBlock;
                this.dataBlock = this.CopyRange(start - this.baseOffset, num4);
            }
            else if (num2 == 6)
            {
                this.blockType = 6;
                this.headerBlock = firstBlock;
                this.dataBlock = this.CopyRange(start - this.baseOffset, num4);
            }
        }
    }

    private byte[] CopyRange(int start, int count)
    {
        // Compares start with Length - count rather than computing start + count, so large values
        // cannot overflow; with Length 100, start 90 and count 20 the test fails because 90 > 80.
        if ((start < 0) || (count < 0) || (start > (this.rawData.Length - count)))
        {
            throw new System.IndexOutOfRangeException();
        }
        byte[] buffer = new byte[count];
        for (int i = 0; i < count; i++)
        {
            buffer[i] = this.rawData[start + i];
        }
        return buffer;
    }

    /// <summary>
    /// Both searches begin at startPosition, so the end sentinel is located on its own rather than
    /// after the start sentinel. A missing sentinel raises FileCorruptException.
    /// </summary>
    public static void LocateSignatures(TempFileStream stream, long startPosition, out long offset, out long length)
    {
        long num;
        offset = 0L;
        length = 0L;
        byte[] startSentinel = new byte[] { 
            0x1f, 0x25, 0x6d, 7, 0xd4, 0x36, 40, 40, 0x9d, 0x57, 0xca, 0x3f, 0x9d, 0x44, 0x10, 0x2b
         };
        if ((num = FindSignature(stream, startSentinel, startPosition)) < 0L)
        {
            throw new FileCorruptException(StringLookup.GetString(-704704816));
        }
        byte[] buffer2 = new byte[] { 
            0xe0, 0xda, 0x92, 0xf8, 0x2b, 0xc9, 0xd7, 0xd7, 0x62, 0xa8, 0x35, 0xc0, 0x62, 0xbb, 0xef, 0xd4
         };
        long num2 = FindSignature(stream, buffer2, startPosition);
        if (num2 < 0L)
        {
            throw new FileCorruptException(StringLookup.GetString(-704704851));
        }
        // The length runs from the start sentinel through the last byte of the end sentinel: a
        // start at 100 and an end at 500 give 500 + 16 - 100 = 416.
        offset = num;
        length = (num2 + 0x10L) - num;
    }

    /// <summary>
    /// Slides a 16-byte window one byte at a time and compares the whole signature at each
    /// position. It returns the first matching position, or -1 once the next window would pass the
    /// end of the stream.
    /// </summary>
    private static long FindSignature(TempFileStream stream, byte[] signature, long startPosition)
    {
        long num;
        byte[] buffer;
        long num2 = startPosition;
        while (true)
        {
            buffer = new byte[0x10];
            stream.ReadRange(num2, 0x10, buffer);
            bool flag = true;
            for (int i = 0; i < 0x10; i++)
            {
                if (buffer[i] != signature[i])
                {
                    flag = false;
                    break;
                }
            }
            if (flag)
            {
                num = num2;
                break;
            }
            num2++;
            if ((num2 + 16L) > stream.GetLength())
            {
                num = -1L;
                break;
            }
        }
        return num;
    }

    public byte[] Serialize()
    {
        byte[] buffer;
        // A null dataBlock, as after the parameterless constructor, produces an empty table.
        if (this.dataBlock != null)
        {
            buffer = this.SerializeWithBlocks();
        }
        else
        {
            buffer = this.SerializeEmpty();
        }
        return buffer;
    }

    private byte[] SerializeEmpty()
    {
        byte[] buffer = null;
        byte[] buffer2 = null;
        BitStream stream = new BitStream();
        stream.StartWriting();
        // The leading Int32 is 1, the number of payload bytes after it, which is just the zero
        // block count.
        stream.WriteInt32(1);
        stream.WriteByte(0);
        buffer2 = stream.FinishWriting();
        // The layout is start sentinel, payload, end sentinel, so the result is 32 bytes longer
        // than the payload and LocateSignatures can find both ends.
        buffer = new byte[0x20 + buffer2.Length];
        buffer[0] = 0x1f;
        buffer[1] = 0x25;
        buffer[2] = 0x6d;
        buffer[3] = 7;
        buffer[4] = 0xd4;
        buffer[5] = 0x36;
        buffer[6] = 40;
        buffer[7] = 40;
        buffer[8] = 0x9d;
        buffer[9] = 0x57;
        buffer[10] = 0xca;
        buffer[11] = 0x3f;
        buffer[12] = 0x9d;
        buffer[13] = 0x44;
        buffer[14] = 0x10;
        buffer[15] = 0x2b;
        for (int i = 0; i < buffer2.Length; i++)
        {
            buffer[0x10 + i] = buffer2[i];
        }
        buffer[buffer2.Length + 0x10] = 0xe0;
        buffer[buffer2.Length + 0x11] = 0xda;
        buffer[buffer2.Length + 0x12] = 0x92;
        buffer[buffer2.Length + 0x13] = 0xf8;
        buffer[buffer2.Length + 20] = 0x2b;
        buffer[buffer2.Length + 0x15] = 0xc9;
        buffer[buffer2.Length + 0x16] = 0xd7;
        buffer[buffer2.Length + 0x17] = 0xd7;
        buffer[buffer2.Length + 0x18] = 0x62;
        buffer[buffer2.Length + 0x19] = 0xa8;
        buffer[buffer2.Length + 0x1a] = 0x35;
        buffer[buffer2.Length + 0x1b] = 0xc0;
        buffer[buffer2.Length + 0x1c] = 0x62;
        buffer[buffer2.Length + 0x1d] = 0xbb;
        buffer[buffer2.Length + 30] = 0xef;
        buffer[buffer2.Length + 0x1f] = 0xd4;
        return buffer;
    }

    private byte[] SerializeWithBlocks()
    {
        byte[] buffer = null;
        byte[] buffer2 = null;
        BitStream stream = new BitStream();
        stream.StartWriting();
        // 19 covers the rest of the table after this field (count byte plus two 9-byte entries),
        // so the field holds the length of everything that follows it.
        stream.WriteInt32(0x13 + (this.headerBlock.Length + this.dataBlock.Length));
        stream.WriteByte(2);
        stream.WriteByte(1);
        // 39 is the 16 sentinel bytes, the 4-byte length, the count byte and two 9-byte entries.
        // The header block therefore starts right after the table and the data block right after
        // the header; baseOffset 1000 and a 50-byte header give starts 1039 and 1089.
        stream.WriteInt32(0x27 + this.baseOffset);
        stream.WriteInt32(this.headerBlock.Length);
        stream.WriteByte(this.blockType);
        stream.WriteInt32((0x27 + this.baseOffset) + this.headerBlock.Length);
        stream.WriteInt32(this.dataBlock.Length);
        stream.WriteBytes(this.headerBlock);
        stream.WriteBytes(this.dataBlock);
        buffer2 = stream.FinishWriting();
        buffer = new byte[0x20 + buffer2.Length];
        buffer[0] = 0x1f;
        buffer[1] = 0x25;
        buffer[2] = 0x6d;
        buffer[3] = 7;
        buffer[4] = 0xd4;
        buffer[5] = 0x36;
        buffer[6] = 40;
        buffer[7] = 40;
        buffer[8] = 0x9d;
        buffer[9] = 0x57;
        buffer[10] = 0xca;
        buffer[11] = 0x3f;
        buffer[12] = 0x9d;
        buffer[13] = 0x44;
        buffer[14] = 0x10;
        buffer[15] = 0x2b;
        for (int i = 0; i < buffer2.Length; i++)
        {
            buffer[0x10 + i] = buffer2[i];
        }
        buffer[buffer2.Length + 0x10] = 0xe0;
        buffer[buffer2.Length + 0x11] = 0xda;
        buffer[buffer2.Length + 0x12] = 0x92;
        buffer[buffer2.Length + 0x13] = 0xf8;
        buffer[buffer2.Length + 20] = 0x2b;
        buffer[buffer2.Length + 0x15] = 0xc9;
        buffer[buffer2.Length + 0x16] = 0xd7;
        buffer[buffer2.Length + 0x17] = 0xd7;
        buffer[buffer2.Length + 0x18] = 0x62;
        buffer[buffer2.Length + 0x19] = 0xa8;
        buffer[buffer2.Length + 0x1a] = 0x35;
        buffer[buffer2.Length + 0x1b] = 0xc0;
        buffer[buffer2.Length + 0x1c] = 0x62;
        buffer[buffer2.Length + 0x1d] = 0xbb;
        buffer[buffer2.Length + 30] = 0xef;
        buffer[buffer2.Length + 0x1f] = 0xd4;
        return buffer;
    }

    internal void SetChecksum(ulong value)
    {
        this.checksum = value;
    }

    internal ulong GetChecksum()
    {
        return this.checksum;
    }
}
