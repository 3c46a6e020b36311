/*
 * Writes paged, optionally LZ77-compressed data, and the tables that index it, through the base
 * class's WriteRecordBytes. WriteRecord splits data into pages and writes each page behind a
 * scrambled 32-byte header. It records each page in entryTable under an id from _index and groups
 * one call's pages into a FileRecord in sectionTable. EndTable writes sectionTable and BeginTable
 * writes entryTable, each compressed between two header copies. Flush summarizes the last table
 * entry in a ProfileHeader, and WriteEntry writes an ArchiveHeader at position 0.
 */
using System;
using System.Collections.Generic;

internal sealed class BlockWriter : EntityWriterBase
{
    BinaryEntryTable entryTable;
    /// <summary>
    /// Last id given out. Ids are pre-incremented, so the first page gets 1.
    /// </summary>
    Int32 _index;

    HeaderSection sectionTable;

    public BlockWriter(DwgFile stream)
        : base(stream)
    {
        entryTable = new BinaryEntryTable();
        _index = 0;

        sectionTable = new HeaderSection();
    }

    /// <summary>
    /// Each page is written and then entered under the next id. The FileRecord stores the original
    /// data length, the page count, pageSize, the compress flag, sectionIndex and sectionOffset. It
    /// also gets one BlockExtents per page holding the page id and its uncompressed start i *
    /// pageSize; 10000 bytes with pageSize 4096 give starts 0, 4096 and 8192.
    /// </summary>
    public override void WriteRecord(byte[] data, int sectionIndex, int pageSize, long sectionOffset, long sectionSize, bool compress, bool crc)
    {
        List<byte[]> datas = GetPages(data, pageSize);

        int dataLength = data.Length;
        data = null;

        List<int>      dataIndex = new List<int>();
        for (int i = 0; i < datas.Count; i++)
        {
            // The header XOR value is positionLog's X plus Y read before this page is written. X
            // and Y are read again after the write for the entry.
            long compressedSize = Write(datas[i], sectionIndex, compress, i * pageSize, (uint)(positionLog.GetX() + positionLog.GetY()));

            dataIndex.Add(++_index);
            entryTable.AddEntry((long)_index, (long)positionLog.GetX(), (long)positionLog.GetY(), compressedSize);
        }

        FileRecord newSegment = new FileRecord();
        newSegment.SetOffset((long)dataLength);
        newSegment.SetAlignment((long)dataIndex.Count);
        newSegment.SetSize((long)pageSize);
        newSegment.SetEndPosition(1L);
        newSegment.SetEncrypted(compress);
        newSegment.SetIndex(sectionIndex);
        newSegment.SetCompressedSize(sectionOffset);

        for (int i = 0; i < dataIndex.Count; i++)
        {
            BlockExtents info = new BlockExtents();
            info.SetSourceOffset((long)dataIndex[i]);

            BlockEntry dataInfo = entryTable.FindEntry(info.GetSourceOffset());
            info.SetStartOffset((long)(i * pageSize));
            info.SetBlockSize(dataInfo.GetChecksum());

            newSegment.AddBlock(info);
        }

        sectionTable.Add(newSegment);
    }

    /// <summary>
    /// The 32-byte FileHeader3 carries a CRC32 of the page data. A second CRC32, seeded with the
    /// first and taken over the header while its checksum field is 0, then goes into that field,
    /// and the header is serialized again. The header is XORed with resBits and written with the
    /// data and scrambler padding. Returns the data length as written, compressed or not, without
    /// header or padding.
    /// </summary>
    private long Write(byte[] data, int sectionIndex, bool compress, int sectionOffset, uint resBits)
    {
        byte[] pageData;
        List<byte> compressedBytes;
        Lz77Codec codec;
        if (compress)
        {
            codec = new Lz77Codec();
            compressedBytes = codec.Compress(data, data.Length);
            pageData = compressedBytes.ToArray();
            compressedBytes = null;
        }
        else
        {
            pageData = data;
        }

        long pageSize = pageData.Length;
        FileHeader3 newPage;
        byte[] rgbyte;
        int padding = 0;
        // The padded length includes the 32-byte header. For 100 data bytes, rem is 132, the
        // remainder is 4, padding is 28 and the padded length is 160.
        int rem = pageData.Length + 32;
        Int32 remainder;
        Math.DivRem(rem, 32, out remainder);
        if (remainder > 0)
        {
            padding = 32 - remainder;
        }
        Crc32Calculator bs = new Crc32Calculator(pageData, pageData.Length, 0u);
        uint dataCheckSum = bs.Compute();
        newPage = new FileHeader3();
        newPage.SetMagic(0x4163043B);
        newPage.SetTypeCode(sectionIndex);
        newPage.SetDataLength(pageData.Length);
        newPage.SetPaddedLength(rem + padding);
        newPage.SetBlockIndex(sectionOffset);
        newPage.SetReserved(0);
        newPage.SetChecksum(0u);
        newPage.SetCrc(dataCheckSum);
        rgbyte = newPage.ToBytes();

        bs = new Crc32Calculator(rgbyte, rgbyte.Length, dataCheckSum);
        uint crc = bs.Compute();
        newPage.SetChecksum(crc);

        rgbyte = newPage.ToBytes();

        Scrambler bf = new Scrambler();
        bf.XorHeader(rgbyte, resBits);
        byte[] padData;

        List<byte> ab = new List<byte>();
        ab.AddRange(rgbyte);
        ab.AddRange(pageData);
        if (padding > 0)
        {
            padData = bf.GenerateSequence(1, padding);
            ab.AddRange(padData);
        }

        WriteRecordBytes(ab.ToArray());

        return pageSize;
    }

