using System;
using System.Text;

/// <summary>
/// The R15 file header held by EncryptedPayload. The fields follow the file order: version name,
/// five unknown bytes, maintenance version, marker byte, preview address, application version,
/// application maintenance version, code page, then the section locator records, the CRC and the
/// end sentinel.
/// </summary>
internal sealed partial class EncryptedPayload
{
        /// <summary>
        /// The 16 bytes that end the R15 file header.
        /// </summary>
        static readonly byte[] endSentinel = { 0x95, 0xA0, 0x4E, 0x28, 0x99, 0x82, 0x1A, 0xE5, 0x5E, 0x41, 0xE0, 0x5F, 0x9D, 0x3A, 0x4D, 0x00 };

        /// <summary>
        /// Payload must hold the 25 fixed bytes and 9 bytes per locator record; the CRC and
        /// sentinel that follow are not read.
        /// </summary>
        public override void Apply()
        {
                name = Encoding.ASCII.GetString(payload, 0, 6);
                decoded = new byte[5];
                Array.Copy(payload, 6, decoded, 0, 5);
                decodedLength = payload[11];
                marker = payload[12];
                offset = BitConverter.ToInt32(payload, 13);
                count = payload[17];
                pageSize = payload[18];
                checksum = BitConverter.ToUInt16(payload, 19);
                int recordCount = BitConverter.ToInt32(payload, 21);
                byte[] recordBytes = new byte[recordCount * 9];
                Array.Copy(payload, 25, recordBytes, 0, recordBytes.Length);
                records = new RecordTable(recordBytes, recordCount);
        }

        /// <summary>
        /// Writes the fields in file order, then the CRC-16 (seed 0xC0C1) of everything before it,
        /// XORed with a constant chosen by the record count (3: 0xA598, 4: 0x8101, 5: 0x3CC4,
        /// 6: 0x8461; other counts leave it unchanged), then the end sentinel. Only the low byte of
        /// the maintenance version and of both application versions is written.
        /// </summary>
        public override byte[] ToBytes()
        {
                BitStream stream = new BitStream();
                stream.StartWriting();
                stream.WriteBytes(Encoding.ASCII.GetBytes(name));
                stream.WriteBytes(decoded);
                stream.WriteByte((byte)decodedLength);
                stream.WriteByte(marker);
                stream.WriteInt32(offset);
                stream.WriteByte((byte)count);
                stream.WriteByte((byte)pageSize);
                stream.WriteUInt16(checksum);
                stream.WriteInt32(records.GetEntryCount());
                for (int i = 0; i < records.GetEntryCount(); i++)
                {
                        BlockEntry entry = records.GetEntries()[i];
                        stream.WriteByte((byte)entry.GetOffset());
                        stream.WriteInt32((int)entry.GetSize());
                        stream.WriteInt32((int)entry.GetPaddedSize());
                }
                byte[] header = stream.FinishWriting();
                Crc16Calculator crc = new Crc16Calculator(header, (long)header.Length, (ushort)0xC0C1);
                int crcValue = crc.ComputeSum();
                switch (records.GetEntryCount())
                {
                        case 3:
                                crcValue ^= 0xA598;
                                break;
                        case 4:
                                crcValue ^= 0x8101;
                                break;
                        case 5:
                                crcValue ^= 0x3CC4;
                                break;
                        case 6:
                                crcValue ^= 0x8461;
                                break;
                }
                stream = new BitStream();
                stream.StartWriting();
                stream.WriteBytes(header);
                stream.WriteUInt16(crcValue);
                stream.WriteBytes(endSentinel);
                return stream.FinishWriting();
        }

        /// <summary>
        /// Sets the section locator records.
        /// </summary>
        public void Append(RecordTable table)
        {
                records = table;
        }

        /// <summary>
        /// Sets the version name, such as "AC1015"; it is written as 6 ASCII bytes.
        /// </summary>
        public void Append(string version)
        {
                name = version;
        }

        /// <summary>
        /// Sets the 5 bytes that follow the version name; they are written as given.
        /// </summary>
        public void Append(byte[] bytes)
        {
                decoded = bytes;
        }

        /// <summary>
        /// Sets the maintenance version.
        /// </summary>
        public void Append(int maintenanceVersion)
        {
                decodedLength = maintenanceVersion;
        }

        /// <summary>
        /// Sets the byte that follows the maintenance version.
        /// </summary>
        public void Append(byte value)
        {
                marker = value;
        }

        /// <summary>
        /// Sets the preview address.
        /// </summary>
        public void SetHandle(int address)
        {
                offset = address;
        }

        /// <summary>
        /// Sets the application version byte.
        /// </summary>
        public void SetPrimaryCode(int value)
        {
                count = value;
        }

        /// <summary>
        /// Sets the application maintenance version byte.
        /// </summary>
        public void SetSecondaryCode(int value)
        {
                pageSize = value;
        }

        /// <summary>
        /// Sets the code page.
        /// </summary>
        public void SetTertiaryCode(int value)
        {
                checksum = value;
        }
}
