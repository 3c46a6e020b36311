/*
 * Implements a byte-oriented LZ77 codec. Compress turns a byte array into a token stream of
 * literal runs and back-references, and Decompress rebuilds a buffer of known length from that
 * stream. Both directions share the fields input, position, length, offset and opcode, so one
 * instance cannot run two operations at once. Compress finds matches through a hash table of
 * 4-slot buckets keyed on three bytes, writes tokens with WriteLiteralLength and WriteMatch, and
 * stores literal bytes in a permuted order through the Emit helpers. Decompress reads tokens with
 * ReadLiteralLength and ReadMatch and undoes that permutation with the Copy helpers.
 */
using PelvoLix.Zaldezo.Exceptions;
using System;
using System.Collections.Generic;

internal sealed class LzCodec
{
    /// <summary>
    /// 0x80000 entries form 0x20000 buckets of 4 input positions each, newest first, with -1
    /// marking an empty slot.
    /// </summary>
    private int[] hashTable;
    private byte[] input;
    private int position;
    private int inputLength;
    private int offset;
    /// <summary>
    /// Holds the current literal-run or match length in both directions; Decompress uses 0 to mean
    /// a run length still has to be read from a token.
    /// </summary>
    private int length;
    private byte[] output;
    /// <summary>
    /// Holds the last token byte read or parsed. After a match, its low 3 bits carry the count of
    /// short literals that follow.
    /// </summary>
    private byte opcode;
    private int literalCount;
    /// <summary>
    /// Output of Compress, grown by Add for tokens and written by index for reserved literal bytes.
    /// </summary>
    private List<byte> compressed;

    /// <summary>
    /// Alternates literal runs and matches until sourceLength bytes are consumed. Every length and
    /// offset is checked against the output size and the input bounds before copying, and a bad
    /// value throws FileCorruptException. outputLength must be the decompressed size, because the
    /// output array is allocated at exactly that size.
    /// </summary>
    public byte[] Decompress(byte[] source, int sourceLength, int outputLength)
    {
        this.input = source;
        this.inputLength = sourceLength;
        this.position = 0;
        this.output = new byte[outputLength];
        int num;
        int num2;
        int num3 = 0;
        num = outputLength;
        num2 = sourceLength;
        this.offset = 0;
        this.length = 0;
        this.opcode = this.input[this.position++];
        // A first byte in 0x20..0x2F is the 4-byte header Compress writes for a leading run of 1
        // to 7 literals, and the low 3 bits of its fourth byte give that count. Any other first
        // byte is a long-run token handled inside the loop.
        if ((this.opcode & 240) == 0x20)
        {
            this.position += 3;
            this.length = this.input[this.position - 1];
            this.length &= 7;
            if (this.length == 0)
            {
                throw new FileCorruptException(StringLookup.GetString(-704705493));
            }
        }
        while (this.position < num2)
        {
            if (this.length == 0)
            {
                // A zero length means opcode is a long-run token. The run is opcode + 8, extended
                // by ReadLiteralLength.
                this.length = this.opcode;
                this.ReadLiteralLength();
            }
            if ((this.length < 0) || ((num3 + this.length) > num) || (this.length > (num2 - this.position)) || ((this.position + this.length) > this.input.Length))
            {
                throw new FileCorruptException(StringLookup.GetString(-704705532));
            }
            // Literal bytes are stored permuted, so CopyLiterals is needed instead of a straight
            // copy to restore their order.
            this.CopyLiterals(num3, this.position, this.length);
            num3 += this.length;
            this.position += this.length;
            this.length = 0;
            if (this.position < num2)
            {
                this.opcode = this.input[this.position++];
                this.ReadMatch();
                while (true)
                {
                    // offset must lie between 1 and the number of bytes already written, since a
                    // match can only refer back into output.
                    if ((this.length < 0) || ((num3 + this.length) > num) || (this.offset <= 0) || (this.offset > num3))
                    {
                        throw new FileCorruptException(StringLookup.GetString(-704705055));
                    }
                    this.CopyMatch(num3, this.length, this.offset);
                    num3 += this.length;
                    // Every match token ends with a byte whose low 3 bits count the literals (0 to
                    // 7) that follow it. A non-zero count sends control back to the outer loop to
                    // copy them.
                    this.length = this.opcode & 7;
                    if ((this.length != 0) || (this.position >= num2))
                    {
                        break;
                    }
                    this.opcode = this.input[this.position++];
                    // After a match, a byte with high nibble 0 is a long literal-run header, so
                    // the match chain ends and the outer loop reads the run.
                    if ((this.opcode >> 4) == 0)
                    {
                        break;
                    }
                    // High nibble 15 marks a 19-to-50 length match written directly after another
                    // match. Masking it to 0x0? gives the ordinary nibble-0 match token, which
                    // cannot appear here because 0x0? would mean a literal run.
                    if ((this.opcode >> 4) == 15)
                    {
                        this.opcode = (byte) (this.opcode & 15);
                    }
                    this.ReadMatch();
                }
            }
        }
        return this.output;
    }

