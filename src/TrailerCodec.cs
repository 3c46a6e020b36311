/*
 * Holds a trailer checksum. The data constructor resets it to zero, then reads a UInt16 through
 * BitStream starting at data.Length − 2, the buffer's last two bytes. BuildTrailer writes a zero
 * UInt16 followed by the checksum, so the checksum sits at the end, where Parse looks for it.
 */
using System;

internal sealed class TrailerCodec
{
        byte[] data;
        Int32 checksum;


        public TrailerCodec()
        {
                Reset();
        }
        public TrailerCodec(byte[] data)
        {
                this.data = data;
                Reset();
                Parse();
        }


        public Int32 GetChecksum()
        {
                return checksum;
        }


        public void SetChecksum(Int32 CRCValue)
        {
                checksum = CRCValue;
        }

        void Reset()
        {
                checksum = 0;
        }

        void Parse()
        {
                BitStream Reader = new BitStream(data, (data.Length - 2));
                checksum = Reader.ReadUInt16();
        }


        public byte[] BuildTrailer()
        {
                byte[] pData = null;
                BitStream dBitWriter = new BitStream();

                dBitWriter.StartWriting();

                dBitWriter.WriteUInt16(0);
                dBitWriter.WriteUInt16(checksum);

                pData = dBitWriter.FinishWriting();
                return pData;
        }
}
