/*
 * Parses and rebuilds a table of section descriptors. Each descriptor is a 64-byte header of eight
 * 64-bit fields, followed by a name stored at two bytes per character and then a list of 56-byte
 * block records. ParseData walks the bytes in data and turns each descriptor into a FileRecord
 * through ReadPage, until size records with a non-zero CRC field are held in parts. ToBytes writes
 * the records back in the fixed order of indexes 12 down to 1. It takes each record's name, the
 * name's byte length and its type code from three parallel index tables, which must stay in step.
 */
using System;
using System.Collections.Generic;

internal sealed class EntryTableReader : SectionBase
{
    /// <summary>
    /// Byte position of the next descriptor within data; only incrementOffset advances it.
    /// </summary>
    private long m_lStreamOffset;

    public EntryTableReader()
        : base()
    {
    }

    public EntryTableReader(byte[] sectionStream, int numPages)
        : base(sectionStream, numPages)
    {
    }

    protected override void ParseData()
    {
        // Reset here so that ParseData always starts from the first descriptor, even if it is
        // called more than once.
        m_lStreamOffset = 0;
        parts = new List<FileRecord>();
        // Descriptors whose CRC field is zero are consumed but not kept, so the loop keeps reading
        // past them until size records are held.
        while (parts.Count < size)
        {
            FileRecord page = ReadPage(data, m_lStreamOffset);
            if (page.GetCrc() != 0)
            {
                parts.Add(page);
            }
            incrementOffset(page);
        }
    }

    private void incrementOffset(FileRecord page)
    {
        // Skips the fixed 64-byte header, the name bytes and 56 bytes per block record. For
        // example, a name length of 20 with 2 blocks moves the offset by 64 + 20 + 112 = 196.
        m_lStreamOffset = m_lStreamOffset + 64 + page.GetStartPosition() + (page.GetAlignment() * 56);
    }

    private FileRecord ReadPage(byte[] dataStream, long offset)
    {
        FileRecord headerReading = new FileRecord();
        // The eight header fields sit at offsets 0 to 56 in steps of 8. The field at 32 holds the
        // name length in bytes, and the field at 56 holds the number of block records.
        headerReading.SetOffset(BitConverter.ToInt64(dataStream, (int)offset));
        headerReading.SetSize(BitConverter.ToInt64(dataStream, (int)(offset + 8)));
        headerReading.SetCompressedSize(BitConverter.ToInt64(dataStream, (int)(offset + 16)));
        headerReading.SetCrc(BitConverter.ToUInt64(dataStream, (int)(offset + 24)));
        headerReading.SetStartPosition(BitConverter.ToInt64(dataStream, (int)(offset + 32)));
        headerReading.SetEndPosition(BitConverter.ToInt64(dataStream, (int)(offset + 40)));
        headerReading.SetKind(BitConverter.ToInt64(dataStream, (int)(offset + 48)));
        headerReading.SetAlignment(BitConverter.ToInt64(dataStream, (int)(offset + 56)));

        // The name length must fit in the bytes left after the header; otherwise the name loop
        // would read past the array.
        if (headerReading.GetStartPosition() < 0 || headerReading.GetStartPosition() > dataStream.LongLength - (offset + 64))
        {
            throw new ArgumentOutOfRangeException("dataStream");
        }

        if (headerReading.GetStartPosition() > 0)
        {
            string identifierString = string.Empty;
            // Names are stored as two bytes per character with a two-byte terminator. Only the
            // first byte of each pair is read and the terminator is skipped, so a length of 10
            // gives i = 0, 2, 4, 6 and a four-character name.
            for (int i = 0; i < headerReading.GetStartPosition() - 2; i += 2)
            {
                identifierString += Convert.ToChar(dataStream[i + offset + 64]).ToString();
            }

            headerReading.SetName(identifierString);
        }

        // The flag is true only when the CRC field equals one of the eight codes listed in
        // containsCompressedContent.
        headerReading.SetEncrypted(containsCompressedContent(headerReading.GetCrc()));
        //Get to records
        offset = offset + 64 + headerReading.GetStartPosition();

        // Rejects a block count that cannot fit in the remaining bytes at 56 bytes per record.
        if (headerReading.GetAlignment() < 0 || headerReading.GetAlignment() > (dataStream.LongLength - offset) / 56)
        {
            throw new ArgumentOutOfRangeException("dataStream");
        }

        // Each block record is seven 64-bit fields at offsets 0 to 48 within its 56-byte slot,
        // read in the same order ToBytes writes them.
        for (int i = 0; i < headerReading.GetAlignment(); i++)
        {
            BlockExtents record;
            record = new BlockExtents();
            record.SetStartOffset(BitConverter.ToInt64(dataStream, (int)offset));
            record.SetEndOffset(BitConverter.ToInt64(dataStream, (int)(offset + 8)));
            record.SetSourceOffset(BitConverter.ToInt64(dataStream, (int)(offset + 16)));
            record.SetSourceLength(BitConverter.ToInt64(dataStream, (int)(offset + 24)));
            record.SetBlockSize(BitConverter.ToInt64(dataStream, (int)(offset + 32)));
            record.SetObjectHandle(BitConverter.ToUInt64(dataStream, (int)(offset + 40)));
            record.SetObjectSeed(BitConverter.ToUInt64(dataStream, (int)(offset + 48)));

            headerReading.AddBlock(record);
            offset = offset + 56;
        }
        return headerReading;
    }