    /// <summary>
    /// The run length is token + 8, so tokens 0 to 14 give 8 to 22 literals. Token 15 (sum 23) adds
    /// the next byte, and if that byte is 255 it keeps adding little-endian 16-bit values until one
    /// differs from 0xFFFF. Bytes 15, 7 give 30; bytes 15, 255, 0x10, 0x00 give 23 + 255 + 16 =
    /// 294.
    /// </summary>
    private void ReadLiteralLength()
    {
        this.length += 8;
        if (this.length == 0x17)
        {
            int num;
            int num2;
            int num3;
            num3 = this.input[this.position++];
            this.length += num3;
            if (num3 == 0xff)
            {
                do
                {
                    num = this.input[this.position++];
                    num |= (ushort) (this.input[this.position++] << 8);
                    this.length += (ushort) num;
                    num2 = num;
                }
                while (num2 == 0xffff);
            }
        }
    }

    /// <summary>
    /// Inverse of EmitLiterals. Each 32-byte chunk is stored with its four 8-byte groups in reverse
    /// order, and the 1-to-31-byte tail has its own arrangement for each length, so every case
    /// reads the pieces from where EmitLiterals placed them.
    /// </summary>
    private void CopyLiterals(int target, int source, int count)
    {
        // A 40-byte run, for instance, is handled as one 32-byte chunk and then case 8 for the
        // last eight bytes.
        while (count >= 0x20)
        {
            this.CopyFour(target, source + 0x18);
            this.CopyFour(target + 4, source + 0x1c);
            this.CopyFour(target + 8, source + 0x10);
            this.CopyFour(target + 12, source + 20);
            this.CopyFour(target + 0x10, source + 8);
            this.CopyFour(target + 20, source + 12);
            this.CopyFour(target + 20, source + 12);
            this.CopyFour(target + 0x18, source);
            this.CopyFour(target + 0x1c, source + 4);
            source += 0x20;
            target += 0x20;
            count -= 0x20;
        }
        // A count of 0, left over when the run is a multiple of 32, matches no case and copies
        // nothing.
        switch (count)
        {
            case 1:
                this.CopyByte(target, source);
                return;

            case 2:
                this.CopyTwoReversed(target, source);
                return;

            case 3:
                this.CopyThreeReversed(target, source);
                return;

            case 4:
                this.CopyFour(target, source);
                return;

            case 5:
                this.CopyByte(target, source + 4);
                this.CopyFour(target + 1, source);
                return;

            case 6:
                this.CopyByte(target, source + 5);
                this.CopyFour(target + 1, source + 1);
                this.CopyByte(target + 5, source);
                return;

            case 7:
                this.CopyTwoReversed(target, source + 5);
                this.CopyFour(target + 2, source + 1);
                this.CopyByte(target + 6, source);
                return;

            case 8:
                this.CopyEight(target, source);
                return;

            case 9:
                this.CopyByte(target, source + 8);
                this.CopyEight(target + 1, source);
                return;

            case 10:
                this.CopyByte(target, source + 9);
                this.CopyEight(target + 1, source + 1);
                this.CopyByte(target + 9, source);
                return;

            case 11:
                this.CopyTwoReversed(target, source + 9);
                this.CopyEight(target + 2, source + 1);
                this.CopyByte(target + 10, source);
                return;

            case 12:
                this.CopyFour(target, source + 8);
                this.CopyEight(target + 4, source);
                return;

            case 13:
                this.CopyByte(target, source + 12);
                this.CopyFour(target + 1, source + 8);
                this.CopyEight(target + 5, source);
                return;

            case 14:
                this.CopyByte(target, source + 13);
                this.CopyFour(target + 1, source + 9);
                this.CopyEight(target + 5, source + 1);
                this.CopyByte(target + 13, source);
                return;

            case 15:
                this.CopyTwoReversed(target, source + 13);
                this.CopyFour(target + 2, source + 9);
                this.CopyEight(target + 6, source + 1);
                this.CopyByte(target + 14, source);
                return;

            case 16:
                this.CopySixteenSwapped(target, source);
                return;

            case 0x11:
                this.CopyEight(target, source + 9);
                this.CopyByte(target + 8, source + 8);
                this.CopyEight(target + 9, source);
                return;

            case 0x12:
                this.CopyByte(target, source + 0x11);
                this.CopySixteenSwapped(target + 1, source + 1);
                this.CopyByte(target + 0x11, source);
                return;

            case 0x13:
                this.CopyThreeReversed(target, source + 0x10);
                this.CopySixteenSwapped(target + 3, source);
                return;

            case 20:
                this.CopyFour(target, source + 0x10);
                this.CopyEight(target + 4, source + 8);
                this.CopyEight(target + 12, source);
                return;

            case 0x15:
                this.CopyByte(target, source + 20);
                this.CopyFour(target + 1, source + 0x10);
                this.CopyEight(target + 5, source + 8);
                this.CopyEight(target + 13, source);
                return;

            case 0x16:
                this.CopyTwoReversed(target, source + 20);
                this.CopyFour(target + 2, source + 0x10);
                this.CopyEight(target + 6, source + 8);
                this.CopyEight(target + 14, source);
                return;

            case 0x17:
                this.CopyThreeReversed(target, source + 20);
                this.CopyFour(target + 3, source + 0x10);
                this.CopyEight(target + 7, source + 8);
                this.CopyEight(target + 15, source);
                return;

            case 0x18:
                this.CopyEight(target, source + 0x10);
                this.CopySixteenSwapped(target + 8, source);
                return;

            case 0x19:
                this.CopyEight(target, source + 0x11);
                this.CopyByte(target + 8, source + 0x10);
                this.CopySixteenSwapped(target + 9, source);
                return;

            case 0x1a:
                this.CopyByte(target, source + 0x19);
                this.CopyEight(target + 1, source + 0x11);
                this.CopyByte(target + 9, source + 0x10);
                this.CopySixteenSwapped(target + 10, source);
                return;

            case 0x1b:
                this.CopyTwoReversed(target, source + 0x19);
                this.CopyEight(target + 2, source + 0x11);
                this.CopyByte(target + 10, source + 0x10);
                this.CopySixteenSwapped(target + 11, source);
                return;

            case 0x1c:
                this.CopyFour(target, source + 0x18);
                this.CopyEight(target + 4, source + 0x10);
                this.CopyEight(target + 12, source + 8);
                this.CopyEight(target + 20, source);
                return;

            case 0x1d:
                this.CopyByte(target, source + 0x1c);
                this.CopyFour(target + 1, source + 0x18);
                this.CopyEight(target + 5, source + 0x10);
                this.CopyEight(target + 13, source + 8);
                this.CopyEight(target + 0x15, source);
                return;

            case 30:
                this.CopyTwoReversed(target, source + 0x1c);
                this.CopyFour(target + 2, source + 0x18);
                this.CopyEight(target + 6, source + 0x10);
                this.CopyEight(target + 14, source + 8);
                this.CopyEight(target + 0x16, source);
                return;

            case 0x1f:
                this.CopyByte(target, source + 30);
                this.CopyFour(target + 1, source + 0x1a);
                this.CopyEight(target + 5, source + 0x12);
                this.CopyEight(target + 13, source + 10);
                this.CopyEight(target + 0x15, source + 2);
                this.CopyTwoReversed(target + 0x1d, source);
                return;
        }
    }

