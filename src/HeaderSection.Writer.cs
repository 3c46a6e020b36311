/// <summary>
/// Writer half of the R18 section map: records are collected with Add and written by ToBytes.
/// </summary>
internal sealed partial class HeaderSection
{
        /// <summary>
        /// Appends one section description; records are written in the order they were added.
        /// </summary>
        public void Add(FileRecord segment)
        {
                parts.Add(segment);
        }

        /// <summary>
        /// Writes the 20-byte map header (description count, 2, 0x7400, 0, description count),
        /// then per section: size (GetOffset, 8 bytes), page count (GetAlignment), maximum
        /// decompressed page size (GetSize), unknown (GetEndPosition, 1 when written), compressed
        /// (2 when GetIsEncrypted, else 1), section id (GetIndex), encrypted (GetCompressedSize),
        /// the name in 64 bytes of ASCII padded with zeros, and per page the page number
        /// (GetSourceOffset), the data size (GetBlockSize) and the start offset (GetStartOffset, 8
        /// bytes). Every value is little-endian.
        /// </summary>
        public override byte[] ToBytes()
        {
                BitStream bitwriter = new BitStream();
                bitwriter.StartWriting();
                bitwriter.WriteInt32(parts.Count);
                bitwriter.WriteInt32(2);
                bitwriter.WriteInt32(0x7400);
                bitwriter.WriteInt32(0);
                bitwriter.WriteInt32(parts.Count);
                for (int i = 0; i < parts.Count; i++)
                {
                        FileRecord segment = parts[i];
                        bitwriter.WriteInt64(segment.GetOffset());
                        bitwriter.WriteInt32((int)segment.GetAlignment());
                        bitwriter.WriteInt32((int)segment.GetSize());
                        bitwriter.WriteInt32((int)segment.GetEndPosition());
                        bitwriter.WriteInt32(segment.GetIsEncrypted() ? 2 : 1);
                        bitwriter.WriteInt32(segment.GetIndex());
                        bitwriter.WriteInt32((int)segment.GetCompressedSize());
                        // A name longer than 64 characters is cut; a null name writes 64 zeros.
                        byte[] name = new byte[64];
                        string text = segment.GetName() ?? string.Empty;
                        for (int j = 0; j < text.Length && j < 64; j++)
                        {
                                name[j] = (byte)text[j];
                        }
                        bitwriter.WriteBytes(name);
                        for (int j = 0; j < segment.GetBlocks().Count; j++)
                        {
                                BlockExtents page = segment.GetBlocks()[j];
                                bitwriter.WriteInt32((int)page.GetSourceOffset());
                                bitwriter.WriteInt32((int)page.GetBlockSize());
                                bitwriter.WriteInt64(page.GetStartOffset());
                        }
                }
                return bitwriter.FinishWriting();
        }
}
