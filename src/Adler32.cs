/*
 * Computes a seeded 32-bit checksum from two running sums over the first len bytes of a buffer.
 * The constructor only stores the buffer, length and seed. ComputeAdler32 derives both starting
 * sums from the seed and length, adds bytes in blocks of at most 5552, reduces both sums modulo
 * 65521 after each block, and packs sumB above sumA. GetChecksum returns the last computed value,
 * which is zero before any computation.
 */
using System;

sealed class Adler32
{
    private byte[] pSrc;
    private int length;
    private ulong initialState;
    private uint checksum;

    public Adler32(byte[] src, int len, ulong state)
    {
        pSrc = src;
        length = len;
        initialState = state;
    }

    public uint GetChecksum()
    {
        return checksum;
    }

    /// <summary>
    /// The length field is counted down to zero here, so a second call sees no bytes and returns
    /// only the seeded starting value. len must not exceed the buffer size, or indexing pSrc
    /// throws.
    /// </summary>
    public uint ComputeAdler32()
    {
        int pIndex = 0;
        int blockLength, nLength, remainder;
        // Example: seed 0 and length 1 give state 2745024, so sumA = 58048 and sumB = 41. One byte
        // of 10 then yields sumA 58058 and sumB 58099.
        ulong state = (initialState + (ulong)length) * 214013 + 2531011;
        uint sumA = (uint)(state & 0xFFFF);
        uint sumB = (uint)((state >> 16) & 0xFFFF);
        while (length != 0)
        {
            blockLength = Math.Min(5552, length);
            length -= blockLength;

            nLength = blockLength >> 3;
            // Each 8-byte group is summed at offsets 6,7,4,5,2,3,0,1, not front to back.
            // Reordering these calls changes sumB and so the checksum.
            for (int i = 0; i < nLength; i++)
            {
                AddPair(pIndex + 6, ref sumA, ref sumB);
                AddPair(pIndex + 4, ref sumA, ref sumB);
                AddPair(pIndex + 2, ref sumA, ref sumB);
                AddPair(pIndex, ref sumA, ref sumB);
                pIndex += 8;
            }

            remainder = blockLength & 7;
            if (remainder > 0)
            {
                // Tail bytes keep the same pair shuffling. For example, 5 leftover bytes are
                // summed at offsets 2,3,0,1,4.
                switch (remainder)
                {
                    case 1:
                        AddByte(pIndex, ref sumA, ref sumB);
                        break;
                    case 2:
                        AddPair(pIndex, ref sumA, ref sumB);
                        break;
                    case 3:
                        AddPair(pIndex, ref sumA, ref sumB);
                        AddByte(pIndex + 2, ref sumA, ref sumB);
                        break;
                    case 4:
                        AddPair(pIndex + 2, ref sumA, ref sumB);
                        AddPair(pIndex, ref sumA, ref sumB);
                        break;
                    case 5:
                        AddPair(pIndex + 2, ref sumA, ref sumB);
                        AddPair(pIndex, ref sumA, ref sumB);
                        AddByte(pIndex + 4, ref sumA, ref sumB);
                        break;
                    case 6:
                        AddPair(pIndex + 2, ref sumA, ref sumB);
                        AddPair(pIndex, ref sumA, ref sumB);
                        AddPair(pIndex + 4, ref sumA, ref sumB);
                        break;
                    case 7:
                        AddPair(pIndex + 2, ref sumA, ref sumB);
                        AddPair(pIndex, ref sumA, ref sumB);
                        AddPair(pIndex + 4, ref sumA, ref sumB);
                        AddByte(pIndex + 6, ref sumA, ref sumB);
                        break;
                }
                pIndex += remainder;
            }

            sumA %= 65521;
            sumB %= 65521;
        }

        checksum = (sumB << 16) | (sumA & 0xFFFF);
        return checksum;
    }

    private void AddPair(int index, ref uint sumA, ref uint sumB)
    {
        AddByte(index, ref sumA, ref sumB);
        AddByte(index + 1, ref sumA, ref sumB);
    }

    private void AddByte(int index, ref uint sumA, ref uint sumB)
    {
        sumA = sumA + pSrc[index];
        sumB = sumB + sumA;
    }
}