    /// <summary>
    /// Decodes one match from opcode and the bytes after it, setting length and offset. It leaves
    /// opcode holding the token's last byte, so Decompress can read the trailing literal count. The
    /// high nibble picks the form: 0 for lengths 19 to 50 with offsets up to 0x1000, 1 for lengths
    /// up to 18 with offsets up to 0x2000, 2 for 16-bit offsets, and 3 to 15 for the two-byte short
    /// form.
    /// </summary>
    private void ReadMatch()
    {
        int num;
        int num2 = this.opcode >> 4;
        // need is the number of bytes after the opcode that the chosen form reads, so a truncated
        // stream is reported before any read.
        int need = (num2 == 2) ? (((this.opcode & 8) != 0) ? 4 : 3) : ((num2 < 2) ? 2 : 1);
        if (((this.position + need) > this.inputLength) || ((this.position + need) > this.input.Length))
        {
            throw new FileCorruptException(StringLookup.GetString(-704705055));
        }
        if (num2 == 0)
        {
            // Bytes 0x02, 0x10, 0x88 give length 2 + 19 + 16 = 37 and offset (0x08 * 32) + 0x10 +
            // 1 = 273.
            this.length = (this.opcode & 15) + 0x13;
            this.offset = this.input[this.position++];
            this.opcode = this.input[this.position++];
            this.length += (this.opcode >> 3) & 0x10;
            num = ((0x20 * (this.opcode & 120)) + this.offset) + 1;
            this.offset = num;
        }
        else if (num2 == 1)
        {
            this.length = (this.opcode & 15) + 3;
            this.offset = this.input[this.position++];
            this.opcode = this.input[this.position++];
            // offset - 1 has 13 bits: the low 8 come from the first byte and bits 8 to 12 from the
            // top 5 bits of the second byte.
            this.offset += (((this.opcode & 248) * 0x20) + 1);
        }
        else if (num2 == 2)
        {
            this.offset = this.input[this.position++];
            // This form stores the offset itself as 16-bit little-endian; only the long variant
            // with bit 3 set stores offset - 1.
            this.offset |= (ushort) (this.input[this.position++] << 8);
            this.length = this.opcode & 7;
            if ((this.opcode & 8) != 0)
            {
                this.offset++;
                this.length += 8 * this.input[this.position++];
                this.opcode = this.input[this.position++];
                // For lengths above 255, length - 256 is spread over the token's low 3 bits, the
                // next byte (bits 3 to 10) and the top 5 bits of the last byte (bits 11 to 15).
                num = (((this.opcode & 248) << 8) + this.length) + 0x100;
                this.length = num;
            }
            else
            {
                this.opcode = this.input[this.position++];
                // The low 3 bits of the length come from the token, and bits 3 to 7 come from the
                // last byte.
                this.length += this.opcode & 248;
            }
        }
        else
        {
            // The length is the high nibble (3 to 15), and offset - 1 has 9 bits: the low 4 sit in
            // the token and the rest come from the next byte. Bytes 0x53, 0x08 give length 5 and
            // offset 3 + 16 + 1 = 20.
            this.length = this.opcode >> 4;
            this.offset = this.opcode & 15;
            this.opcode = this.input[this.position++];
            num = this.offset + ((2 * (this.opcode & 248)) + 1);
            this.offset = num;
        }
    }

