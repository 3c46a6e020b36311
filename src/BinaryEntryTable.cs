/*
 * Reads a run of records from the buffer into BlockEntry objects and writes entries back out
 * through BitStream. Each record holds a section number and a size as 32-bit integers. Positive
 * numbers become entries placed at a running offset that starts at 0x100, and other numbers mark
 * gaps. Parsing runs from the base constructor, and the list is then sorted with OffsetComparer so
 * the base class's FindEntry can binary-search it.
 */
using System;
using System.Collections.Generic;

internal sealed class BinaryEntryTable : EntryTableBase
{
        public BinaryEntryTable()
        {


        }

        public BinaryEntryTable(byte[] buffer,
            Int32 totalObjects) : base(buffer, totalObjects)
        {


        }

        protected override void ParseEntries()
        {
                entries = new List<BlockEntry>();
                Int32 Position = 0;
                Int64 SectionNumber;
                Int64 Offset = 0x100;
                Int64 SectionSize;
                BlockEntry dData;
                bool IsGap;

                Int32 byteCounter = 0;

                // The loop ends after count non-gap records. A gap skips 0x18 bytes and isn't
                // counted, yet a positive size in it still advances the offset. Example: (1,
                // 0x40), a gap of size 0x10, then (2, 0x20) put entries at 0x100 and 0x150.
                while (byteCounter < count)
                {
                        SectionNumber = BitConverter.ToInt32(data, Position);
                        SectionSize = BitConverter.ToInt32(data, Position + 0x04);
                        if (SectionNumber > 0)
                        {
                                dData = new BlockEntry(SectionNumber, Offset, SectionSize);
                                entries.Add(dData);
                                IsGap = false;
                        }
                        else
                        {
                                IsGap = true;
                        }
                        if (SectionSize > 0)
                        {
                                Offset += SectionSize;
                        }
                        if (IsGap == true)
                        {
                                Position += 0x18;
                        }
                        else
                        {
                                Position += 0x08;
                                byteCounter++;
                        }
                }
                entries.Sort(new OffsetComparer());
        }


        /// <summary>
        /// Writes each entry as its offset and then its padded size, each cast to Int32; section
        /// numbers are not written.
        /// </summary>
        public override byte[] ToBytes()
        {
                BitStream dBitWriter = new BitStream();
                dBitWriter.StartWriting();
                Int32 I;
                for (I = 0; I < entries.Count; I++)
                {
                        dBitWriter.WriteInt32((Int32)entries[I].GetOffset());
                        dBitWriter.WriteInt32((Int32)entries[I].GetPaddedSize());
                }
                byte[] pData = dBitWriter.FinishWriting();
                return pData;
        }

}