    /// <summary>
    /// Returns true for exactly the eight type codes that getTypeFromSectionString assigns to
    /// indexes 1 through 8, and false for every other value, including zero.
    /// </summary>
    private bool containsCompressedContent(ulong pageType)
    {
        bool result = false;
        if (pageType == 1621231027)
        {
            result = true;
        }
        else if (pageType == 1733035433)
        {
            result = true;
        }
        else if (pageType == 2011301407)
        {
            result = true;
        }
        else if (pageType == 1242825934)
        {
            result = true;
        }
        else if (pageType == 1064174672)
        {
            result = true;
        }
        else if (pageType == 1062470751)
        {
            result = true;
        }
        else if (pageType == 1425016074)
        {
            result = true;
        }
        else if (pageType == 850920409)
        {
            result = true;
        }
        return result;
    }

    public override byte[] ToBytes()
    {
        byte[] result = null;
        BitStream bitwriter;
        int i, j;
        // Only indexes 12 down to 1 are looked up, in that order.
        int[] indexes = { 12, 11, 10, 9, 8, 7, 6, 5, 4, 3, 2, 1 };
        FileRecord currentPage = null;

        bitwriter = new BitStream();
        bitwriter.StartWriting();
        for (i = 0; i < 12; i++)
        {
            currentPage = getPageDetail(indexes[i]);

            // Header fields are written in the same slots ReadPage reads. The CRC slot gets the
            // type code for the index, the name-length slot gets the encoded name size, and the
            // end-position slot is always zero.
            bitwriter.WriteInt64(currentPage.GetOffset());
            bitwriter.WriteInt64(currentPage.GetSize());
            bitwriter.WriteInt64(currentPage.GetCompressedSize());
            bitwriter.WriteUInt64(getTypeFromSectionString(currentPage.GetIndex()));
            bitwriter.WriteInt64((long)getLengthOfSectionString(currentPage.GetIndex()));
            bitwriter.WriteInt64(0);
            bitwriter.WriteInt64(currentPage.GetKind());

            bitwriter.WriteInt64(currentPage.GetAlignment());

            // The name bytes follow the header and match the name-length value written above, so a
            // reader can skip them.
            writeSectionToBitWriter(bitwriter, currentPage.GetIndex());

            // Writes GetAlignment block records, so GetBlocks must hold at least that many
            // entries.
            for (j = 0; j < currentPage.GetAlignment(); j++)
            {
                bitwriter.WriteInt64(currentPage.GetBlocks()[j].GetStartOffset());
                bitwriter.WriteInt64(currentPage.GetBlocks()[j].GetEndOffset());
                bitwriter.WriteInt64(currentPage.GetBlocks()[j].GetSourceOffset());
                bitwriter.WriteInt64(currentPage.GetBlocks()[j].GetSourceLength());
                bitwriter.WriteInt64(currentPage.GetBlocks()[j].GetBlockSize());
                bitwriter.WriteUInt64(currentPage.GetBlocks()[j].GetObjectHandle());
                bitwriter.WriteUInt64(currentPage.GetBlocks()[j].GetObjectSeed());
            }
        }
        result = bitwriter.FinishWriting();
        return result;
    }

    private FileRecord getPageDetail(int index)
    {
        FileRecord page = null;
        // Linear search by index. If no record matches, the loop ends holding the last record in
        // parts; if parts is empty, the result is null.
        for (int i = 0; i < parts.Count; i++)
        {
            page = parts[i];
            if (page.GetIndex() == index)
            {
                break;
            }
        }
        return page;
    }