    /// <summary>
    /// When count &lt; distance, the source range ends before target, so Array.Copy is used.
    /// Otherwise bytes are copied forward one at a time so freshly written bytes are read again and
    /// the pattern repeats; distance 1 and count 5 repeat the last byte five times.
    /// </summary>
    private void CopyMatch(int target, int count, int distance)
    {
        int num;
        int num2 = target - distance;
        if (count < distance)
        {
            Array.Copy(this.output, num2, this.output, target, count);
        }
        else
        {
            while (true)
            {
                num = count--;
                if (num == 0)
                {
                    return;
                }
                this.output[target++] = this.output[num2++];
            }
        }
    }

    private void CopyByte(int target, int source)
    {
        this.output[target] = this.input[source];
    }

    /// <summary>
    /// The reversed and swapped helpers each pair with the Emit helper of the same shape, so
    /// running one after the other restores the original byte order.
    /// </summary>
    private void CopyTwoReversed(int target, int source)
    {
        this.output[target] = this.input[source + 1];
        this.output[target + 1] = this.input[source];
    }

    private void CopyThreeReversed(int target, int source)
    {
        this.output[target] = this.input[source + 2];
        this.output[target + 1] = this.input[source + 1];
        this.output[target + 2] = this.input[source];
    }

    private void CopyFour(int target, int source)
    {
        this.output[target] = this.input[source];
        this.output[target + 1] = this.input[source + 1];
        this.output[target + 2] = this.input[source + 2];
        this.output[target + 3] = this.input[source + 3];
    }

    private void CopyEight(int target, int source)
    {
        this.CopyFour(target, source);
        this.CopyFour(target + 4, source + 4);
    }

    private void CopySixteenSwapped(int target, int source)
    {
        this.CopyEight(target, source + 8);
        this.CopyEight(target + 8, source);
    }

