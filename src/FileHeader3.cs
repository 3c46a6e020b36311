/*
 * Holds the eight 32-bit fields of a 32-byte page header and converts them to and from bytes.
 * Parse and ToBytes share one layout: magic, type code, data length, padded length, block index,
 * reserved, checksum and crc, at offsets 0 through 28, in BitConverter's platform byte order.
 * BlockWriter fills a header through the setters and serializes it twice: once to compute a
 * checksum and once to write it.
 */
using System.Collections.Generic;
using System;

internal sealed class FileHeader3
{
    byte[] data;
    Int32 magic;
    Int32 typeCode;
    Int32 dataLength;
    Int32 paddedLength;
    Int32 blockIndex;
    UInt32 checksum;
    UInt32 crc;
    Int32 reserved;

    /// <summary>
    /// Leaves every field zero, for building a header through the setters.
    /// </summary>
    public FileHeader3()
    {

    }
    /// <summary>
    /// Keeps the array and parses it at once. Fewer than 32 bytes makes BitConverter throw during
    /// Parse.
    /// </summary>
    public FileHeader3(byte[] data)
    {
        this.data = data;
        Parse();
    }
    private void Parse()
    {
        magic = BitConverter.ToInt32(data, 0);
        typeCode = BitConverter.ToInt32(data, 4);
        dataLength = BitConverter.ToInt32(data, 8);
        paddedLength = BitConverter.ToInt32(data, 12);
        blockIndex = BitConverter.ToInt32(data, 16);
        reserved = BitConverter.ToInt32(data, 20);
        checksum = BitConverter.ToUInt32(data, 24);
        crc = BitConverter.ToUInt32(data, 28);
    }
    public Int32 GetMagic()
    {
        return magic;
    }
    public void SetMagic(Int32 value)
    {
        magic = value;
    }
    public Int32 GetTypeCode()
    {
        return typeCode;
    }
    public void SetTypeCode(Int32 value)
    {
        typeCode = value;
    }
    public Int32 GetDataLength()
    {
        return dataLength;
    }
    public void SetDataLength(Int32 value)
    {
        dataLength = value;
    }
    public Int32 GetPaddedLength()
    {
        return paddedLength;
    }
    public void SetPaddedLength(Int32 value)
    {
        paddedLength = value;
    }
    public Int32 GetBlockIndex()
    {
        return blockIndex;
    }
    public void SetBlockIndex(Int32 value)
    {
        blockIndex = value;
    }
    public UInt32 GetChecksum()
    {
        return checksum;
    }
    public void SetChecksum(UInt32 value)
    {
        checksum = value;
    }
    public UInt32 GetCrc()
    {
        return crc;
    }
    public void SetCrc(UInt32 value)
    {
        crc = value;
    }
    public Int32 GetReserved()
    {
        return reserved;
    }
    public void SetReserved(Int32 value)
    {
        reserved = value;
    }
    /// <summary>
    /// Writes reserved before checksum and crc, matching Parse rather than the order the fields are
    /// declared in. The result is always 32 bytes and reflects the fields at call time, so callers
    /// serialize again after changing the checksum.
    /// </summary>
    public byte[] ToBytes()
    {
        List<byte> bytes = new List<byte>();
        byte[] chunk = System.BitConverter.GetBytes(magic);
        bytes.AddRange(chunk);
        chunk = System.BitConverter.GetBytes(typeCode);
        bytes.AddRange(chunk);
        chunk = System.BitConverter.GetBytes(dataLength);
        bytes.AddRange(chunk);
        chunk = System.BitConverter.GetBytes(paddedLength);
        bytes.AddRange(chunk);
        chunk = System.BitConverter.GetBytes(blockIndex);
        bytes.AddRange(chunk);
        chunk = System.BitConverter.GetBytes(reserved);
        bytes.AddRange(chunk);
        chunk = System.BitConverter.GetBytes(checksum);
        bytes.AddRange(chunk);
        chunk = System.BitConverter.GetBytes(crc);
        bytes.AddRange(chunk);

        return bytes.ToArray();
    }
}