    /// <summary>
    /// Looks up the same string as getLengthOfSectionString for the index. It writes each
    /// character's low byte followed by a zero byte, then a two-byte zero terminator. Index 0, or
    /// any index outside 1 to 12, writes just the terminator.
    /// </summary>
    private void writeSectionToBitWriter(BitStream bitwriter, int index)
    {
        byte[] stringData;
        string actualSectionTypeString = string.Empty;
        if (index == 0)
        {
            actualSectionTypeString = string.Empty;
        }
        else if (index == 1)
        {
            actualSectionTypeString = StringLookup.GetString(-704700467);
        }
        else if (index == 2)
        {
            actualSectionTypeString = StringLookup.GetString(-704700442);
        }
        else if (index == 3)
        {
            actualSectionTypeString = StringLookup.GetString(-704700427);
        }
        else if (index == 4)
        {
            actualSectionTypeString = StringLookup.GetString(-704700920);
        }
        else if (index == 5)
        {
            actualSectionTypeString = StringLookup.GetString(-704700900);
        }
        else if (index == 6)
        {
            actualSectionTypeString = StringLookup.GetString(-704700876);

        }
        else if (index == 7)
        {
            actualSectionTypeString = StringLookup.GetString(-704700849);
        }
        else if (index == 8)
        {
            actualSectionTypeString = StringLookup.GetString(-704700831);

        }
        else if (index == 9)
        {
            actualSectionTypeString = StringLookup.GetString(-704700808);
        }
        else if (index == 10)
        {
            actualSectionTypeString = StringLookup.GetString(-704700785);

        }
        else if (index == 11)
        {
            actualSectionTypeString = StringLookup.GetString(-704700766);
        }
        else if (index == 12)
        {
            actualSectionTypeString = StringLookup.GetString(-704700699);
        }
        // Sized as two bytes per character plus two, the same formula getLengthOfSectionString
        // returns.
        stringData = new byte[(actualSectionTypeString.Length * 2) + 2];
        int j;
        int k = 0;
        for (j = 0; j < actualSectionTypeString.Length; j++)
        {
            // The byte cast keeps only the low 8 bits of each character.
            stringData[k] = (byte)actualSectionTypeString[j];
            stringData[k + 1] = 0;
            k += 2;
        }
        stringData[k] = 0;
        stringData[k + 1] = 0;
        bitwriter.WriteBytes(stringData);
    }

    /// <summary>
    /// Must pick the same string per index as writeSectionToBitWriter, because its result is
    /// written as the length of the bytes that follow. A five-character string gives 5 * 2 + 2 =
    /// 12.
    /// </summary>
    private int getLengthOfSectionString(int index)
    {
        string actualSectionTypeString = string.Empty;
        if (index == 0)
        {
            actualSectionTypeString = string.Empty;
        }
        else if (index == 1)
        {
            actualSectionTypeString = StringLookup.GetString(-704700467);
        }
        else if (index == 2)
        {
            actualSectionTypeString = StringLookup.GetString(-704700442);
        }
        else if (index == 3)
        {
            actualSectionTypeString = StringLookup.GetString(-704700427);
        }
        else if (index == 4)
        {
            actualSectionTypeString = StringLookup.GetString(-704700920);
        }
        else if (index == 5)
        {
            actualSectionTypeString = StringLookup.GetString(-704700900);
        }
        else if (index == 6)
        {
            actualSectionTypeString = StringLookup.GetString(-704700876);

        }
        else if (index == 7)
        {
            actualSectionTypeString = StringLookup.GetString(-704700849);
        }
        else if (index == 8)
        {
            actualSectionTypeString = StringLookup.GetString(-704700831);

        }
        else if (index == 9)
        {
            actualSectionTypeString = StringLookup.GetString(-704700808);
        }
        else if (index == 10)
        {
            actualSectionTypeString = StringLookup.GetString(-704700785);

        }
        else if (index == 11)
        {
            actualSectionTypeString = StringLookup.GetString(-704700766);
        }
        else if (index == 12)
        {
            actualSectionTypeString = StringLookup.GetString(-704700699);
        }
        return (int)((actualSectionTypeString.Length * 2) + 2);
    }

    /// <summary>
    /// Maps each index from 1 to 12 to the type code written in the CRC slot; index 0 and any other
    /// value give 0.
    /// </summary>
    private ulong getTypeFromSectionString(int index)
    {
        ulong result = 0;
        if (index == 0)
        {
            result = 0;
        }
        else if (index == 1)
        {
            result = 850920409;
        }
        else if (index == 2)
        {
            result = 1425016074;
        }
        else if (index == 3)
        {
            result = 1062470751;
        }
        else if (index == 4)
        {
            result = 1064174672;
        }
        else if (index == 5)
        {
            result = 1242825934;
        }
        else if (index == 6)
        {
            result = 2011301407;
        }
        else if (index == 7)
        {
            result = 1733035433;
        }
        else if (index == 8)
        {
            result = 1621231027;
        }
        else if (index == 9)
        {
            result = 1903822351;
        }
        else if (index == 10)
        {
            result = 1084884083;
        }
        else if (index == 11)
        {
            result = 1067451454;
        }
        else if (index == 12)
        {
            result = 1816266186;
        }
        return result;
    }
}