    /// <summary>
    /// Makes one greedy pass: at each position with at least 3 bytes left, FindMatch looks for a
    /// back-reference. On a hit, pending literals are flushed ahead of the match, and the position
    /// jumps past the match without hashing the bytes inside it. The method returns the list this
    /// instance holds, and empty input gives an empty list.
    /// </summary>
    public List<byte> Compress(byte[] source, int sourceLength)
    {
        int num;
        int num2;
        int num3;
        this.input = source;
        this.position = 0;
        this.compressed = new List<byte>();
        this.inputLength = sourceLength;
        this.hashTable = new int[0x80000];
        for (num3 = 0; num3 < 0x80000; num3++)
        {
            this.hashTable[num3] = -1;
        }
        // Position 0 is entered in the table and counted as a literal before the loop, so the
        // stream always starts with a literal run. Inputs shorter than 3 bytes use bucket 0.
        num2 = (this.inputLength >= 3) ? this.ComputeHash() : 0;
        this.hashTable[num2] = this.position++;
        this.literalCount = 1;
        while (this.position <= (this.inputLength - 3))
        {
            if (this.FindMatch())
            {
                if (this.literalCount != 0)
                {
                    this.WriteLiteralLength();
                    num = this.compressed.Count;
                    num3 = this.literalCount;
                    // Space for the literals is reserved with zeros first, because EmitLiterals
                    // writes by index in permuted order.
                    this.AppendZeros(num3);
                    num2 = this.position - num3;
                    this.EmitLiterals(num, num2, num3);
                }
                this.WriteMatch();
                this.position += this.length;
                this.literalCount = 0;
            }
            else
            {
                this.position++;
                this.literalCount++;
            }
        }
        // Matches never run past the input, so at most two bytes remain here, and they join the
        // pending run. For empty input, literalCount becomes 1 + (0 - 1) = 0 and nothing is
        // written.
        this.literalCount += this.inputLength - this.position;
        if (this.literalCount != 0)
        {
            this.WriteLiteralLength();
            num = this.compressed.Count;
            num3 = this.literalCount;
            this.AppendZeros(num3);
            num2 = this.inputLength - num3;
            this.EmitLiterals(num, num2, num3);
        }
        return this.compressed;
    }

    /// <summary>
    /// Packs the three bytes at position little-endian, keeps the low 17 bits (the first two bytes
    /// and the low bit of the third) and multiplies by 4 to get a bucket's first slot. Different
    /// triples can share a bucket, so TryMatch compares the bytes again.
    /// </summary>
    private int ComputeHash()
    {
        int num;
        int num2;
        int num3;
        num = this.input[this.position + 2];
        num = num << 0x10;
        num2 = this.input[this.position + 1];
        num2 = num2 << 8;
        num3 = this.input[this.position];
        int num4 = ((num | num2) | num3) & 0x1ffff;
        return (num4 * 4);
    }

    private void AppendZeros(int count)
    {
        for (int i = 0; i < count; i++)
        {
            this.compressed.Add(0);
        }
    }

    /// <summary>
    /// Scans the bucket's slots in order until it reaches an empty slot or a match longer than 15
    /// bytes, keeping the longest match found in length and offset. It then records the current
    /// position. If a match was found or the bucket was full, the entries shift down a slot,
    /// dropping the oldest, and position goes first; otherwise position fills the empty slot where
    /// the scan stopped.
    /// </summary>
    private bool FindMatch()
    {
        int num;
        this.length = 0;
        this.offset = 0;
        int num2 = this.ComputeHash();
        int num3 = 0;
        while (num3 < 4)
        {
            num = this.hashTable[num2 + num3];
            if ((num == -1) || this.TryMatch(num))
            {
                break;
            }
            num3++;
        }
        if ((this.length != 0) || (num3 >= 4))
        {
            num = this.hashTable[num2 + 2];
            this.hashTable[num2 + 3] = num;
            num = this.hashTable[num2 + 1];
            this.hashTable[num2 + 2] = num;
            num = this.hashTable[num2];
            this.hashTable[num2 + 1] = num;
            this.hashTable[num2] = this.position;
        }
        else
        {
            this.hashTable[num2 + num3] = this.position;
        }
        return (this.length != 0);
    }

    /// <summary>
    /// Accepts a candidate only if its first three bytes equal those at position. A candidate more
    /// than 0x2000 bytes back also needs an equal fourth byte, and one more than 0xFFFF back is
    /// rejected. The match is extended up to 0x100FF bytes, the most the long 0x28 token can hold
    /// as length - 256 in 16 bits, or to the end of input.
    /// </summary>
    private bool TryMatch(int candidate)
    {
        bool flag = false;
        if ((((this.input[candidate + 2] != this.input[this.position + 2]) || (this.input[candidate] != this.input[this.position])) || (this.input[candidate + 1] != this.input[this.position + 1])) == false)
        {
            int num;
            int num2;
            int num3;
            num = this.position - candidate;
            if ((num < 0x2001) || (((this.position + 3) < this.inputLength) && (this.input[candidate + 3] == this.input[this.position + 3])))
            {
                if (num <= 0xffff)
                {
                    num3 = this.position + 3;
                    if (this.inputLength >= (this.position + 0x100ff))
                    {
                        num2 = this.position + 0x100ff;
                    }
                    else
                    {
                        num2 = this.inputLength;
                    }
                    // input[num3 - num] is the candidate byte at the same distance, so a match may
                    // run into the bytes it is copying, which CopyMatch's forward copy reproduces.
                    while ((num3 < num2) && (this.input[num3] == this.input[num3 - num]))
                    {
                        num3++;
                    }
                    num = num3 - this.position;
                    if (num > this.length)
                    {
                        this.length = num;
                        this.offset = this.position - candidate;
                        // Returning true for a new best longer than 15 ends FindMatch's scan
                        // early; shorter matches let it try the remaining slots.
                        flag = this.length > 15;
                    }
                }
            }
        }
        return flag;
    }