    /// <summary>
    /// A short last chunk is copied into a full pageSize array whose tail stays zero, so 10000
    /// bytes at 4096 give three 4096-byte pages. Empty data gives no pages, and a pageSize of 0
    /// makes Math.DivRem throw.
    /// </summary>
    private List<byte[]> GetPages(byte[] data, int pageSize)
    {
        List<byte[]> pages = new List<byte[]>();
        byte[] page;
        int rem;
        int count = Math.DivRem(data.Length, pageSize, out rem);
        for (int i = 0; i < count; i++)
        {
            page = new byte[pageSize];
            Array.Copy(data, i * pageSize, page, 0, pageSize);
            pages.Add(page);
        }
        if (rem > 0)
        {
            page = new byte[pageSize];
            Array.Copy(data, count * pageSize, page, 0, rem);
            pages.Add(page);
        }
        return pages;
    }

    /// <summary>
    /// Writes, in order: a FileHeader2 with the uncompressed and compressed lengths of the
    /// serialized sectionTable and a CRC32; the compressed bytes; a header copy with lengths and
    /// checksum set to 0; then padding to a multiple of 32. Every WriteRecord must come before this
    /// call.
    /// </summary>
    public override void EndTable()
    {
        Lz77Codec ds;
        List<byte> abc;
        byte[] _outbuf;

        FileHeader2 _catalog = new FileHeader2();
        _catalog.SetFirstValue(0x4163003B);
        _catalog.SetFourthValue(2);
        _catalog.SetChecksum(0u);

        byte[] gData = sectionTable.ToBytes();
        _catalog.SetSecondValue(gData.Length);
        ds = new Lz77Codec();
        abc = ds.Compress(gData, (int)gData.Length);
        _outbuf = abc.ToArray();
        _catalog.SetThirdValue(_outbuf.Length);

        byte[] test = _catalog.ToBytes();
        // The CRC covers the header with its checksum field still 0, then continues over the
        // compressed bytes, seeded with that result.
        Crc32Calculator crcCalc = new Crc32Calculator(test, test.Length, 0u);
        uint crc = crcCalc.Compute();
        crcCalc = new Crc32Calculator(_outbuf, _outbuf.Length, crc);
        crc = crcCalc.Compute();
        _catalog.SetChecksum(crc);

        int padding = 0;
        int remainder;
        // Counts 20 bytes for each header copy around the data. For 100 compressed bytes, total is
        // 140, the remainder is 12 and padding is 20.
        int total = 20 + _catalog.GetThirdValue() + 20;
        Math.DivRem(total, 32, out remainder);
        if (remainder > 0)
        {
            padding = 32 - remainder;
        }

        test = _catalog.ToBytes();
        List<byte> bytes;
        bytes = new List<byte>();
        bytes.AddRange(test);
        bytes.AddRange(_outbuf);

        _catalog.SetSecondValue(0);
        _catalog.SetThirdValue(0);
        _catalog.SetChecksum(0u);

        test = _catalog.ToBytes();
        bytes.AddRange(test);

        if (padding > 0)
        {
            Scrambler _bfH = new Scrambler();
            byte[] padData = _bfH.GenerateSequence(1, padding);
            bytes.AddRange(padData);
        }

        WriteRecordBytes(bytes.ToArray());

        // Advances _index twice before adding, so with _index at 5 the entry gets 7, and 6 is
        // given to no entry here.
        _index++;
        entryTable.AddEntry((long)(++_index), (long)positionLog.GetX(), (long)positionLog.GetY());
    }

