/*
 * Parses a header with one 32-bit integer at the start of the payload and reports a fixed length
 * of 25 alongside it.
 */
using System;
internal sealed class FileHeader5 : IBitSource
{
    private int leadingInt;
    private int fixedLength;
    public FileHeader5(byte[] data) : base(data)
    {
    }
    protected override void Parse()
    {
        // BitConverter reads in the machine's byte order and throws if the payload holds fewer
        // than four bytes.
        this.leadingInt = BitConverter.ToInt32(this.payload, 0);
        this.fixedLength = 0x19;
    }
    public int GetLeadingInt()
    {
        return this.leadingInt;
    }
    public int GetFixedLength()
    {
        return this.fixedLength;
    }
    public override byte[] Serialize()
    {
        byte[] buff = null;
        return buff;
    }
}