    /// <summary>
    /// Mirrors ReadLiteralLength for runs over 7. Counts 8 to 22 are one byte (count - 8), 23 to
    /// 277 are 15 then count - 23, and larger runs are 15, 255, one 0xFF 0xFF pair per whole
    /// 0xFFFF, then the remainder as 16-bit little-endian. A run of 30 writes 15, 7.
    /// </summary>
    private void WriteLiteralLength()
    {
        if (this.literalCount > 7)
        {
            int num2;
            uint num;
            if (this.literalCount <= 0x16)
            {
                this.compressed.Add((byte) (this.literalCount - 8));
                return;
            }
            if (this.literalCount < 278)
            {
                this.compressed.Add(15);
                this.compressed.Add((byte) (this.literalCount - 0x17));
                return;
            }
            this.compressed.Add(15);
            this.compressed.Add(0xff);
            for (num2 = this.literalCount - 0x116; num2 >= 0xffff; num2 -= 0xffff)
            {
                this.compressed.Add(0xff);
                this.compressed.Add(0xff);
            }
            num = (uint) num2;
            num = num & 0xff;
            this.compressed.Add((byte) num);
            num = (uint) num2;
            num = num & 0xff00;
            num = num >> 8;
            this.compressed.Add((byte) num);
        }
        else
        {
            // Runs of 1 to 7 are ORed into the low 3 bits of the last byte written, which is the
            // end of the previous match token. At the very start there is no such token, so the
            // 0x20 header that Decompress checks for is written first.
            if (this.compressed.Count == 0)
            {
                this.compressed.Add(0x20);
                this.compressed.Add(0);
                this.compressed.Add(0);
                this.compressed.Add(0);
            }
            byte num3 = this.compressed[this.compressed.Count - 1];
            byte num4 = (byte) (this.literalCount & 0xff);
            num3 = (byte) (num3 | num4);
            this.compressed[this.compressed.Count - 1] = num3;
        }
    }

