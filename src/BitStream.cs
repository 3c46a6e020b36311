/*
 * Reads and writes values at bit granularity, so fields need not start on byte boundaries. Reading
 * works over a caller's byte array: position names the current byte, index the bit inside it
 * counted from the most significant end, and cache holds that byte plus the next one as a 16-bit
 * window that the mask tables slice. Writing starts with StartWriting, ORs bits into the same
 * cache and pushes each completed byte onto a list that FinishWriting turns into an array. A Start
 * method must run before reading, since it loads the cache and builds the masks. On top of the bit
 * primitives sit tag-prefixed compact integers and doubles, 7-bit varints and 15-bit word groups.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PelvoLix.Zaldezo;

/// <summary>
/// Reading and writing share cache, position and index, so each Start method resets all three for
/// its own mode before use.
/// </summary>
internal sealed class BitStream
{
    /// <summary>
    /// Output of the append-style writers: created by StartWriting, filled one byte at a time by
    /// NextIndexAppend, turned into an array and set to null by FinishWriting.
    /// </summary>
    private List<byte> bytelist;

    //Most significant byte in which the index of the bit is found
    private ushort cache;

    //From byte with bit index found in cache.
    private int position;
    //In which of the 8 bits
    private int index;

    /// <summary>
    /// The array being read, and the target of in-place writes through WriteInt32ToArray; after
    /// FinishWriting it holds the bytes just written.
    /// </summary>
    private byte[] proxy;

    /// <summary>
    /// Entry i is 0x8000 &gt;&gt; i, the single bit at index i in the high byte of cache.
    /// </summary>
    private ushort[] mask_start;

    /// <summary>
    /// Entry i is 0xC000 &gt;&gt; i, two bits starting at index i; at index 7 the second bit lies
    /// in the low byte of cache.
    /// </summary>
    private ushort[] mask_end;

    /// <summary>
    /// Entry i is 0xFF00 &gt;&gt; i, eight bits starting at index i, so a byte read at a non-zero
    /// index takes its tail from the next byte held in the low half of cache.
    /// </summary>
    private ushort[] mask_more_1;

    /// <summary>
    /// Entry i is 0xF000 &gt;&gt; i, four bits starting at index i.
    /// </summary>
    private ushort[] mask_more_4;


    #region Constructors
    /// <summary>
    /// Leaves every field unset; a Start method has to be called before any read or write.
    /// </summary>
    public BitStream()
    {
    }

    /// <summary>
    /// Reads from the first byte of block.
    /// </summary>
    public BitStream(byte[] block)
    {
        this.StartReading(block);
    }

    /// <summary>
    /// Reads from byte start_position of block, with the bit index at 0.
    /// </summary>
    public BitStream(byte[] block, int start_position)
    {
        this.StartReadingAtByte(block, start_position);
    }
    #endregion

    #region Begin of Getters and Setters to be accessible

    /// <summary>
    /// Returns only the byte part of the cursor; the bit within that byte is left out
    /// (GetBitPosition combines both).
    /// </summary>
    public int GetByteIndex()
    {
        return (this.position);
    }

    /// <summary>
    /// Changes only position: cache and index keep their values, so reads continue from the cached
    /// bytes until the next byte crossing reloads from the new position.
    /// </summary>
    public void SetByteIndex(int p)
    {
        this.position = p;
    }

    /// <summary>
    /// Returns the live list, not a copy; it is null before StartWriting and after FinishWriting.
    /// </summary>
    public List<byte> GetWrittenBytes()
    {
        return (this.bytelist);
    }

    /// <summary>
    /// Captures cache, position and index in a SegmentHeader so a reader can look ahead and come
    /// back with RestoreState; proxy is not captured, so both calls must work on the same array.
    /// </summary>
    public SegmentHeader SaveState()
    {
        SegmentHeader c = null;
        c = new SegmentHeader(this.cache, this.position, this.index);
        return (c);
    }

    /// <summary>
    /// Puts back the three values stored by SaveState, Code as cache, Length as position and Offset
    /// as index; the cache is taken as stored rather than reloaded from proxy.
    /// </summary>
    public void RestoreState(SegmentHeader c)
    {
        this.cache = c.Code();
        this.position = c.Length();
        this.index = c.Offset();
    }

    #endregion

    #region Begin of Private Functions.
    /// <summary>
    /// Builds the four mask tables used by the readers; only the reading Start methods call it, and
    /// the writers shift values into place without masks.
    /// </summary>
    private void OctetMasks()
    {
        this.mask_start = new ushort[8];
        mask_start[0] = (ushort)32768;
        mask_start[1] = (ushort)16384;
        mask_start[2] = (ushort)8192;
        mask_start[3] = (ushort)4096;
        mask_start[4] = (ushort)2048;
        mask_start[5] = (ushort)1024;
        mask_start[6] = (ushort)512;
        mask_start[7] = (ushort)256;

        this.mask_end = new ushort[8];
        mask_end[0] = (ushort)49152;
        mask_end[1] = (ushort)24576;
        mask_end[2] = (ushort)12288;
        mask_end[3] = (ushort)6144;
        mask_end[4] = (ushort)3072;
        mask_end[5] = (ushort)1536;
        mask_end[6] = (ushort)768;
        mask_end[7] = (ushort)384;

        this.mask_more_1 = new ushort[8];
        mask_more_1[0] = (ushort)65280;
        mask_more_1[1] = (ushort)32640;
        mask_more_1[2] = (ushort)16320;
        mask_more_1[3] = (ushort)8160;
        mask_more_1[4] = (ushort)4080;
        mask_more_1[5] = (ushort)2040;
        mask_more_1[6] = (ushort)1020;
        mask_more_1[7] = (ushort)510;

        this.mask_more_4 = new ushort[8];
        mask_more_4[0] = (ushort)61440;
        mask_more_4[1] = (ushort)30720;
        mask_more_4[2] = (ushort)15360;
        mask_more_4[3] = (ushort)7680;
        mask_more_4[4] = (ushort)3840;
        mask_more_4[5] = (ushort)1920;
        mask_more_4[6] = (ushort)960;
        mask_more_4[7] = (ushort)480;
    }

    /// <summary>
    /// Advances the read cursor by c bits, c from 1 to 8. Because index stays below 8, one call
    /// crosses at most one byte boundary, so one position++ and a modulo suffice: index 5 plus 8
    /// gives 13, position moves one byte on and index becomes 5.
    /// </summary>
    private void NextIndex(int c)
    {
        this.index += c;
        if (this.index > 7)
        {
            this.position++;
            this.index = this.index % 8;
            //Verify control flow to avoid out of range catches.

            if (this.position == this.proxy.Length)
            {
                // Landing exactly on the end is allowed so a last field can finish on the final
                // byte; cache becomes zero, so further single bits read as 0 until the next
                // crossing throws.
                this.cache = 0x00;
                return;
            }
            else
            {
                // Past the end means a field ran beyond the block, and a FileCorruptException is
                // raised.
                if (this.position > this.proxy.Length)
                {
                    throw new PelvoLix.Zaldezo.Exceptions.FileCorruptException(StringLookup.GetString(-704702994));
                }
                // Reloads the window: the new current byte in the high half and the following
                // byte, when there is one, in the low half; on the last byte the low half stays
                // zero.
                this.cache = proxy[this.position];
                this.cache = (ushort)(this.cache << 8);
                if (this.position+1 < this.proxy.Length)
                {
                    this.cache = (ushort)(this.cache | this.proxy[this.position + 1]);
                }
            }
        }
    }

    /// <summary>
    /// Cursor advance for WriteOctetAsIntH, which edits proxy in place. On crossing it stores the
    /// finished high byte back into proxy, then shifts so the bits already spilled into the low
    /// half become the new current byte, and fills the new low half from the array so unwritten
    /// bits keep their values.
    /// </summary>
    private void NextIndexW(int c)
    {
        this.index += c;
        if (this.index > 7)
        {
            //In which we write the cache
            byte phloem = (byte)((ushort)(cache & 0xFF00) >> 8);
            this.proxy[this.position] = phloem;
            //Next
            this.position++;
            this.index = this.index % 8;

            if (this.position == this.proxy.Length)
            {
                this.cache = 0x00;
                return;
            }
            else
            {
                if (this.position > this.proxy.Length)
                {
                    throw new PelvoLix.Zaldezo.Exceptions.FileCorruptException(StringLookup.GetString(-704702994));
                }
                // Unlike NextIndex the new current byte is not read from proxy, because the old
                // low half already carries both the spilled written bits and the byte's remaining
                // original bits.
                this.cache = (ushort)(this.cache << 8);
                if (this.position + 1 < this.proxy.Length)
                {
                    this.cache = (ushort)(this.cache | this.proxy[this.position + 1]);
                }
            }
        }
    }

    /// <summary>
    /// Cursor advance for the append writers. Each crossing emits the finished high byte of cache
    /// to bytelist and shifts left by 8, so bits that overflowed into the low half start the next
    /// byte and the fresh low half is zero. There is no end check, since the list grows as needed.
    /// </summary>
    private void NextIndexAppend(int c)
    {
        this.index += c;
        if (this.index > 7)
        {
            this.position++;
            this.index = this.index % 8;

            byte quincy = (byte)((ushort)(cache & 0xFF00) >> 8);
            this.bytelist.Add(quincy);
            //Clear and Open Cache in new octet
            this.cache = (ushort)(this.cache << 8);
        }
    }
    #endregion

    #region Begin of Public Functions

    /// <summary>
    /// Moves forward whole bytes and keeps the bit index; the cache is reloaded at the new
    /// position. Reaching the exact end zeroes the cache, going beyond it throws.
    /// </summary>
    public void SkipBytes(int position)
    {
        this.position += position;


        if (this.position == this.proxy.Length)
        {
            this.cache = 0x00;
            return;
        }
        else
        {
            if (this.position > this.proxy.Length)
            {
                throw new PelvoLix.Zaldezo.Exceptions.FileCorruptException(StringLookup.GetString(-704703029));
            }
            this.cache = proxy[this.position];
            this.cache = (ushort)(this.cache << 8);
            if (this.position + 1 < this.proxy.Length)
            {
                this.cache = (ushort)(this.cache | this.proxy[this.position + 1]);
            }
        }
        
    }
    
    /// <summary>
    /// The block must hold at least one byte, since proxy[0] is read at once; a one-byte block
    /// leaves the low half of cache zero.
    /// </summary>
    public void StartReading(byte[] block)
    {
        //Describe a bit array, we need to know the position of index bit.
        this.proxy = block;
        this.position = 0;
        this.index = 0;
        //The first byte is the most significant one of the cache.
        this.cache = proxy[0];
        this.cache = (ushort)(this.cache << 8);
        if (this.proxy.Length > 1)
        {
            this.cache = (ushort)(this.cache | this.proxy[1]);
        }
        this.OctetMasks();
    }

    /// <summary>
    /// From where begin to read the block, if the first data structure does not 
    /// start from the beginning of the block.
    /// </summary>
    /// <param name="block"></param>
    /// <param name="start_position"></param>
    public void StartReadingAtByte(byte[] block, int start_position)
    {
        this.proxy = block;
        this.position = start_position;
        this.index = 0;
        // start_position must index an existing byte of block.
        this.cache = proxy[start_position];
        this.cache = (ushort)(this.cache << 8);
        if (start_position + 1 < this.proxy.Length)
        {
            this.cache = (ushort)(this.cache | this.proxy[start_position + 1]);
        }
        this.OctetMasks();
    }

    /// <summary>
    /// Resets the cursor for appending; proxy and the masks are not touched because the append
    /// writers do not use them.
    /// </summary>
    public void StartWriting()
    {
        //Describe a bit array, we need to know the position of index bit.
        this.cache = 0x00;
        this.position = 0;
        this.index = 0;
        this.bytelist = new List<byte>();
    }

    /// <summary>
    /// start_position counts bits from the start of block, not bytes.
    /// </summary>
    public void StartReadingAtBit(byte[] block, int start_position)
    {
        int max_sterile_octets;
        int max_bits_block_to_start;
        int sterile_bits;

        // Splits the bit offset into whole bytes and leftover bits: 19 gives byte 2 with 3 bits
        // left over.
        max_sterile_octets = (int)(System.Math.DivRem(start_position, 8, out max_bits_block_to_start));

        this.proxy = block;
        this.position = max_sterile_octets;
        this.index = 0;
        this.cache = proxy[max_sterile_octets];
        this.cache = (ushort)(this.cache << 8);
        if (max_sterile_octets + 1 < this.proxy.Length)
        {
            this.cache = (ushort)(this.cache | this.proxy[max_sterile_octets + 1]);
        }
        this.OctetMasks();

        // The leftover bits are consumed one at a time, so index and cache end exactly as if those
        // bits had been read; for 19 the cursor ends at byte 2, index 3.
        for (sterile_bits = 0; sterile_bits < max_bits_block_to_start; sterile_bits++)
        {
            this.ReadOneBit();
        }
    }
    
    /// <summary>
    /// Closes the append buffer and returns its contents as an array.
    /// </summary>
    public byte[] FinishWriting()
    {
        //Check if the end of stream is a valid byte that belong to the block...
        if (this.index > 0)
        {
            //In which we write the cache.
            byte phloem = (byte)((ushort)(this.cache & 0xFF00) >> 8);
            // A partly filled last byte is still emitted; its unused low bits are zero because
            // each crossing shifted the cache clean. Writing 3 bits and then finishing yields one
            // byte with those bits at the top.
            this.bytelist.Add(phloem);
        }
        // The result also becomes proxy and the list is dropped, so another StartWriting is needed
        // before appending again.
        this.proxy = this.bytelist.ToArray();
        this.bytelist = null;
        return (proxy);
    }

    /// <summary>
    /// Writing
    /// </summary>
    public void FlushPartialByte()
    {
        // Companion to the in-place path: when the cursor stops mid-byte, stores the high byte of
        // cache, holding the bits already written by WriteOctetAsIntH, back into proxy at the
        // current byte.
        if (this.index > 0)
        {
            byte quincy = (byte)((ushort)(this.cache & 0xFF00) >> 8);
            this.proxy[this.position] = quincy;
        }
    }

    /// <summary>
    /// Two bytes, least significant first, read as an unsigned value from 0 to 65535.
    /// </summary>
    public int ReadUInt16()
    {
        return (this.ReadUInt16Raw());
    }

    /// <summary>
    /// Only the low 16 bits of value are kept.
    /// </summary>
    public void WriteUInt16(int value)
    {
        this.WriteUInt16Raw(value);
    }

    /// <summary>
    /// Two bytes, most significant first.
    /// </summary>
    public int ReadUInt16BigEndian()
    {
        return (this.ReadUInt16BigEndianRaw());
    }

    public void WriteUInt16BigEndian(int value)
    {
        this.WriteUInt16BigEndianRaw(value);
    }

    /// <summary>
    /// Eight bits from the current bit position, which need not be byte aligned.
    /// </summary>
    public int ReadByte()
    {
        return (this.ReadOctetAsInt());
    }

    public void WriteByte(byte value)
    {
        this.WriteOctetAsInt(value);
    }

    /// <summary>
    /// Collects bytes until one has its top bit clear, then decodes seven bits from each, the first
    /// byte lowest.
    /// </summary>
    public ulong ReadVarUInt64()
    {
        byte octet;
        List<byte> octets = new List<byte>();
        do
        {
            octet = (byte)this.ReadOctetAsInt();
            octets.Add(octet);
        } while ((octet & 0x80) != 0);
        ulong value = this.DecodeVarUInt64(octets.ToArray());
        return (value);
    }

    /// <summary>
    /// Same as ReadVarUInt64, also reporting how many bytes were consumed.
    /// </summary>
    public ulong ReadVarUInt64WithLength(out int length)
    {
        byte octet;
        List<byte> octets = new List<byte>();
        do
        {
            octet = (byte)this.ReadOctetAsInt();
            octets.Add(octet);
        } while ((octet & 0x80) != 0);
        ulong value = this.DecodeVarUInt64(octets.ToArray());
        length = octets.Count;
        return (value);
    }

    /// <summary>
    /// Same framing as ReadVarUInt64, but the final byte carries a sign flag in bit 0x40, handled
    /// by DecodeVarInt64.
    /// </summary>
    public long ReadVarInt64()
    {
        byte octet;
        List<byte> octets = new List<byte>();
        do
        {
            octet = (byte)this.ReadOctetAsInt();
            octets.Add(octet);
        } while ((octet & 0x80) != 0);
        long value = this.DecodeVarInt64(octets.ToArray());
        return (value);
    }

    /// <summary>
    /// Signed decode that also reports the number of bytes consumed.
    /// </summary>
    public long ReadVarInt64WithLength(out int length)
    {
        byte octet;
        List<byte> octets = new List<byte>();
        do
        {
            octet = (byte)this.ReadOctetAsInt();
            octets.Add(octet);
        } while ((octet & 0x80) != 0);
        long value = this.DecodeVarInt64(octets.ToArray());
        length = octets.Count;
        return (value);
    }

    /// <summary>
    /// Byte i contributes its low seven bits at shift 7 * i. Example: 0xAC, 0x02 gives 0x2C | (0x02
    /// &lt;&lt; 7) = 44 + 256 = 300.
    /// </summary>
    private ulong DecodeVarUInt64(byte[] octets)
    {
        ulong value = 0;
        for (int i = 0; i < octets.Length; i++)
        {
            ulong group = (ulong)(octets[i] & 0x7F);
            group = group << (i * 7);
            value = value | group;
        }
        return (value);
    }

    /// <summary>
    /// The final byte's 0x40 bit is a sign flag, not magnitude; it is cleared in the passed array
    /// before summing, and the sum is then negated. Example: 0xE4, 0x40 has the flag, leaving 0xE4,
    /// 0x00, magnitude 0x64 = 100, result -100.
    /// </summary>
    private long DecodeVarInt64(byte[] octets)
    {
        bool negative = false;
        if ((octets[octets.Length - 1] & 0x40) != 0)
        {
            negative = true;
            octets[octets.Length - 1] = (byte)(octets[octets.Length - 1] ^ 0x40);
        }
        ulong value = 0;
        for (int i = 0; i < octets.Length; i++)
        {
            ulong group = (ulong)(octets[i] & 0x7F);
            group = group << (i * 7);
            value = value | group;
        }
        long result = (long)value;
        if (negative)
        {
            result = result * -1;
        }
        return (result);
    }

    /// <summary>
    /// Produces the byte form DecodeVarUInt64 reads: seven bits per byte, lowest group first, 0x80
    /// on every byte but the last.
    /// </summary>
    public byte[] EncodeVarUInt64(ulong value)
    {
        byte[] encoded;
        byte[] previous;
        ulong rest = value;
        // Zero is a single zero byte, which also avoids taking the logarithm of zero.
        if (rest == 0)
        {
            encoded = new byte[1];
            return (encoded);
        }
        // bits is the count of significant bits and groups the number of seven-bit bytes: 300 has
        // 9 bits, so 2 groups.
        double bits = System.Math.Floor(System.Math.Log((double)rest, 2d));
        bits++;
        int groups = (int)System.Math.Ceiling(bits / 7d);
        encoded = new byte[groups];
        for (int i = 0; i < groups; i++)
        {
            byte octet = (byte)(rest & 0x7F);
            octet = (byte)(octet | 0x80);
            encoded[i] = octet;
            rest = rest >> 7;
        }
        // The last byte loses its continuation bit.
        encoded[groups - 1] = (byte)(encoded[groups - 1] & 0x7F);
        // If the last byte has 0x40 set, a signed reader would take it as the sign flag, so a zero
        // byte is appended and the former last byte gets its continuation bit back. Example: 100
        // first encodes as 0x64, then becomes 0xE4, 0x00.
        if (encoded[groups - 1] >= 0x40)
        {
            previous = encoded;
            encoded = new byte[groups + 1];
            for (int i = 0; i < groups; i++)
            {
                encoded[i] = previous[i];
            }
            encoded[groups - 1] = (byte)(encoded[groups - 1] | 0x80);
            encoded[groups] = 0;
        }
        return (encoded);
    }

    /// <summary>
    /// Encodes the magnitude the way EncodeVarUInt64 does, including the zero-byte padding, then
    /// lets ApplyNegativeFlag mark negatives. Example: -5 becomes 0x05, then 0x45.
    /// </summary>
    public byte[] EncodeVarInt64(long value)
    {
        bool negative;
        byte[] encoded;
        byte[] previous;
        long rest = value;
        if (rest == 0)
        {
            encoded = new byte[1];
            return (encoded);
        }
        if (rest < 0)
        {
            rest = rest * -1;
            negative = true;
        }
        else
        {
            negative = false;
        }
        double bits = System.Math.Floor(System.Math.Log((double)rest, 2d));
        bits++;
        int groups = (int)System.Math.Ceiling(bits / 7d);
        encoded = new byte[groups];
        for (int i = 0; i < groups; i++)
        {
            byte octet = (byte)(ulong)(rest & 0x7F);
            octet = (byte)(octet | 0x80);
            encoded[i] = octet;
            rest = rest >> 7;
        }
        encoded[groups - 1] = (byte)(encoded[groups - 1] & 0x7F);
        if (encoded[groups - 1] >= 0x40)
        {
            previous = encoded;
            encoded = new byte[groups + 1];
            for (int i = 0; i < groups; i++)
            {
                encoded[i] = previous[i];
            }
            encoded[groups - 1] = (byte)(encoded[groups - 1] | 0x80);
            encoded[groups] = 0;
        }
        if (negative)
        {
            encoded = this.ApplyNegativeFlag(encoded);
        }
        return (encoded);
    }

    /// <summary>
    /// Appends each byte at the current bit position, so the bytes need not be aligned.
    /// </summary>
    public void WriteBytes(byte[] octets)
    {
        for (int i = 0; i < octets.Length; i++)
        {
            this.WriteOctetAsInt(octets[i]);
        }
    }

    /// <summary>
    /// Writes the signed varint form of EncodeVarInt64 for an int, straight into the stream;
    /// ReadVarInt64 reads it back.
    /// </summary>
    public void WriteVarInt32(int value)
    {
        bool negative;
        int magnitude;
        if (value < 0)
        {
            magnitude = value * -1;
            negative = true;
        }
        else
        {
            magnitude = value;
            negative = false;
        }
        // Zero is written as a single zero byte.
        if (magnitude == 0)
        {
            this.WriteOctetAsInt(0);
            return;
        }
        double bits = System.Math.Floor(System.Math.Log((double)magnitude, 2d));
        bits++;
        int groups = (int)System.Math.Ceiling(bits / 7d);
        byte[] encoded = new byte[groups];
        byte[] previous;
        for (int i = 0; i < groups; i++)
        {
            byte octet = (byte)(ulong)(magnitude & 0x7F);
            octet = (byte)(octet | 0x80);
            encoded[i] = octet;
            magnitude = magnitude >> 7;
        }
        encoded[groups - 1] = (byte)(encoded[groups - 1] & 0x7F);
        // Padding as in EncodeVarUInt64, so the final byte's 0x40 bit stays free for the sign
        // flag.
        if (encoded[groups - 1] >= 0x40)
        {
            previous = encoded;
            encoded = new byte[groups + 1];
            for (int i = 0; i < groups; i++)
            {
                encoded[i] = previous[i];
            }
            encoded[groups - 1] = (byte)(encoded[groups - 1] | 0x80);
            encoded[groups] = 0;
        }
        if (negative)
        {
            encoded = this.ApplyNegativeFlag(encoded);
        }
        for (int i = 0; i < encoded.Length; i++)
        {
            this.WriteOctetAsInt(encoded[i]);
        }
    }

    /// <summary>
    /// Sets the sign flag 0x40 on the final byte. If that bit already holds magnitude, an extra
    /// byte carrying only the flag is appended and the former last byte gets its continuation bit.
    /// In the other case the passed array is modified and returned, not copied.
    /// </summary>
    private byte[] ApplyNegativeFlag(byte[] octets)
    {
        byte[] flagged = null;
        byte last = octets[octets.Length - 1];
        if ((last & 0x40) > 0)
        {
            flagged = new byte[octets.Length + 1];
            for (int i = 0; i < octets.Length; i++)
            {
                flagged[i] = octets[i];
            }
            last = flagged[octets.Length - 1];
            last = (byte)(last | 0x80);
            flagged[octets.Length - 1] = last;
            flagged[octets.Length] = 0x40;
        }
        else
        {
            last = (byte)(last | 0x40);
            flagged = octets;
            flagged[flagged.Length - 1] = last;
        }
        return (flagged);
    }

    /// <summary>
    /// Reads two bytes at a time; the second byte of each pair holds the continuation flag in 0x80,
    /// so the loop stops after a pair whose second byte lacks it.
    /// </summary>
    public int ReadCompactInt32()
    {
        byte octet;
        List<byte> octets = new List<byte>();
        do
        {
            octet = (byte)this.ReadOctetAsInt();
            octets.Add(octet);
            octet = (byte)this.ReadOctetAsInt();
            octets.Add(octet);
        } while ((octet & 0x80) != 0);
        int value = this.DecodeCompactInt32(octets.ToArray());
        return (value);
    }

    /// <summary>
    /// Same as ReadCompactInt32, also reporting the number of bytes read, which is always even.
    /// </summary>
    public int ReadCompactInt32WithLength(out int length)
    {
        byte octet;
        List<byte> octets = new List<byte>();
        do
        {
            octet = (byte)this.ReadOctetAsInt();
            octets.Add(octet);
            octet = (byte)this.ReadOctetAsInt();
            octets.Add(octet);
        } while ((octet & 0x80) != 0);
        length = octets.Count;
        int value = this.DecodeCompactInt32(octets.ToArray());
        return (value);
    }

    /// <summary>
    /// Splits value into 15-bit groups, lowest first; each becomes a 16-bit word with 0x8000 as
    /// continuation, cleared on the last word. Zero gives one zero word, that is two zero bytes.
    /// </summary>
    public byte[] EncodeCompactInt32(int value)
    {
        int groups;
        ushort[] words;
        int rest = value;
        if (rest == 0)
        {
            words = new ushort[1];
            groups = 1;
        }
        else
        {
            // For 70000 (17 bits) groups is 2, giving the words 0x9170 and 0x0002.
            double bits = System.Math.Floor(System.Math.Log((double)rest, 2d));
            bits++;
            groups = (int)System.Math.Ceiling(bits / 15d);
            words = new ushort[groups];
            for (int i = 0; i < groups; i++)
            {
                ushort word = (ushort)(rest & 0x7FFF);
                word = (ushort)(word | 0x8000);
                words[i] = word;
                rest = rest >> 15;
            }
            words[groups - 1] = (ushort)(words[groups - 1] & 0x7FFF);
        }
        byte[] encoded = new byte[words.Length * 2];
        int offset = 0;
        for (int i = 0; i < groups; i++)
        {
            // BitConverter gives each word in machine byte order; DecodeCompactInt32 takes the
            // first byte of each pair as the low eight bits and the second as the high seven bits
            // plus flag.
            byte[] pair = System.BitConverter.GetBytes(words[i]);
            encoded[offset] = pair[0];
            encoded[offset + 1] = pair[1];
            offset += 2;
        }
        return (encoded);
    }

    /// <summary>
    /// Group g contributes its first byte at shift 15 * g and the second byte's seven bits at 15 *
    /// g + 8. Example: 0x70, 0x91, 0x02, 0x00 gives 0x1170 from the first pair and 2 &lt;&lt; 15
    /// from the second, together 70000.
    /// </summary>
    private int DecodeCompactInt32(byte[] octets)
    {
        ulong value = 0;
        int group = 0;
        for (int i = 0; i < octets.Length; i += 2)
        {
            ulong low = octets[i];
            ulong high = (ulong)(octets[i + 1] & 0x7F);
            low = low << (group * 15);
            high = high << (group * 15 + 8);
            value = value | low;
            value = value | high;
            group++;
        }
        return ((int)value);
    }

    /// <summary>
    /// A two-bit tag selects the form: 0 is a signed 16-bit value, 1 a single unsigned byte, 2 the
    /// value 0 and 3 the value 256, the last two with no bytes following.
    /// </summary>
    public int ReadCompactSmallInt()
    {

        int integer;
        int zusatzwert = this.ReadTwoBits();
        switch (zusatzwert)
        {
            case 0:
                integer = this.ReadInt16Raw();
                break;
            case 1:
                integer = this.ReadOctetAsInt();
                break;
            case 2:
                integer = 0;
                break;
            case 3:
                integer = 256;
                break;
            default:
                integer = 0;
                break;
        }
        return (integer);

    }

    /// <summary>
    /// Chooses the shortest form ReadCompactSmallInt understands: 256 and 0 need only the tag, 1 to
    /// 255 add one byte, every other value two bytes.
    /// </summary>
    public void WriteCompactSmallInt( int Value)
    {
        

        if (Value == 256)
        {
            this.WriteTwoBits(0x03);
            return;
        }

        if (Value == 0)
        {
            this.WriteTwoBits( 0x02);
            return;
        }

        if (Value > 0 && Value < 256)
        {
            this.WriteTwoBits(0x01);
            this.WriteOctetAsInt((byte)Value);
            return;
        }

        // Only the low two bytes of the int are written and the reader sign-extends them, so
        // values outside -32768 to 32767 do not come back unchanged.
        this.WriteTwoBits(0x00);
        this.WriteInt16Raw(Value);

        
    }

    /// <summary>
    /// Four bytes, least significant first.
    /// </summary>
    public int ReadInt32()
    {
        return (this.ReadInt32Raw());
    }

    public void WriteInt32(int Value)
    {
        this.WriteInt32Raw(Value);
    }

    /// <summary>
    /// Overwrites four bytes of the array being read, starting at the current bit position, instead
    /// of appending; the bytes go through WriteOctetAsIntH.
    /// </summary>
    public void WriteInt32ToArray(int Value)
    {
        this.WriteInt32ToArrayRaw(Value);
    }

    /// <summary>
    /// Four bytes read as an unsigned value.
    /// </summary>
    public uint ReadUInt32()
    {
        return (this.ReadUInt32Raw());
    }
    
    public void WriteUInt32(uint value)
    {
        this.WriteUInt32Raw(value);
    }

    /// <summary>
    /// Eight bytes read as a signed value.
    /// </summary>
    public long ReadInt64()
    {
        return (this.ReadInt64Raw());
    }

    public void WriteInt64(long value)
    {
        this.WriteInt64Raw(value);
    }

    /// <summary>
    /// Eight bytes read as an unsigned value.
    /// </summary>
    public ulong ReadUInt64()
    {
        return (this.ReadUInt64Raw());
    }

    public void WriteUInt64(ulong value)
    {
        this.WriteUInt64Raw(value);
    }

    /// <summary>
    /// Sixteen bytes taken in stream order, at any bit alignment, and wrapped in a Fixed16Buffer.
    /// </summary>
    public Fixed16Buffer ReadUniqueId()
    {
        Fixed16Buffer duploo;
        byte[] duple = new byte[16];
        duple[0] = (byte)this.ReadOctetAsInt();
        duple[1] = (byte)this.ReadOctetAsInt();
        duple[2] = (byte)this.ReadOctetAsInt();
        duple[3] = (byte)this.ReadOctetAsInt();
        duple[4] = (byte)this.ReadOctetAsInt();
        duple[5] = (byte)this.ReadOctetAsInt();
        duple[6] = (byte)this.ReadOctetAsInt();
        duple[7] = (byte)this.ReadOctetAsInt();
        duple[8] = (byte)this.ReadOctetAsInt();
        duple[9] = (byte)this.ReadOctetAsInt();
        duple[10] = (byte)this.ReadOctetAsInt();
        duple[11] = (byte)this.ReadOctetAsInt();
        duple[12] = (byte)this.ReadOctetAsInt();
        duple[13] = (byte)this.ReadOctetAsInt();
        duple[14] = (byte)this.ReadOctetAsInt();
        duple[15] = (byte)this.ReadOctetAsInt();
        duploo = new Fixed16Buffer(duple);
        return (duploo);
    }

    /// <summary>
    /// Masks the bit at index in the high byte and shifts it down to bit 0: at index 3 the mask is
    /// 0x1000 and the shift is 12.
    /// </summary>
    public int ReadOneBit()
    {
        int Value;
        ushort quincy = (ushort)(cache & this.mask_start[index]);
        quincy = (ushort)(quincy >> (15 - this.index));
        NextIndex(1);
        Value = (int)quincy;
        return (Value);
    }

    /// <summary>
    /// value must be 0 or 1; it is shifted to bit 15 - index and ORed in, so nothing is cleared and
    /// a wider value would land on bits already written.
    /// </summary>
    public void WriteOneBit(int value)
    {

        ushort quincy = (ushort)value;

        quincy = (ushort)(quincy << (15 - index));

        cache = (ushort)(cache | quincy);

        NextIndexAppend(1);

        return;
    }

    /// <summary>
    /// Two bits, the first one read being the higher; at index 7 the second bit comes from the next
    /// byte in the low half of cache.
    /// </summary>
    public int ReadTwoBits()
    {
        int Value;
        ushort quincy = (ushort)(cache & this.mask_end[index]);
        quincy = (ushort)(quincy >> (14 - this.index));
        NextIndex(2);
        Value = (int)quincy;
        return (Value);
    }

    /// <summary>
    /// value must fit in two bits; it is ORed in with no masking.
    /// </summary>
    public void WriteTwoBits(int value)
    {

        ushort quincy = (ushort)value;

        quincy = (ushort)(quincy << (14 - index));

        cache = (ushort)(cache | quincy);

        NextIndexAppend(2);

        return;
    }

    /// <summary>
    /// Three bits, highest first, the order ReadTag3Bits expects; value must fit in three bits.
    /// </summary>
    public void WriteThreeBits(int value)
    {

        ushort quincy = (ushort)value;

        quincy = (ushort)(quincy << (13 - index));

        cache = (ushort)(cache | quincy);

        NextIndexAppend(3);

        return;

    }


    /// <summary>
    /// Four bits, highest first; at index 5 or more the tail comes from the next byte.
    /// </summary>
    public int ReadFourBits()
    {
        int Value;
        ushort quincy = (ushort)(cache & this.mask_more_4[index]);
        quincy = (ushort)(quincy >> (12 - this.index));
        NextIndex(4);
        Value = (int)quincy;
        return (Value);
    }

    /// <summary>
    /// value must fit in four bits; it is ORed in with no masking.
    /// </summary>
    public void WriteFourBits(int value)
    {

        ushort quincy = (ushort)value;

        quincy = (ushort)(quincy << (12 - index));

        cache = (ushort)(cache | quincy);

        NextIndexAppend(4);

        return;
    }

    /// <summary>
    /// Length comes from ReadCompactSmallInt, then one byte per character; every byte is consumed
    /// but zero bytes are dropped, and each byte becomes the char with the same code.
    /// </summary>
    public string ReadString()
    {
        string name = string.Empty;
        int name_length = this.ReadCompactSmallInt();

        for (int i = 0; i < name_length; i++)
        {
            int letter = this.ReadOctetAsInt();
            if (letter != 0)
            {
                name = name + System.Convert.ToChar(letter);
            }
        }
        return (name);
    }

    /// <summary>
    /// Writes the length, then the low eight bits of each char, so characters above 0xFF keep only
    /// that byte.
    /// </summary>
    public void WriteLengthPrefixedString(string text)
    {
        this.WriteCompactSmallInt(text.Length);

        for (int i = 0; i < text.Length; i++)
        {
            this.WriteOctetAsInt((byte)text[i]);
        }
    }

    /// <summary>
    /// Two bytes per character; only the first is used and the second is read just to keep the
    /// cursor in step.
    /// </summary>
    public string ReadStringWide()
    {
        string name = string.Empty;
        int name_length = this.ReadCompactSmallInt();

        for (int i = 0; i < name_length; i++)
        {
            int letter = this.ReadOctetAsInt();
            this.ReadOctetAsInt();
            if (letter != 0)
            {
                name = name + System.Convert.ToChar(letter);
            }
        }
        return (name);
    }

    /// <summary>
    /// Each char is written as its low byte followed by a zero byte, the layout ReadStringWide
    /// expects.
    /// </summary>
    public void WriteStringWide(string text)
    {
        this.WriteCompactSmallInt(text.Length);

        for (int i = 0; i < text.Length; i++)
        {
            this.WriteOctetAsInt((byte)text[i]);
            this.WriteOctetAsInt(0x00);
        }
    }

    /// <summary>
    /// Tag 0 means a full four-byte int, 1 one unsigned byte, 2 zero; tag 3 also yields zero.
    /// </summary>
    public int ReadSmallTagged()
    {
        int integer;
        int tag = this.ReadTwoBits();
        switch (tag)
        {
            case 0:
                integer = this.ReadInt32Raw();
                break;
            case 1:
                integer = this.ReadOctetAsInt();
                break;
            case 2:
                integer = 0;
                break;
            default:
                integer = 0;
                break;
        }
        return (integer);
    }

    /// <summary>
    /// Mirrors ReadSmallTagged and never uses tag 3.
    /// </summary>
    public void WriteSmallTagged(int Value)
    {
        if (Value == 0)
        {
            this.WriteTwoBits(0x02);
            return;
        }

        if (Value > 0 && Value < 256)
        {
            this.WriteTwoBits(0x01);
            this.WriteOctetAsInt((byte)Value);
            return;
        }

        this.WriteTwoBits(0x00);
        this.WriteInt32Raw(Value);
    }

    /// <summary>
    /// Writes a three-bit count of low bytes, then those bytes, least significant first; only bytes
    /// 0 to 6 can be written. Example: 0x1234 has byte 1 as its highest non-zero byte, so the count
    /// is 2 and 0x34, 0x12 follow.
    /// </summary>
    public void WriteCompactInt64(long value)
    {
        byte[] a_value = System.BitConverter.GetBytes(value);
        // The tests run from byte 6 downward, so the first non-zero byte found fixes the count as
        // its index plus one.
        if (a_value[6] != 0)
        {
            this.WriteThreeBits(7);
            this.WriteOctetAsInt(a_value[0]);
            this.WriteOctetAsInt(a_value[1]);
            this.WriteOctetAsInt(a_value[2]);
            this.WriteOctetAsInt(a_value[3]);
            this.WriteOctetAsInt(a_value[4]);
            this.WriteOctetAsInt(a_value[5]);
            this.WriteOctetAsInt(a_value[6]);
            return;
        }
        else
        {
            if (a_value[5] != 0)
            {
                this.WriteThreeBits(6);
                this.WriteOctetAsInt(a_value[0]);
                this.WriteOctetAsInt(a_value[1]);
                this.WriteOctetAsInt(a_value[2]);
                this.WriteOctetAsInt(a_value[3]);
                this.WriteOctetAsInt(a_value[4]);
                this.WriteOctetAsInt(a_value[5]);
                return;
            }
            else
            {
                if (a_value[4] != 0)
                {
                    this.WriteThreeBits(5);
                    this.WriteOctetAsInt(a_value[0]);
                    this.WriteOctetAsInt(a_value[1]);
                    this.WriteOctetAsInt(a_value[2]);
                    this.WriteOctetAsInt(a_value[3]);
                    this.WriteOctetAsInt(a_value[4]);
                    return;
                }
                else
                {
                    if (a_value[3] != 0)
                    {
                        this.WriteThreeBits(4);
                        this.WriteOctetAsInt(a_value[0]);
                        this.WriteOctetAsInt(a_value[1]);
                        this.WriteOctetAsInt(a_value[2]);
                        this.WriteOctetAsInt(a_value[3]);
                        return;
                    }
                    else
                    {
                        if (a_value[2] != 0)
                        {
                            this.WriteThreeBits(3);
                            this.WriteOctetAsInt(a_value[0]);
                            this.WriteOctetAsInt(a_value[1]);
                            this.WriteOctetAsInt(a_value[2]);
                            return;
                        }
                        else
                        {
                            if (a_value[1] != 0)
                            {
                                this.WriteThreeBits(2);
                                this.WriteOctetAsInt(a_value[0]);
                                this.WriteOctetAsInt(a_value[1]);
                                return;
                            }
                            else
                            {
                                if (a_value[0] != 0)
                                {
                                    this.WriteThreeBits(1);
                                    this.WriteOctetAsInt(a_value[0]);
                                    return;
                                }
                                else
                                {
                                    // Zero costs only the three-bit count.
                                    this.WriteThreeBits(0);
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads the count written by WriteCompactInt64, then that many bytes into the low end of an
    /// eight-byte buffer whose other bytes stay zero, so the rebuilt value always has its unwritten
    /// high bytes zero.
    /// </summary>
    public long ReadCompactInt64()
    {
        long u_integer;
        int int64_length = this.ReadTag3Bits();
        byte[] byte_converer = new byte[8];
        switch (int64_length)
        {
            case 0:
                u_integer = 0;
                break;
            case 1:
                byte_converer[0] = (byte)this.ReadOctetAsInt();
                byte_converer[1] = 0x00;
                byte_converer[2] = 0x00;
                byte_converer[3] = 0x00;
                byte_converer[4] = 0x00;
                byte_converer[5] = 0x00;
                byte_converer[6] = 0x00;
                byte_converer[7] = 0x00;
                u_integer = System.BitConverter.ToInt64(byte_converer, 0);
                break;
            case 2:
                byte_converer[0] = (byte)this.ReadOctetAsInt();
                byte_converer[1] = (byte)this.ReadOctetAsInt();
                byte_converer[2] = 0x00;
                byte_converer[3] = 0x00;
                byte_converer[4] = 0x00;
                byte_converer[5] = 0x00;
                byte_converer[6] = 0x00;
                byte_converer[7] = 0x00;
                u_integer = System.BitConverter.ToInt64(byte_converer, 0);
                break;
            case 3:
                byte_converer[0] = (byte)this.ReadOctetAsInt();
                byte_converer[1] = (byte)this.ReadOctetAsInt();
                byte_converer[2] = (byte)this.ReadOctetAsInt();
                byte_converer[3] = 0x00;
                byte_converer[4] = 0x00;
                byte_converer[5] = 0x00;
                byte_converer[6] = 0x00;
                byte_converer[7] = 0x00;
                u_integer = System.BitConverter.ToInt64(byte_converer, 0);
                break;
            case 4:
                byte_converer[0] = (byte)this.ReadOctetAsInt();
                byte_converer[1] = (byte)this.ReadOctetAsInt();
                byte_converer[2] = (byte)this.ReadOctetAsInt();
                byte_converer[3] = (byte)this.ReadOctetAsInt();
                byte_converer[4] = 0x00;
                byte_converer[5] = 0x00;
                byte_converer[6] = 0x00;
                byte_converer[7] = 0x00;
                u_integer = System.BitConverter.ToInt64(byte_converer, 0);
                break;
            case 5:
                byte_converer[0] = (byte)this.ReadOctetAsInt();
                byte_converer[1] = (byte)this.ReadOctetAsInt();
                byte_converer[2] = (byte)this.ReadOctetAsInt();
                byte_converer[3] = (byte)this.ReadOctetAsInt();
                byte_converer[4] = (byte)this.ReadOctetAsInt();
                byte_converer[5] = 0x00;
                byte_converer[6] = 0x00;
                byte_converer[7] = 0x00;
                u_integer = System.BitConverter.ToInt64(byte_converer, 0);
                break;
            case 6:
                byte_converer[0] = (byte)this.ReadOctetAsInt();
                byte_converer[1] = (byte)this.ReadOctetAsInt();
                byte_converer[2] = (byte)this.ReadOctetAsInt();
                byte_converer[3] = (byte)this.ReadOctetAsInt();
                byte_converer[4] = (byte)this.ReadOctetAsInt();
                byte_converer[5] = (byte)this.ReadOctetAsInt();
                byte_converer[6] = 0x00;
                byte_converer[7] = 0x00;
                u_integer = System.BitConverter.ToInt64(byte_converer, 0);
                break;
            case 7:
                byte_converer[0] = (byte)this.ReadOctetAsInt();
                byte_converer[1] = (byte)this.ReadOctetAsInt();
                byte_converer[2] = (byte)this.ReadOctetAsInt();
                byte_converer[3] = (byte)this.ReadOctetAsInt();
                byte_converer[4] = (byte)this.ReadOctetAsInt();
                byte_converer[5] = (byte)this.ReadOctetAsInt();
                byte_converer[6] = (byte)this.ReadOctetAsInt();
                byte_converer[7] = 0x00;
                u_integer = System.BitConverter.ToInt64(byte_converer, 0);
                break;
            default:
                u_integer = 0x00;
                break;
        }
        return (u_integer);
    }

    /// <summary>
    /// Assembles three single bits with the first one read as the highest: bits 1, 0, 1 give 5.
    /// </summary>
    public int ReadTag3Bits()
    {
        int uno, dos, tres;
        int bveran = 0;
        uno = ReadOneBit();
        dos = ReadOneBit();
        tres = ReadOneBit();
        bveran |= uno << 2;
        bveran |= dos << 1;
        bveran |= tres;
        return (bveran);
    }

    /// <summary>
    /// Skips the rest of the current byte and stays put when already on a boundary; it moves the
    /// read cursor only, since it advances through NextIndex.
    /// </summary>
    public void AlignToByte()
    {
        if (index > 0)
        {
            this.NextIndex(8 - index);
        }
    }

    /// <summary>
    /// Tag 0 means eight raw bytes follow, 1 means 1.0, 2 means 0.0; tag 3 also gives 0.0.
    /// </summary>
    public double ReadDoubleTagged()
    {
        double flot;
        int switchy = this.ReadTwoBits();
        switch (switchy)
        {
            case 0:
                flot = this.ReadDoubleRaw();
                break;
            case 1:
                flot = 1.0d;
                break;
            case 2:
                flot = 0.0d;
                break;
            default:
                flot = 0.0d;
                break;
        }
        return (flot);
    }

    /// <summary>
    /// -0.0 compares equal to 0, so it is written as tag 2 and reads back as +0.0; NaN matches
    /// neither test and is written raw.
    /// </summary>
    public void WriteDoubleTagged(double valuefloat)
    {
        

        if (valuefloat == 0d)
        {
            this.WriteTwoBits(0x02);
            return;
        }
        if (valuefloat == 1.0d)
        {
            this.WriteTwoBits(0x01);
            return;
        }

        this.WriteTwoBits(0x00);
        this.WriteDoubleRaw(valuefloat);


    }

    /// <summary>
    /// Rebuilds a double from the previous value floated and a two-bit tag: 0 repeats it, 1
    /// replaces its low four bytes, 2 replaces bytes 4 and 5 and then 0 to 3 in that stream order
    /// while keeping bytes 6 and 7, and 3 reads all eight bytes.
    /// </summary>
    public double ReadDoubleDelta(double floated)
    {
        double write_back;
        int switchy = this.ReadTwoBits();
        byte[] protow;
        switch (switchy)
        {
            case 0:
                write_back = floated;                    
                break;
            case 1:
                protow = System.BitConverter.GetBytes(floated);
                protow[0] = (byte)this.ReadOctetAsInt();
                protow[1] = (byte)this.ReadOctetAsInt();
                protow[2] = (byte)this.ReadOctetAsInt();
                protow[3] = (byte)this.ReadOctetAsInt();                    
                write_back = System.BitConverter.ToDouble(protow, 0);
                break;
            case 2:
                protow = System.BitConverter.GetBytes(floated);
                protow[4] = (byte)this.ReadOctetAsInt();
                protow[5] = (byte)this.ReadOctetAsInt();                    
                protow[0] = (byte)this.ReadOctetAsInt();
                protow[1] = (byte)this.ReadOctetAsInt();
                protow[2] = (byte)this.ReadOctetAsInt();
                protow[3] = (byte)this.ReadOctetAsInt();
                write_back = System.BitConverter.ToDouble(protow, 0);                    
                break;
            case 3:
                write_back = this.ReadDoubleRaw();
                break;
            default:
                write_back = 0.0d;
                break;
        }
        return (write_back);
    }

    /// <summary>
    /// Compares the new and previous values byte by byte from byte 7 downward, counts the matching
    /// top bytes in indicador, and then picks the tag ReadDoubleDelta expects.
    /// </summary>
    public void WriteDoubleDelta(double valuefloat, double valorviejo)
    {
        byte[] protoobjetivo;
        byte[] protoguardado;            
        int indicador = 0;
        protoobjetivo = System.BitConverter.GetBytes(valuefloat);
        protoguardado = System.BitConverter.GetBytes(valorviejo);

        // The nested tests stop at the first mismatch, so indicador is the length of the shared
        // run from the top: 0 when byte 7 differs, 8 when all match. With 1.0 previous and 1.5
        // new, byte 7 is 0x3F in both but byte 6 is 0xF0 against 0xF8, so indicador is 1 and tag 3
        // is used.
        if (protoobjetivo[7] == protoguardado[7]) { indicador = 1; if (protoobjetivo[6] == protoguardado[6]) { indicador = 2; if (protoobjetivo[5] == protoguardado[5]) { indicador = 3; if(protoobjetivo[4] == protoguardado[4]) {indicador = 4; if(protoobjetivo[3] == protoguardado[3]){indicador = 5; if(protoobjetivo[2] == protoguardado[2]){indicador = 6; if(protoobjetivo[1] == protoguardado[1]){indicador = 7; if(protoobjetivo[0] == protoguardado[0]){indicador = 8; } } } } } } } }

        if (indicador == 8)
        {
            this.WriteTwoBits(0x00);
            return;
        }
        // At least bytes 4 to 7 match, so only bytes 0 to 3 are sent, even when more of them also
        // match.
        if (indicador >=4 && indicador <=7)
        {
            this.WriteTwoBits(0x01);
            this.WriteOctetAsInt(protoobjetivo[0]);
            this.WriteOctetAsInt(protoobjetivo[1]);                
            this.WriteOctetAsInt(protoobjetivo[2]);                
            this.WriteOctetAsInt(protoobjetivo[3]);
            return;
        }

        // Bytes 6 and 7 match; bytes 4 and 5 go first, then 0 to 3, the order ReadDoubleDelta
        // reads them in.
        if (indicador >= 2 && indicador <= 3)
        {
            this.WriteTwoBits(0x02);
            this.WriteOctetAsInt(protoobjetivo[4]);
            this.WriteOctetAsInt(protoobjetivo[5]);
            this.WriteOctetAsInt(protoobjetivo[0]);
            this.WriteOctetAsInt(protoobjetivo[1]);
            this.WriteOctetAsInt(protoobjetivo[2]);
            this.WriteOctetAsInt(protoobjetivo[3]);
            return;
        }               

        // Byte 7 or byte 6 differs, so all eight bytes are sent.
        if (indicador >= 0 && indicador <= 1)
        {
            this.WriteTwoBits(0x03);
            this.WriteOctetAsInt(protoobjetivo[0]);
            this.WriteOctetAsInt(protoobjetivo[1]);
            this.WriteOctetAsInt(protoobjetivo[2]);
            this.WriteOctetAsInt(protoobjetivo[3]);
            this.WriteOctetAsInt(protoobjetivo[4]);
            this.WriteOctetAsInt(protoobjetivo[5]);
            this.WriteOctetAsInt(protoobjetivo[6]);
            this.WriteOctetAsInt(protoobjetivo[7]);
            return;
        }       

    }

    /// <summary>
    /// Each coordinate is decoded against its own previous value, in X, Y, Z order.
    /// </summary>
    public Point3d ReadPoint3dDelta(double previousX, double previousY, double previousZ)
    {
        Point3d point = new Point3d();

        point.X = this.ReadDoubleDelta(previousX);
        point.Y = this.ReadDoubleDelta(previousY);
        point.Z = this.ReadDoubleDelta(previousZ);

        return (point);
    }

    /// <summary>
    /// Two tagged doubles, X then Y.
    /// </summary>
    public Point2d ReadPoint2dDouble()
    {
        Point2d quecca = new Point2d();

        quecca.X = this.ReadDoubleTagged();
        quecca.Y = this.ReadDoubleTagged();
        
        return (quecca);
    }

    /// <summary>
    /// Three tagged doubles, X, Y, Z.
    /// </summary>
    public Point3d ReadPoint3dDouble()
    {
        Point3d quecca = new Point3d();

        quecca.X = this.ReadDoubleTagged();
        quecca.Y = this.ReadDoubleTagged();
        quecca.Z = this.ReadDoubleTagged();

        return (quecca);
    }
    /// <summary>
    /// Writes the form ReadPoint3dDouble reads.
    /// </summary>
    public void WritePoint3dDouble(Point3d quecca)
    {
        this.WriteDoubleTagged(quecca.X);
        this.WriteDoubleTagged(quecca.Y);
        this.WriteDoubleTagged(quecca.Z);

        return;
    }

    /// <summary>
    /// Full eight-byte doubles without tags.
    /// </summary>
    public Point2d ReadPoint2dRaw()
    {
        Point2d quecca = new Point2d();

        quecca.X = this.ReadDoubleRaw();
        quecca.Y = this.ReadDoubleRaw();

        return (quecca);
    }

    public Point3d ReadPoint3dRaw()
    {
        Point3d quecca = new Point3d();

        quecca.X = this.ReadDoubleRaw();
        quecca.Y = this.ReadDoubleRaw();
        quecca.Z = this.ReadDoubleRaw();
        return (quecca);
    }

    public void WritePoint2dRaw(Point2d quecca)
    {
        this.WriteDoubleRaw(quecca.X);
        this.WriteDoubleRaw(quecca.Y);
        return;
    }

    public void WritePoint3dRaw(Point3d quecca)
    {
        this.WriteDoubleRaw(quecca.X);
        this.WriteDoubleRaw(quecca.Y);
        this.WriteDoubleRaw(quecca.Z);
        return;
    }

    public double ReadDouble()
    {
        return (this.ReadDoubleRaw());
    }

    public void WriteDouble(double quecca)
    {
        this.WriteDoubleRaw(quecca);            

        return;
    }
    
    #endregion

    /// <summary>
    /// A set bit means the value is 0.0 and nothing else follows; a clear bit is followed by a
    /// tagged double.
    /// </summary>
    public double ReadOptionalDouble()
    {
        double Value;
        int foto = this.ReadOneBit();
        if (foto == 0)
        {
            Value = this.ReadDoubleTagged();
        }
        else
        {
            Value = 0.0d;
        }
        return (Value);
    }

    /// <summary>
    /// Zero costs one bit; any other value costs one bit plus its tagged form.
    /// </summary>
    public void WriteOptionalDouble(double quecca)
    {
        if (quecca == 0)
        {
            this.WriteOneBit(0x01);
        }
        else
        {
            this.WriteOneBit(0x00);
            this.WriteDoubleTagged(quecca);
        }
    }

    /// <summary>
    /// A set bit stands for the point (0, 0, 1); otherwise three tagged doubles follow.
    /// </summary>
    public Point3d ReadOptionalUnitZ()
    {
        Point3d Value;
        int int1 = this.ReadOneBit();
        if (int1 == 0)
        {
            Value = this.ReadPoint3dDouble();
        }
        else
        {
            Value = new Point3d();

            Value.X = 0d;
            Value.Y = 0d;
            Value.Z = 1.0d;
        }
        return (Value);
    }

    /// <summary>
    /// Only the exact point (0, 0, 1) takes the one-bit form.
    /// </summary>
    public void WriteOptionalUnitZ(Point3d quecca)
    {
        
        if ((quecca.X == 0) && (quecca.Y == 0) && (quecca.Z == 1.0d))
        {
            this.WriteOneBit(0x01);
        }
        else
        {
            this.WriteOneBit(0x00);
            this.WritePoint3dDouble(quecca);
        }
    }

    /// <summary>
    /// Absolute bit offset: byte 2 at index 3 gives 19, the same count StartReadingAtBit takes.
    /// </summary>
    public int GetBitPosition()
    {
        int Value = (this.position * 8) + this.index; 
        return (Value);
    }

    /// <summary>
    /// Tag 0 is one byte, tag 1 one byte plus 496, tags 2 and 3 a signed 16-bit value.
    /// </summary>
    public int ReadTaggedInt()
    {
        int Value = 0;
        int Value2 = this.ReadTwoBits();
        int gancho = Value2;
        switch (gancho)
        {
            case 0:
                Value = this.ReadOctetAsInt();
                break;
            case 1:
                Value = this.ReadOctetAsInt() + 496;
                break;
            case 2:
                Value = this.ReadInt16Raw();
                break;
            case 3:
                Value = this.ReadInt16Raw();
                break;

        }
        return (Value);
    }

    /// <summary>
    /// Uses only tags 0 and 2: values up to 127 take one byte, the rest are written as unsigned 16
    /// bits.
    /// </summary>
    public void WriteTaggedInt(int value)
    {
        if (value <= 127)
        {
            this.WriteTwoBits(0x00);
            this.WriteOctetAsInt((byte)value);
            return;
        }
        this.WriteTwoBits(0x02);
        this.WriteUInt16(value);

    }

    /// <summary>
    /// Core byte read. The mask takes the eight bits from index onward across both halves of cache,
    /// and shifting right by 8 - index brings them to bits 0 to 7: at index 3 the mask is 0x1FE0
    /// and the shift 5.
    /// </summary>
    private int ReadOctetAsInt()
    {
        int Value;
        ushort end = (ushort)(cache & this.mask_more_1[index]);
        Value = (int)(end >> (8 - this.index)); 
        // Advancing by 8 always crosses exactly one byte boundary and leaves index unchanged.
        this.NextIndex(8);
        return (Value);
    }

    /// <summary>
    /// Core byte append. Shifting left by 8 - index puts the byte's top bits into the rest of the
    /// current byte and its remainder into the low half: at index 3, 0xAB becomes 0x1560, where
    /// 0x15 completes the current byte and 0x60 starts the next.
    /// </summary>
    private void WriteOctetAsInt(byte value)
    {
        ushort end = (ushort)value;
        end = (ushort)(end << (8 - index));
        cache = (ushort)(cache | end);
        this.NextIndexAppend(8);
    }

    /// <summary>
    /// In-place variant: first clears the eight target bits (0xFF00 &gt;&gt; index) so the array's
    /// old bits are replaced rather than ORed into, then advances with NextIndexW, which stores
    /// completed bytes back into proxy.
    /// </summary>
    private void WriteOctetAsIntH(byte value)
    {
        ushort end = (ushort)value;
        end = (ushort)(end << (8 - index));
        cache = (ushort)((cache & ~(0xFF00 >> index)) | end);
        this.NextIndexW(8);
    }

    /// <summary>
    /// The first byte read goes to index 0 of the BitConverter input; ToInt16 yields a signed
    /// value, so 0xFF, 0xFF gives -1.
    /// </summary>
    private int ReadInt16Raw()
    {
        int Value;
        byte[] zerega = new byte[2];
        zerega[0] = (byte)this.ReadOctetAsInt();
        zerega[1] = (byte)this.ReadOctetAsInt();            
        Value = System.BitConverter.ToInt16(zerega, 0);
        return (Value);
    }

    /// <summary>
    /// GetBytes on the int yields four bytes; only the first two are written.
    /// </summary>
    private void WriteInt16Raw(int value)
    {
        byte[] byte_boot;
        byte_boot = System.BitConverter.GetBytes(value);
        this.WriteOctetAsInt(byte_boot[0]);
        this.WriteOctetAsInt(byte_boot[1]);
    }

    /// <summary>
    /// The same two bytes as ReadInt16Raw but unsigned: 0xFF, 0xFF gives 65535.
    /// </summary>
    private int ReadUInt16Raw()
    {
        int Value;
        byte[] pair = new byte[2];
        pair[0] = (byte)this.ReadOctetAsInt();
        pair[1] = (byte)this.ReadOctetAsInt();
        
        Value = System.BitConverter.ToUInt16(pair, 0);
        return (Value);
    }

    private void WriteUInt16Raw(int value)
    {
        byte[] byte_boot;
        ushort shorty = (ushort)value;
        byte_boot = System.BitConverter.GetBytes(shorty);
        this.WriteOctetAsInt(byte_boot[0]);
        this.WriteOctetAsInt(byte_boot[1]);
    }

    /// <summary>
    /// The first byte read goes to index 1 and so becomes the high byte: 0x12, 0x34 gives 0x1234.
    /// </summary>
    private int ReadUInt16BigEndianRaw()
    {
        int Value;
        byte[] pair = new byte[2];
        pair[1] = (byte)this.ReadOctetAsInt();
        pair[0] = (byte)this.ReadOctetAsInt();

        Value = System.BitConverter.ToUInt16(pair, 0);
        return (Value);
    }

    /// <summary>
    /// Writes the high byte first, the order ReadUInt16BigEndianRaw reads.
    /// </summary>
    private void WriteUInt16BigEndianRaw(int value)
    {
        byte[] byte_boot;
        ushort shorty = (ushort)value;
        byte_boot = System.BitConverter.GetBytes(shorty);
        this.WriteOctetAsInt(byte_boot[1]);
        this.WriteOctetAsInt(byte_boot[0]);
    }

    private int ReadInt32Raw()
    {
        int Value;
        byte[] Channel = new byte[4];
        Channel[0] = (byte)this.ReadOctetAsInt();
        Channel[1] = (byte)this.ReadOctetAsInt();
        Channel[2] = (byte)this.ReadOctetAsInt();
        Channel[3] = (byte)this.ReadOctetAsInt();
        Value = System.BitConverter.ToInt32(Channel, 0);
        return (Value);
    }

    private void WriteInt32Raw(int value)
    {
        byte[] byte_boot;

        byte_boot = System.BitConverter.GetBytes(value);
        this.WriteOctetAsInt(byte_boot[0]);
        this.WriteOctetAsInt(byte_boot[1]);
        this.WriteOctetAsInt(byte_boot[2]);
        this.WriteOctetAsInt(byte_boot[3]);
    }

    /// <summary>
    /// Same byte order as WriteInt32Raw, but written through the in-place path into proxy.
    /// </summary>
    private void WriteInt32ToArrayRaw(int value)
    {
        byte[] byte_boot;

        byte_boot = System.BitConverter.GetBytes(value);
        this.WriteOctetAsIntH(byte_boot[0]);
        this.WriteOctetAsIntH(byte_boot[1]);
        this.WriteOctetAsIntH(byte_boot[2]);
        this.WriteOctetAsIntH(byte_boot[3]);
    }

    private uint ReadUInt32Raw()
    {
        uint Value;
        byte[] octets = new byte[4];
        octets[0] = (byte)this.ReadOctetAsInt();
        octets[1] = (byte)this.ReadOctetAsInt();
        octets[2] = (byte)this.ReadOctetAsInt();
        octets[3] = (byte)this.ReadOctetAsInt();
        Value = System.BitConverter.ToUInt32(octets, 0);
        return (Value);
    }

    private void WriteUInt32Raw(uint value)
    {
        byte[] byte_boot;
        byte_boot = System.BitConverter.GetBytes(value);
        this.WriteOctetAsInt(byte_boot[0]);
        this.WriteOctetAsInt(byte_boot[1]);
        this.WriteOctetAsInt(byte_boot[2]);
        this.WriteOctetAsInt(byte_boot[3]);
    }

    /// <summary>
    /// Eight bytes in stream order, converted by BitConverter.
    /// </summary>
    private double ReadDoubleRaw()
    {
        double Value;
        byte[] octets = new byte[8];
        octets[0] = (byte)this.ReadOctetAsInt();
        octets[1] = (byte)this.ReadOctetAsInt();
        octets[2] = (byte)this.ReadOctetAsInt();
        octets[3] = (byte)this.ReadOctetAsInt();
        octets[4] = (byte)this.ReadOctetAsInt();
        octets[5] = (byte)this.ReadOctetAsInt();
        octets[6] = (byte)this.ReadOctetAsInt();
        octets[7] = (byte)this.ReadOctetAsInt();
        Value = System.BitConverter.ToDouble(octets, 0);
        return (Value);
    }

    /// <summary>
    /// Writes the eight BitConverter bytes of value in array order, the order ReadDoubleRaw reads
    /// them in.
    /// </summary>
    private void WriteDoubleRaw(double value)
    {
        byte[] delimitador_byte;
        delimitador_byte = System.BitConverter.GetBytes(value); 

        this.WriteOctetAsInt(delimitador_byte[0]);
        this.WriteOctetAsInt(delimitador_byte[1]);
        this.WriteOctetAsInt(delimitador_byte[2]);
        this.WriteOctetAsInt(delimitador_byte[3]);
        this.WriteOctetAsInt(delimitador_byte[4]);
        this.WriteOctetAsInt(delimitador_byte[5]);
        this.WriteOctetAsInt(delimitador_byte[6]);
        this.WriteOctetAsInt(delimitador_byte[7]);
    }

    /// <summary>
    /// Eight bytes in stream order, converted to a signed value.
    /// </summary>
    private long ReadInt64Raw()
    {
        long long_value;
        byte[] byte_delimitador = new byte[8];
        byte_delimitador[0] = (byte)this.ReadOctetAsInt();
        byte_delimitador[1] = (byte)this.ReadOctetAsInt();
        byte_delimitador[2] = (byte)this.ReadOctetAsInt();
        byte_delimitador[3] = (byte)this.ReadOctetAsInt();
        byte_delimitador[4] = (byte)this.ReadOctetAsInt();
        byte_delimitador[5] = (byte)this.ReadOctetAsInt();
        byte_delimitador[6] = (byte)this.ReadOctetAsInt();
        byte_delimitador[7] = (byte)this.ReadOctetAsInt();

        long_value = System.BitConverter.ToInt64(byte_delimitador, 0);
        return (long_value);
    }

    private void WriteInt64Raw(long value)
    {
        byte[] byte_boot;
        byte_boot = System.BitConverter.GetBytes(value);
        this.WriteOctetAsInt(byte_boot[0]);
        this.WriteOctetAsInt(byte_boot[1]);
        this.WriteOctetAsInt(byte_boot[2]);
        this.WriteOctetAsInt(byte_boot[3]);
        this.WriteOctetAsInt(byte_boot[4]);
        this.WriteOctetAsInt(byte_boot[5]);
        this.WriteOctetAsInt(byte_boot[6]);
        this.WriteOctetAsInt(byte_boot[7]);
    }

    /// <summary>
    /// Eight bytes in stream order, converted to an unsigned value.
    /// </summary>
    private ulong ReadUInt64Raw()
    {
        ulong Value;
        byte[] octets = new byte[8];
        octets[0] = (byte)this.ReadOctetAsInt();
        octets[1] = (byte)this.ReadOctetAsInt();
        octets[2] = (byte)this.ReadOctetAsInt();
        octets[3] = (byte)this.ReadOctetAsInt();
        octets[4] = (byte)this.ReadOctetAsInt();
        octets[5] = (byte)this.ReadOctetAsInt();
        octets[6] = (byte)this.ReadOctetAsInt();
        octets[7] = (byte)this.ReadOctetAsInt();
        Value = System.BitConverter.ToUInt64(octets, 0);
        return (Value);
    }

    private void WriteUInt64Raw(ulong value)
    {
        byte[] byte_boot;
        byte_boot = System.BitConverter.GetBytes(value);
        this.WriteOctetAsInt(byte_boot[0]);
        this.WriteOctetAsInt(byte_boot[1]);
        this.WriteOctetAsInt(byte_boot[2]);
        this.WriteOctetAsInt(byte_boot[3]);
        this.WriteOctetAsInt(byte_boot[4]);
        this.WriteOctetAsInt(byte_boot[5]);
        this.WriteOctetAsInt(byte_boot[6]);
        this.WriteOctetAsInt(byte_boot[7]);
    }
}
