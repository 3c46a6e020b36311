/*
 * Reads fixed regions, sections and file records from a temporary file stream, optionally checking
 * CRC-32 values before decompressing. A section is found either from a profile header's extent or
 * through an entry table. A file record is put together block by block through ReadBlock. With a
 * check level of zero every check is skipped; otherwise a mismatch throws FileCorruptException.
 */
using PelvoLix.Zaldezo;
using PelvoLix.Zaldezo.Exceptions;
using System;
internal sealed class IntegrityCheckedReader : ObjectReaderBase
{
    /// <summary>
    /// Zero turns off all checksum checks in this class; any other value turns on every check.
    /// </summary>
    private IntegrityCheckLevel checkLevel;
    public IntegrityCheckedReader(TempFileStream stream, IntegrityCheckLevel level) : base(stream)
    {
        this.checkLevel = level;
    }
    public override byte[] ReadBytes()
    {
        byte[] buff = new byte[0x80];
        base.source.ReadRange(0L, 128, buff);
        return buff;
    }
    public override byte[] ReadEmpty()
    {
        byte[] buff = null;
        buff = new byte[0x6c];
        // Reads the 108 bytes that directly follow the 128-byte block that ReadBytes() returns.
        base.source.ReadRange(128L, 108, buff);
        return buff;
    }
    public override byte[] ReadBytes(Packet packet)
    {
        Scrambler scrambler = new Scrambler();
        // The scrambler runs over the packet's payload, and the payload getter's result is
        // returned afterward; the stream is not read here.
        scrambler.XorWithSequence(packet.GetPayload(), 1, 0x6c);
        return packet.GetPayload();
    }
    public override byte[] ReadBytes(IBitSource header)
    {
        byte[] buff = null;
        ProfileHeader profile = (ProfileHeader) header;
        buff = new byte[20];
        // The 20-byte section header sits 256 bytes past the profile's extent, and the data
        // follows it: for an extent of 1000 the header is at 1256 and the data at 1276.
        base.source.ReadRange(profile.GetExtent() + 0x100L, 20, buff);
        FileHeader2 sectionHeader = new FileHeader2(buff);
        buff = new byte[sectionHeader.GetThirdValue()];
        base.source.ReadRange((profile.GetExtent() + 0x100L) + 20L, sectionHeader.GetThirdValue(), buff);
        if (this.checkLevel != 0)
        {
            // The stored checksum is one chained CRC over the header with its checksum field
            // zeroed and then the data, because the header's CRC seeds the data's CRC.
            uint expected = sectionHeader.GetChecksum();
            sectionHeader.SetChecksum(0u);
            byte[] headerBytes = sectionHeader.ToBytes();
            Crc32Calculator crc = new Crc32Calculator(headerBytes, headerBytes.Length, 0u);
            uint actual = crc.Compute();
            crc = new Crc32Calculator(buff, buff.Length, actual);
            actual = crc.Compute();
            if (actual != expected)
            {
                throw new FileCorruptException(StringLookup.GetString(-704704090));
            }
        }
        Lz77Codec codec = new Lz77Codec();
        // The third header value, which sized the raw read, is passed on as the input length,
        // together with the second header value.
        return codec.Decompress(buff, sectionHeader.GetThirdValue(), sectionHeader.GetSecondValue());
    }
    public override byte[] ReadBytes(IBitSource header, EntryTableBase entries)
    {
        byte[] buff = null;
        ProfileHeader profile = (ProfileHeader) header;
        buff = new byte[20];
        // The entry found for the profile's level gives the section header's file position through
        // GetSize; apart from that, this works like the overload above.
        BlockEntry entry = entries.FindEntry((long) profile.GetLevel());
        long position = entry.GetSize();
        base.source.ReadRange(position, 20, buff);
        FileHeader2 sectionHeader = new FileHeader2(buff);
        buff = new byte[sectionHeader.GetThirdValue()];
        base.source.ReadRange(position + 20L, sectionHeader.GetThirdValue(), buff);
        if (this.checkLevel != 0)
        {
            uint expected = sectionHeader.GetChecksum();
            sectionHeader.SetChecksum(0u);
            byte[] headerBytes = sectionHeader.ToBytes();
            Crc32Calculator crc = new Crc32Calculator(headerBytes, headerBytes.Length, 0u);
            uint actual = crc.Compute();
            crc = new Crc32Calculator(buff, buff.Length, actual);
            actual = crc.Compute();
            if (actual != expected)
            {
                throw new FileCorruptException(StringLookup.GetString(-704704125));
            }
        }
        Lz77Codec codec = new Lz77Codec();
        return codec.Decompress(buff, sectionHeader.GetThirdValue(), sectionHeader.GetSecondValue());
    }
    public override byte[] ReadBytes(ulong crc, EntryTableBase entries, SectionBase section)
    {
        FileRecord record = null;
        // The first record whose CRC matches is used; with no match the method returns null.
        for (int i = 0; i < section.GetFileRecords().Count; i++)
        {
            if (section.GetFileRecords()[i].GetCrc() == crc)
            {
                record = section.GetFileRecords()[i];
                break;
            }
        }
        byte[] array = null;
        // A record with a nonpositive offset or alignment also yields null; GetOffset sets the
        // length of the output.
        if (((record != null) && (record.GetOffset() > 0L)) && (record.GetAlignment() > 0L))
        {
            array = new byte[record.GetOffset()];
            int index = 0;
            int blockIndex = 0;
            while (blockIndex < record.GetBlocks().Count)
            {
                // Blocks are read in list order, and the record's GetIsEncrypted value is what
                // turns on decompression in ReadBlock.
                byte[] block = this.ReadBlock(record.GetBlocks()[blockIndex], record.GetSize(), entries, record.GetIsEncrypted());
                for (int j = 0; j < block.Length; j++)
                {
                    array[index++] = block[j];
                    // Copying stops once GetOffset bytes are filled, so extra bytes at the end of
                    // a block are dropped.
                    if (index == record.GetOffset())
                    {
                        break;
                    }
                }
                blockIndex++;
            }
        }
        return array;
    }
    private byte[] ReadBlock(BlockExtents extents, long size, EntryTableBase entries, bool decompress)
    {
        byte[] buff = null;
        buff = new byte[0x20];
        // The table entry for the block's source offset gives, through GetSize, the position where
        // the 32-byte block header starts.
        BlockEntry entry = entries.FindEntry(extents.GetSourceOffset());
        base.source.ReadRange(entry.GetSize(), 0x20, buff);
        Scrambler scrambler = new Scrambler();
        // The header is unscrambled with its own file position, truncated to 32 bits, before it is
        // parsed.
        scrambler.XorHeader(buff, (uint) entry.GetSize());
        FileHeader3 blockHeader = new FileHeader3(buff);
        if (this.checkLevel != 0)
        {
            uint expected = blockHeader.GetChecksum();
            blockHeader.SetChecksum(0u);
            byte[] headerBytes = blockHeader.ToBytes();
            // The header check is seeded with the data CRC that the header stores, so the header
            // checksum also binds that recorded value.
            Crc32Calculator crc = new Crc32Calculator(headerBytes, headerBytes.Length, blockHeader.GetCrc());
            uint actual = crc.Compute();
            if (actual != expected)
            {
                throw new FileCorruptException(StringLookup.GetString(-704704164));
            }
        }
        buff = new byte[blockHeader.GetDataLength()];
        base.source.ReadRange(entry.GetSize() + 0x20L, blockHeader.GetDataLength(), buff);
        if (this.checkLevel != 0)
        {
            // The data CRC starts from zero and must equal the CRC stored in the header; both
            // checks throw with the same message.
            Crc32Calculator dataCrc = new Crc32Calculator(buff, buff.Length, 0u);
            uint actualData = dataCrc.Compute();
            if (actualData != blockHeader.GetCrc())
            {
                throw new FileCorruptException(StringLookup.GetString(-704704164));
            }
        }
        // Without decompression, the raw data bytes are returned just as they were read.
        if (decompress)
        {
            Lz77Codec codec = new Lz77Codec();
            buff = codec.Decompress(buff, blockHeader.GetDataLength(), (int) size);
        }
        return buff;
    }
}