    /// <summary>
    /// Copies count bytes from input at source into the reserved bytes at target. The layout is the
    /// one CopyLiterals reverses: 32-byte chunks with their 8-byte groups reversed, then a tail
    /// arranged for its length.
    /// </summary>
    private void EmitLiterals(int target, int source, int count)
    {
        while (count >= 0x20)
        {
            this.EmitFour(target + 0x18, source);
            this.EmitFour(target + 0x1c, source + 4);
            this.EmitFour(target + 0x10, source + 8);
            this.EmitFour(target + 20, source + 12);
            this.EmitFour(target + 8, source + 0x10);
            this.EmitFour(target + 12, source + 20);
            this.EmitFour(target + 12, source + 20);
            this.EmitFour(target, source + 0x18);
            this.EmitFour(target + 4, source + 0x1c);
            source += 0x20;
            target += 0x20;
            count -= 0x20;
        }
        switch (count)
        {
            case 1:
                this.EmitByte(target, source);
                return;

            case 2:
                this.EmitTwoReversed(target, source);
                return;

            case 3:
                this.EmitThreeReversed(target, source);
                return;

            case 4:
                this.EmitFour(target, source);
                return;

            case 5:
                this.EmitByte(target + 4, source);
                this.EmitFour(target, source + 1);
                return;

            case 6:
                this.EmitByte(target + 5, source);
                this.EmitFour(target + 1, source + 1);
                this.EmitByte(target, source + 5);
                return;

            case 7:
                this.EmitTwoReversed(target + 5, source);
                this.EmitFour(target + 1, source + 2);
                this.EmitByte(target, source + 6);
                return;

            case 8:
                this.EmitEight(target, source);
                return;

            case 9:
                this.EmitByte(target + 8, source);
                this.EmitEight(target, source + 1);
                return;

            case 10:
                this.EmitByte(target + 9, source);
                this.EmitEight(target + 1, source + 1);
                this.EmitByte(target, source + 9);
                return;

            case 11:
                this.EmitTwoReversed(target + 9, source);
                this.EmitEight(target + 1, source + 2);
                this.EmitByte(target, source + 10);
                return;

            case 12:
                this.EmitFour(target + 8, source);
                this.EmitEight(target, source + 4);
                return;

            case 13:
                this.EmitByte(target + 12, source);
                this.EmitFour(target + 8, source + 1);
                this.EmitEight(target, source + 5);
                return;

            case 14:
                this.EmitByte(target + 13, source);
                this.EmitFour(target + 9, source + 1);
                this.EmitEight(target + 1, source + 5);
                this.EmitByte(target, source + 13);
                return;

            case 15:
                this.EmitTwoReversed(target + 13, source);
                this.EmitFour(target + 9, source + 2);
                this.EmitEight(target + 1, source + 6);
                this.EmitByte(target, source + 14);
                return;

            case 16:
                this.EmitSixteenSwapped(target, source);
                return;

            case 0x11:
                this.EmitEight(target + 9, source);
                this.EmitByte(target + 8, source + 8);
                this.EmitEight(target, source + 9);
                return;

            case 0x12:
                this.EmitByte(target + 0x11, source);
                this.EmitSixteenSwapped(target + 1, source + 1);
                this.EmitByte(target, source + 0x11);
                return;

            case 0x13:
                this.EmitThreeReversed(target + 0x10, source);
                this.EmitSixteenSwapped(target, source + 3);
                return;

            case 20:
                this.EmitFour(target + 0x10, source);
                this.EmitEight(target + 8, source + 4);
                this.EmitEight(target, source + 12);
                return;

            case 0x15:
                this.EmitByte(target + 20, source);
                this.EmitFour(target + 0x10, source + 1);
                this.EmitEight(target + 8, source + 5);
                this.EmitEight(target, source + 13);
                return;

            case 0x16:
                this.EmitTwoReversed(target + 20, source);
                this.EmitFour(target + 0x10, source + 2);
                this.EmitEight(target + 8, source + 6);
                this.EmitEight(target, source + 14);
                return;

            case 0x17:
                this.EmitThreeReversed(target + 20, source);
                this.EmitFour(target + 0x10, source + 3);
                this.EmitEight(target + 8, source + 7);
                this.EmitEight(target, source + 15);
                return;

            case 0x18:
                this.EmitEight(target + 0x10, source);
                this.EmitSixteenSwapped(target, source + 8);
                return;

            case 0x19:
                this.EmitEight(target + 0x11, source);
                this.EmitByte(target + 0x10, source + 8);
                this.EmitSixteenSwapped(target, source + 9);
                return;

            case 0x1a:
                this.EmitByte(target + 0x19, source);
                this.EmitEight(target + 0x11, source + 1);
                this.EmitByte(target + 0x10, source + 9);
                this.EmitSixteenSwapped(target, source + 10);
                return;

            case 0x1b:
                this.EmitTwoReversed(target + 0x19, source);
                this.EmitEight(target + 0x11, source + 2);
                this.EmitByte(target + 0x10, source + 10);
                this.EmitSixteenSwapped(target, source + 11);
                return;

            case 0x1c:
                this.EmitFour(target + 0x18, source);
                this.EmitEight(target + 0x10, source + 4);
                this.EmitEight(target + 8, source + 12);
                this.EmitEight(target, source + 20);
                return;

            case 0x1d:
                this.EmitByte(target + 0x1c, source);
                this.EmitFour(target + 0x18, source + 1);
                this.EmitEight(target + 0x10, source + 5);
                this.EmitEight(target + 8, source + 13);
                this.EmitEight(target, source + 0x15);
                return;

            case 30:
                this.EmitTwoReversed(target + 0x1c, source);
                this.EmitFour(target + 0x18, source + 2);
                this.EmitEight(target + 0x10, source + 6);
                this.EmitEight(target + 8, source + 14);
                this.EmitEight(target, source + 0x16);
                return;

            case 0x1f:
                this.EmitByte(target + 30, source);
                this.EmitFour(target + 0x1a, source + 1);
                this.EmitEight(target + 0x12, source + 5);
                this.EmitEight(target + 10, source + 13);
                this.EmitEight(target + 2, source + 0x15);
                this.EmitTwoReversed(target, source + 0x1d);
                return;
        }
    }

    private void EmitByte(int target, int source)
    {
        this.compressed[target] = this.input[source];
    }

    private void EmitTwoReversed(int target, int source)
    {
        this.compressed[target] = this.input[source + 1];
        this.compressed[target + 1] = this.input[source];
    }

    private void EmitThreeReversed(int target, int source)
    {
        this.compressed[target] = this.input[source + 2];
        this.compressed[target + 1] = this.input[source + 1];
        this.compressed[target + 2] = this.input[source];
    }

    private void EmitFour(int target, int source)
    {
        this.compressed[target] = this.input[source];
        this.compressed[target + 1] = this.input[source + 1];
        this.compressed[target + 2] = this.input[source + 2];
        this.compressed[target + 3] = this.input[source + 3];
    }

