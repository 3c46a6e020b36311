/*
 * Parses and writes a list of fixed 16-byte entries, each made of two 64-bit integers, and turns
 * them into BlockEntry objects whose start offsets are running totals of the sizes before them.
 */
using System;
using System.Collections.Generic;

internal sealed class RecordListReader : EntryTableBase
{
    public RecordListReader()
        : base()
    {
    }

    public RecordListReader(byte[] sectionStream, int numPages)
        : base(sectionStream, numPages)
    {
    }

    protected override void ParseEntries()
    {
        entries = new List<BlockEntry>();
        int n;
        int index = 0;
        long pageNumber;
        long startOffset = 0;
        for (n = 0; n < count; n++)
        {
            long pageSize = BitConverter.ToInt64(data, index);
            // Math.Abs drops the sign of the stored page number; a value of long.MinValue makes it
            // throw OverflowException.
            pageNumber = Math.Abs(BitConverter.ToInt64(data, index + 8));
            BlockEntry page = new BlockEntry(pageNumber, startOffset, pageSize);
            entries.Add(page);
            // Start offsets accumulate, so sizes of 256 and 128 give entries starting at 0 and
            // 256.
            startOffset += pageSize;
            index = index + 16;
        }
        //sort pages by start offset
        entries.Sort(new OffsetComparer());
    }

    public override byte[] ToBytes()
    {
        // Sorts the shared entries list in place, so callers see the new order afterwards.
        entries.Sort(new SizeComparer());
        BitStream bitwriter = new BitStream();
        bitwriter.StartWriting();
        int i = 0;
        for (i = 0; i < entries.Count; i++)
        {
            bitwriter.WriteInt64(entries[i].GetPaddedSize());
            bitwriter.WriteInt64(entries[i].GetOffset());
        }
        return bitwriter.FinishWriting();
    }
}
