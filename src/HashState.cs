/*
 * Derives two 64-bit check values from inputs drawn from a PadSource and keeps them alongside
 * those inputs for output. LoadFrom takes keyCRC and indexKeyCRC as the next two values and
 * indexCRC by ReadUInt64(0). It then computes aeBlockCrc and, after it, aeFooterCrc, which reads
 * aeBlockCrc, so that order must hold. Each derivation chains eight rotations, packs the results
 * into 64 bytes and runs Crc64 over them with a complemented seed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

sealed class HashState
{
    /// <summary>
    /// All five values are set only by LoadFrom and stay zero until it runs.
    /// </summary>
    private ulong keyCRC;
    private ulong indexKeyCRC;
    private ulong indexCRC;
    private ulong aeBlockCrc;
    private ulong aeFooterCrc;

    public HashState()
    {

    }

    public void LoadFrom(PadSource source)
    {
        keyCRC = source.NextUInt64();
        indexKeyCRC = source.NextUInt64();
        indexCRC = source.ReadUInt64(0);

        aeBlockCrc = AEBlockCRC();
        aeFooterCrc = AEFooterCRC();
    }

    /// <summary>
    /// Each step rotates one input by an amount taken from the previous result, alternating keyCRC
    /// and indexKeyCRC with self-rotations. As a result, every element depends on all earlier ones.
    /// </summary>
    private ulong AEBlockCRC()
    {
        ulong retValue;

        ulong[] crcArr = new ulong[8];

        crcArr[0] = RotateLeft(keyCRC, indexKeyCRC);
        crcArr[1] = RotateLeft(crcArr[0], crcArr[0]);
        crcArr[2] = RotateLeft(indexKeyCRC, crcArr[1]);
        crcArr[3] = RotateLeft(crcArr[2], crcArr[2]);
        crcArr[4] = RotateLeft(keyCRC, crcArr[3]);
        crcArr[5] = RotateLeft(crcArr[4], crcArr[4]);
        crcArr[6] = RotateLeft(indexKeyCRC, crcArr[5]);
        crcArr[7] = RotateLeft(crcArr[6], crcArr[6]);

        var lb = new List<byte>();

        lb.AddRange(BitConverter.GetBytes(crcArr[0]));
        lb.AddRange(BitConverter.GetBytes(crcArr[1]));
        lb.AddRange(BitConverter.GetBytes(crcArr[2]));
        lb.AddRange(BitConverter.GetBytes(crcArr[3]));
        lb.AddRange(BitConverter.GetBytes(crcArr[4]));
        lb.AddRange(BitConverter.GetBytes(crcArr[5]));
        lb.AddRange(BitConverter.GetBytes(crcArr[6]));
        lb.AddRange(BitConverter.GetBytes(crcArr[7]));


        var by = lb.ToArray();

        // The seed is the complement of indexKeyCRC, and the input is the eight values at 8 bytes
        // each in machine byte order.
        var crcC = new Crc64(by, (ulong)by.Length, ~indexKeyCRC);
        retValue = crcC.ComputeCrc();
        return retValue;
    }

    /// <summary>
    /// Has the same chain shape as AEBlockCRC but mixes aeBlockCrc into the odd steps. It therefore
    /// reads that field and must run after it is assigned.
    /// </summary>
    private ulong AEFooterCRC()
    {
        ulong retValue;

        ulong[] crcArr = new ulong[8];

        crcArr[0] = RotateLeft(keyCRC, indexKeyCRC);
        crcArr[1] = RotateLeft(aeBlockCrc, crcArr[0]);
        crcArr[2] = RotateLeft(indexKeyCRC, crcArr[1]);
        crcArr[3] = RotateLeft(aeBlockCrc, crcArr[2]);
        crcArr[4] = RotateLeft(keyCRC, crcArr[3]);
        crcArr[5] = RotateLeft(aeBlockCrc, crcArr[4]);
        crcArr[6] = RotateLeft(indexKeyCRC, crcArr[5]);
        crcArr[7] = RotateLeft(crcArr[6], crcArr[6]);

        var lb = new List<byte>();

        lb.AddRange(BitConverter.GetBytes(crcArr[0]));
        lb.AddRange(BitConverter.GetBytes(crcArr[1]));
        lb.AddRange(BitConverter.GetBytes(crcArr[2]));
        lb.AddRange(BitConverter.GetBytes(crcArr[3]));
        lb.AddRange(BitConverter.GetBytes(crcArr[4]));
        lb.AddRange(BitConverter.GetBytes(crcArr[5]));
        lb.AddRange(BitConverter.GetBytes(crcArr[6]));
        lb.AddRange(BitConverter.GetBytes(crcArr[7]));


        var by = lb.ToArray();

        // The seed here is the complement of keyCRC, unlike the ~indexKeyCRC seed in AEBlockCRC.
        var hasher = new Crc64(by, (ulong)by.Length, ~keyCRC);
        retValue = hasher.ComputeCrc();
        return retValue;
    }

    /// <summary>
    /// Uses only the low 5 bits of r, so the rotation is 0 to 31. Example: r = 35 gives re = 3, so
    /// v = 1 becomes 8. When re is 0, v is returned as is.
    /// </summary>
    public ulong RotateLeft(ulong v, ulong r)
    {
        int re = (int)(r & 31);
        if (re != 0)
        {
            v = (v << re) | (v >> (64 - re));
        }
        return v;
    }

    private ulong Flip(ulong v)
    {
        var by = BitConverter.GetBytes(v);
        Array.Reverse(by);
        var retVal = BitConverter.ToUInt64(by, 0);
        return retVal;
    }

    /// <summary>
    /// Emits 40 bytes in the order aeBlockCrc, aeFooterCrc, keyCRC, indexKeyCRC, indexCRC, each in
    /// machine byte order.
    /// </summary>
    public byte[] ToBytes()
    {
        var lb = new List<byte>();

        var by = BitConverter.GetBytes(aeBlockCrc);
        lb.AddRange(by);
        by = BitConverter.GetBytes(aeFooterCrc);
        lb.AddRange(by);
        by = BitConverter.GetBytes(keyCRC);
        lb.AddRange(by);
        by = BitConverter.GetBytes(indexKeyCRC);
        lb.AddRange(by);
        by = BitConverter.GetBytes(indexCRC);
        lb.AddRange(by);

        return lb.ToArray();
    }

}