    private void EmitEight(int target, int source)
    {
        this.EmitFour(target, source);
        this.EmitFour(target + 4, source + 4);
    }

    private void EmitSixteenSwapped(int target, int source)
    {
        this.EmitEight(target, source + 8);
        this.EmitEight(target + 8, source);
    }

    /// <summary>
    /// Chooses the smallest token form that fits the length and offset, and every form leaves the
    /// low 3 bits of its last byte clear for a following short literal count. The short 2-byte form
    /// takes offsets up to 0x200; the nibble-1 form takes lengths up to 18 with offsets up to
    /// 0x2000; the nibble-0 form takes lengths 19 to 50 with offsets up to 0x1000; the rest use the
    /// 4-byte 0x20 form, or the 5-byte 0x28 form above 255.
    /// </summary>
    private void WriteMatch()
    {
        byte num;
        // Length 15 directly after another match would give a 0xF? token, which Decompress reads
        // as the nibble-0 form, so that case is accepted only after literals.
        if ((this.length < 15) || ((this.length == 15) && (this.literalCount != 0)))
        {
            if (this.offset < 0x201)
            {
                // For length 5 and offset 20, offset - 1 = 19 gives a first byte of 0x53 and a
                // second byte of (19 >> 1) & 0xF8 = 8.
                num = (byte) ((this.offset - 1) & 15);
                num = (byte) (num | (16 * (this.length & 0xff)));
                this.compressed.Add(num);
                num = (byte) (((this.offset - 1) >> 1) & 0xf8);
                this.compressed.Add(num);
                return;
            }
        }
        if ((this.length > 18) || (this.offset >= 0x2001))
        {
            byte num2;
            if ((this.length > 50) || (this.offset >= 0x1001))
            {
                uint num3;
                if (this.length > 0xff)
                {
                    // 0x28 sets bit 3, the flag ReadMatch uses for the long variant; this variant
                    // stores offset - 1 and length - 256.
                    num = (byte) ((this.length & 7) | 0x28);
                    this.compressed.Add(num);
                    num = (byte) (this.offset - 1);
                    this.compressed.Add(num);
                    num3 = (uint) (this.offset & 0xffff);
                    num = (byte) ((num3 - 1u) >> 8);
                    this.compressed.Add(num);
                    num = (byte) ((this.length - 0x100) >> 3);
                    this.compressed.Add(num);
                    num3 = (uint) (this.length & 0xffff);
                    num = (byte) (((num3 - 0x100u) >> 8) & 0xf8u);
                    this.compressed.Add(num);
                    return;
                }
                num = (byte) ((this.length & 7) | 0x20);
                this.compressed.Add(num);
                num = (byte) (this.offset & 0xff);
                this.compressed.Add(num);
                num3 = (uint) (this.offset & 0xffff);
                num = (byte) (num3 >> 8);
                this.compressed.Add(num);
                num = (byte) (this.length & 0xf8);
                this.compressed.Add(num);
                return;
            }
            // Directly after a match, a 0x0? byte would be read as a literal-run header, so the
            // 0xF? variant is written instead and Decompress masks it back.
            if (this.literalCount != 0)
            {
                num = (byte) ((this.length - 3) & 15);
                this.compressed.Add(num);
            }
            else
            {
                num = (byte) (this.length & 0xff);
                num = (byte) ((num - 3) | 240);
                this.compressed.Add(num);
            }
            num = (byte) (this.offset - 1);
            this.compressed.Add(num);
            num = (byte) (((this.offset - 1) >> 5) & 120);
            num2 = (byte) (this.length & 0xff);
            // The 0x80 bit is set exactly for lengths 35 to 50, where length * 8 + 104 reaches
            // 0x180..0x1F8. It tells ReadMatch to add 16 to 19 plus the nibble, so 35 stores
            // nibble 0 with the bit set and decodes to 19 + 16.
            num2 = (byte) (((num2 * 8) + 104) & 0x80);
            num = (byte) (num | num2);
            this.compressed.Add(num);
            return;
        }
        num = (byte) (this.length & 0xff);
        // (length - 3) | 0x10 keeps the high nibble at 1 for lengths 3 to 18, and the third byte
        // holds bits 8 to 12 of offset - 1 in its top 5 bits.
        num = (byte) ((num - 3) | 0x10);
        this.compressed.Add(num);
        num = (byte) (this.offset - 1);
        this.compressed.Add(num);
        num = (byte) (((this.offset - 1) >> 5) & 0xf8);
        this.compressed.Add(num);
    }
}