    /// <summary>
    /// Adds an entry for this page first, so the written table includes it. The page size is
    /// reserved from the entry count: for 10 entries, 11 * 8 = 88, times 1.5 is 132, plus 40 for
    /// the header copies is 172, padded to 192.
    /// </summary>
    public override void BeginTable()
    {
        Lz77Codec ds;
        List<byte> abc;
        byte[] _outbuf;
        int padding = 0;
        int remainder;

        int mapSize = (entryTable.GetEntryCount() + 1) * 8;
        mapSize = (int)(mapSize * 1.5);
        int total = 20 + mapSize + 20;
        Math.DivRem(total, 32, out remainder);
        if (remainder > 0)
        {
            padding = 32 - remainder;
        }
        mapSize = total + padding;
        entryTable.AddEntry((long)(++_index), (long)(positionLog.GetX() + positionLog.GetY()), (long)mapSize);

        FileHeader2 _catalog = new FileHeader2();
        _catalog.SetFirstValue(0x41630E3B);
        _catalog.SetFourthValue(2);
        _catalog.SetChecksum(0u);

        byte[] gData = entryTable.ToBytes();
        _catalog.SetSecondValue(gData.Length);
        ds = new Lz77Codec();
        abc = ds.Compress(gData, (int)gData.Length);
        _outbuf = abc.ToArray();
        _catalog.SetThirdValue(_outbuf.Length);

        byte[] test = _catalog.ToBytes();
        Crc32Calculator crcCalc = new Crc32Calculator(test, test.Length, 0u);
        uint crc = crcCalc.Compute();
        crcCalc = new Crc32Calculator(_outbuf, _outbuf.Length, crc);
        crc = crcCalc.Compute();
        _catalog.SetChecksum(crc);

        test = _catalog.ToBytes();
        List<byte> bytes;
        bytes = new List<byte>();
        bytes.AddRange(test);
        bytes.AddRange(_outbuf);

        _catalog.SetSecondValue(0);
        _catalog.SetThirdValue(0);
        _catalog.SetChecksum(0u);

        test = _catalog.ToBytes();
        bytes.AddRange(test);

        // Padding fills the page up to the size reserved above.
        if (bytes.Count < mapSize)
        {
            Scrambler _bfH = new Scrambler();
            byte[] padData = _bfH.GenerateSequence(1, mapSize - bytes.Count);
            bytes.AddRange(padData);
        }
        // If the bytes already reach mapSize, they get no padding and are not trimmed.
        WriteRecordBytes(bytes.ToArray());
    }

    /// <summary>
    /// Reads the entry at the last index of entryTable's list, so the table must not be empty. That
    /// entry's offset becomes capacity and mode, with level one less, and its size and padded size
    /// feed two derived fields. The token is a CRC32 of the header serialized with token 0. The
    /// bytes are then XORed with a scrambler sequence and written at the current position and again
    /// at position 128.
    /// </summary>
    public override void Flush()
    {
        byte[] abc;
        Crc32Calculator ioctrl;

        ProfileHeader legacyheader = new ProfileHeader();
        legacyheader.SetTag(StringLookup.GetString(-704706004));
        legacyheader.SetFlags(0);
        legacyheader.SetPageSize(108);
        legacyheader.SetPageCount(4);
        legacyheader.SetDepth(0);
        legacyheader.SetStride(0);
        legacyheader.SetOffset(0);
        legacyheader.SetLength(1);
        legacyheader.SetCapacity((int)entryTable.GetEntries()[entryTable.GetEntryCount() - 1].GetOffset());
        legacyheader.SetTimestamp(entryTable.GetEntries()[entryTable.GetEntryCount() - 1].GetSize() + entryTable.GetEntries()[entryTable.GetEntryCount() - 1].GetPaddedSize() - 256L);
        legacyheader.SetChecksum((long)(positionLog.GetX() + positionLog.GetY()));
        legacyheader.SetAlignment(0);
        legacyheader.SetColumns(entryTable.GetEntryCount());
        legacyheader.SetRows(32);
        legacyheader.SetLayers(128);
        legacyheader.SetChannels(64);
        legacyheader.SetMode(legacyheader.GetCapacity());
        legacyheader.SetExtent(entryTable.GetEntries()[entryTable.GetEntryCount() - 1].GetSize() - 256L);
        legacyheader.SetLevel(legacyheader.GetMode() - 1);
        legacyheader.SetSlot(legacyheader.GetMode());
        legacyheader.SetIndex(0);
        legacyheader.SetToken(0u);
        abc = legacyheader.Serialize();

        ioctrl = new Crc32Calculator(abc, abc.Length, 0u);
        legacyheader.SetToken(ioctrl.Compute());
        abc = legacyheader.Serialize();

        Scrambler scrambler = new Scrambler();
        scrambler.XorWithSequence(abc, 1, abc.Length);

        WriteRecordBytes(abc);

        context.GetReader().GetStream().Position = 128L;
        WriteRecordBytes(abc);
    }

    /// <summary>
    /// Fills an ArchiveHeader with the name, the format, entryHandle, entrySize, entryFlags and
    /// fixed values. It then writes it at position 0 of the stream reached through context, over
    /// whatever was there.
    /// </summary>
    public override void WriteEntry(string name, int format)
    {
        byte[] data;

        ArchiveHeader header = new ArchiveHeader();
        header.SetSignature(name);
        header.SetKey(new byte[5]);
        header.SetFormat(format);
        header.SetMode((byte)3);
        header.SetSize(entryHandle);
        header.SetDepth(29);
        header.SetScale(6);
        header.SetWidth(30);
        header.SetNonce(new byte[3]);
        header.SetOrigin(0);
        header.SetLimit(0);
        header.SetStart(entrySize);
        header.SetFinish(0);
        header.SetStep(128);
        header.SetSpan(entryFlags);
        header.SetExtent(0);
        data = header.ToBytes();

        context.GetReader().GetStream().Position = 0L;
        WriteRecordBytes(data);
    }
}
