using System;
using System.Collections.Generic;

/// <summary>
/// Reading half of the R18 section map: a 20-byte header (section count, compression flag,
/// maximum page size, encryption flag, count again), then per section a 96-byte description
/// (section size, page count, maximum decompressed page size, an unknown long, compressed flag with
/// 2 meaning compressed, section id, encrypted flag and a 64-byte name) followed by one 16-byte
/// record per page (page number, compressed data size, start offset in the section).
/// </summary>
internal sealed partial class HeaderSection
{
        /// <summary>
        /// Each section is named by the name stored in the file and selected by the hash that
        /// RecordFile gives that name, as the R15 locator records are.
        /// </summary>
        protected override void ParseData()
        {
                parts = new List<FileRecord>();
                int count = BitConverter.ToInt32(data, 0);
                int position = 20;
                for (int i = 0; i < count; i++)
                {
                        FileRecord record = new FileRecord();
                        record.SetOffset(BitConverter.ToInt64(data, position));
                        record.SetAlignment(BitConverter.ToInt32(data, position + 8));
                        record.SetSize(BitConverter.ToInt32(data, position + 12));
                        record.SetEndPosition(BitConverter.ToInt32(data, position + 16));
                        // IntegrityCheckedReader decompresses the pages of a section flagged here.
                        record.SetEncrypted(BitConverter.ToInt32(data, position + 20) == 2);
                        record.SetIndex(BitConverter.ToInt32(data, position + 24));
                        record.SetName(ReadName(data, position + 32));
                        record.SetCrc(RecordFile.GetNameHash(record.GetName()));
                        position += 96;
                        for (int page = 0; page < record.GetAlignment(); page++)
                        {
                                BlockExtents block = new BlockExtents();
                                block.SetSourceOffset(BitConverter.ToInt32(data, position));
                                block.SetBlockSize(BitConverter.ToInt32(data, position + 4));
                                block.SetStartOffset(BitConverter.ToInt64(data, position + 8));
                                record.AddBlock(block);
                                position += 16;
                        }
                        parts.Add(record);
                }
        }

        /// <summary>
        /// The name field is 64 bytes, one byte per character, ended by the first zero byte.
        /// </summary>
        private static string ReadName(byte[] buffer, int offset)
        {
                string name = string.Empty;
                for (int i = 0; i < 64 && buffer[offset + i] != 0; i++)
                {
                        name += Convert.ToChar(buffer[offset + i]).ToString();
                }
                return name;
        }
}
