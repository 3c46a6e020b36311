/*
 * Compresses bytes into a stream of back-reference and literal opcodes, and decompresses such a
 * stream into a buffer of known size. Both directions use the shared fields source and
 * sourcePosition as their cursor, so one instance must not run both at the same time. Compress
 * hashes four bytes at each position into a 32768-slot table of earlier positions. It holds back
 * each match until it knows how many literals follow, because the low two bits of a match's first
 * byte carry that count. The stream ends with the bytes 17, 0, 0, which Decompress requires as its
 * terminator. ObjectIndexReader, alongside, reads CRC-checked sections of delta-encoded
 * handle/offset pairs.
 */
using System;
using System.Collections.Generic;
using PelvoLix.Zaldezo;
using PelvoLix.Zaldezo.Exceptions;
/// <summary>
/// Compresses and decompresses section data with an LZ77-style algorithm.
/// </summary>

internal sealed class Lz77Codec
{

    /// <summary>
    /// Maps a 15-bit hash of four bytes to the most recent source position that produced it. A slot
    /// holding emptySlot has never been written.
    /// </summary>
    private uint[] hashTable;

    /// <summary>
    /// Decompression target, allocated at the expected decompressed length; every copy is
    /// bounds-checked against it.
    /// </summary>
    private byte[] output;

    /// <summary>
    /// Raw input while compressing, compressed stream while decompressing.
    /// </summary>
    private byte[] source;

    private List<byte> compressed;

    private uint outputPosition;

    private uint sourceLength;

    /// <summary>
    /// Start of the literal run not yet written; the bytes from here up to sourcePosition are
    /// pending literals.
    /// </summary>
    private uint literalStart;

    private uint sourcePosition;

    /// <summary>
    /// Marks unused hash slots. It is set to length + 1, so it can never equal a real position.
    /// </summary>
    private uint emptySlot;

    public Lz77Codec()
    {
    }

    /// <summary>
    /// Returns the compressed form of the first length bytes of data. For example, with length 10
    /// the loop never runs; WriteLiterals emits 7 (for a count of 10), then the 10 raw bytes, then
    /// 17, 0, 0.
    /// </summary>
    public List<byte> Compress(byte[] data, int length)
    {
        emptySlot = ((uint) (length + 1));
        hashTable = new uint[32768];
        uint previousLength;
        uint previousOffset;
        uint matchLength;
        uint matchOffset;
        uint literalCount;
        int i;
        for (i = 0;i < 32768; i++)
        {
            hashTable[i] = emptySlot;
        }

        source = data;
        compressed = new List<byte>();
        sourceLength = ((uint) (length));
        literalStart = 0u;
        // Scanning starts at 4, so the literal run before the first match is at least four bytes
        // long and gets its own length byte, which is the only literal form the decoder accepts
        // before any match.
        sourcePosition = 4u;
        previousLength = 0u;
        previousOffset = 0u;
        matchLength = 0u;
        matchOffset = 0u;
        // Keeps at least 20 bytes ahead, so the four-byte reads in FindMatch and CompareMatch stay
        // inside the data; the tail is flushed as literals.
        while (sourcePosition + 19u < sourceLength)
        {
            if (FindMatch(ref matchLength, ref matchOffset))
            {
                literalCount = sourcePosition - literalStart;
                // The previous match is written only now, once the literal count that follows it
                // is known, because WriteMatch packs small counts into the match's first byte.
                if (previousLength != 0u)
                {
                    WriteMatch(previousOffset, previousLength, literalCount);
                }

                WriteLiterals(literalCount);
                sourcePosition += matchLength;
                literalStart = sourcePosition;
                previousLength = matchLength;
                previousOffset = matchOffset;
            }
            else
            {
                sourcePosition++;
            }
        }

        // Writes the held-back match and the final literal run; the match may have reached the end
        // of the data, leaving a count of 0.
        literalCount = sourceLength - literalStart;
        if (previousLength != 0u)
        {
            WriteMatch(previousOffset, previousLength, literalCount);
        }

        WriteLiterals(literalCount);
        compressed.Add(((byte) (17)));
        compressed.Add(((byte) (0)));
        compressed.Add(((byte) (0)));
        return compressed;
    }

    /// <summary>
    /// Probes the hash slot for the four bytes at sourcePosition. If CompareMatch rejects that
    /// candidate, it probes one alternate slot derived from the hash. The last slot probed is then
    /// overwritten with the current position. Only matches of 3 or more bytes count.
    /// </summary>
    private bool FindMatch(ref uint length, ref uint offset)
    {
        uint hash;
        uint candidate;
        length = 0u;
        offset = 0u;
        bool found = false;
        hash = ((uint) (HashBytes(source[((int) (sourcePosition))], source[((int) (sourcePosition + 1u))], source[((int) (sourcePosition + 2u))], source[((int) (sourcePosition + 3u))])));
        candidate = hashTable[((int) (hash))];
        if (candidate != emptySlot)
        {
            if (!CompareMatch(candidate, ref length, ref offset))
            {
                // & binds tighter than ^, so the alternate slot is (hash & 2047) ^ 16415, always
                // between 16384 and 18431. For example, hash 5000 gives 904 ^ 16415 = 17303.
                hash = ((uint) (hash & 2047 ^ 16415));
                candidate = hashTable[((int) (hash))];
                if (candidate != emptySlot)
                {
                    CompareMatch(candidate, ref length, ref offset);
                }
            }
        }

        hashTable[((int) (hash))] = sourcePosition;
        if (length >= 3u)
        {
            found = true;
        }

        return found;
    }

    /// <summary>
    /// Sets offset to the backward distance and reports whether the candidate passed the distance
    /// checks. The result can be true while length stays 0 when the first three bytes differ, and
    /// in that case FindMatch makes no second probe.
    /// </summary>
    private bool CompareMatch(uint candidate, ref uint length, ref uint offset)
    {
        uint candidateIndex;
        uint currentIndex;
        byte candidateByte;
        byte currentByte;
        int equal;
        bool accepted = false;
        offset = sourcePosition - candidate;
        // 49151 = 16384 + 32767, the largest distance that the far form of WriteMatch can encode
        // in 15 bits.
        if (offset <= 49151u)
        {
            // For distances above 1024, the fourth byte must also agree. Any such match is
            // therefore at least 4 long, so its far-form opcode is at least 18 and never the
            // terminator 17.
            if (offset <= 1024u || source[((int) (sourcePosition + 3u))] == source[((int) (candidate + 3u))])
            {
                accepted = true;
                if (source[((int) (sourcePosition))] == source[((int) (candidate))] && source[((int) (sourcePosition + 1u))] == source[((int) (candidate + 1u))] && source[((int) (sourcePosition + 2u))] == source[((int) (candidate + 2u))])
                {
                    length = 3u;
                    candidateIndex = candidate + 3u;
                    currentIndex = sourcePosition + 3u;
                    // The candidate is always behind the current position, so the match may
                    // overlap the bytes being matched; the decoder's forward copy reproduces this.
                    while (currentIndex < sourceLength)
                    {
                        currentByte = source[((int) (currentIndex))];
                        candidateByte = source[((int) (candidateIndex))];
                        currentIndex++;
                        candidateIndex++;
                        equal = candidateByte == currentByte ? 1 : 0;
                        if (equal == 0)
                        {
                            break;
                        }

                        length += 1u;
                    }
                }
            }
        }

        return accepted;
    }

    /// <summary>
    /// Mixes the four bytes with shifts and multiplications by 32, then adds the value shifted
    /// right by 5. Masking with 32767 keeps the result a valid index into the table.
    /// </summary>
    private int HashBytes(byte first, byte second, byte third, byte fourth)
    {
        int hash = (first ^ 32 * (second ^ 32 * (third ^ fourth << 6))) + ((first ^ 32 * (second ^ 32 * (third ^ fourth << 6))) >> 5) & 32767;
        return hash;
    }

    /// <summary>
    /// Emits a match as a long form (length 15 or more, or distance above 1024) or as a two-byte
    /// short form. The literal count that follows is ORed into the low bits of the first offset
    /// byte.
    /// </summary>
    private void WriteMatch(uint offset, uint length, uint literalCount)
    {
        uint encodedOffset;
        uint firstByte = 0u;
        uint secondByte = 0u;
        if (length >= 15u || offset > 1024u)
        {
            // For distances above 16384, bit 14 of offset − 16384 goes into opcode bit 3, and the
            // length field has 3 bits, above which it is extended beyond 9.
            if (offset > 16384u)
            {
                encodedOffset = offset - 16384u;
                WriteLengthOpcode(((byte) (encodedOffset >> 11 & 8u | 16u)), length, 9u);
            }
            else
            {
                encodedOffset = offset - 1u;
                // For distances up to 16384, offset − 1 fits in 14 bits and the length field is 5
                // bits wide, extended beyond 33.
                WriteLengthOpcode(((byte) (32)), length, 33u);
            }

            // Byte truncation keeps the low 6 offset bits in bits 2–7 of firstByte; secondByte
            // takes the next 8 bits.
            firstByte = 4u * encodedOffset;
            secondByte = encodedOffset >> 6;
        }
        else
        {
            // Offset 10, length 5, two literals: shortOffset 9, firstByte 4·1 | 16·6 = 100, then
            // |2 = 102, secondByte 2. Since length ≥ 3, the opcode is at least 64.
            uint shortOffset = offset - 1u;
            firstByte = 4u * (shortOffset & 3u) | 16u * (length + 1u);
            secondByte = shortOffset >> 2;
        }

        // Runs of four or more literals leave these bits 0 and carry their own length byte
        // instead.
        if (literalCount < 4u)
        {
            firstByte |= literalCount;
        }

        compressed.Add(((byte) (firstByte)));
        compressed.Add(((byte) (secondByte)));
    }

    /// <summary>
    /// Runs of one to three bytes get no length byte, because their count rides in the preceding
    /// match. Longer runs store count − 1 through WriteLengthOpcode, with a zero high nibble.
    /// </summary>
    private void WriteLiterals(uint count)
    {
        if (count != 0u)
        {
            if (count > 3u)
            {
                WriteLengthOpcode(((byte) (0)), count - 1u, 17u);
            }

            for (int i = 0; i < ((long) (((ulong) (count)))); i++)
            {
                compressed.Add(source[((long) (((ulong) (literalStart)))) + i]);
            }
        }
    }

    /// <summary>
    /// Stores length − 2 in the opcode's low bits when length ≤ threshold. Otherwise it writes the
    /// bare opcode (field 0) followed by an extension of length − threshold. Far form, length 12:
    /// byte 16, then byte 3.
    /// </summary>
    private void WriteLengthOpcode(byte opcode, uint length, uint threshold)
    {
        if (length > threshold)
        {
            compressed.Add(opcode);
            WriteLengthExtension(length - threshold);
        }
        else
        {
            byte code = ((byte) (opcode | length - 2u));
            compressed.Add(code);
        }
    }

    /// <summary>
    /// Each zero byte adds 255, and the final byte is 1–255, never 0, because the decoder keeps
    /// reading on zeros. For example, 600 is written as 0, 0, 90.
    /// </summary>
    private void WriteLengthExtension(uint remaining)
    {
        while (remaining > 255u)
        {
            remaining -= 255u;
            compressed.Add(((byte) (0)));
        }

        compressed.Add(((byte) (remaining)));
    }

    /// <summary>
    /// Decodes compressedLength bytes of data into a new array of decompressedLength bytes. Each
    /// loop first copies the literals announced by the previous opcode, then reads one opcode and
    /// performs its back-reference copy. If the input ends without the terminator, the array is
    /// returned with unfilled bytes left at zero.
    /// </summary>
    public byte[] Decompress(byte[] data, int compressedLength, int decompressedLength)
    {
        source = data;
        sourcePosition = 0u;
        output = new byte[decompressedLength];
        outputPosition = 0u;
        byte opcode, secondByte;
        int copyLength, copyOffset;
        uint outputLength = ((uint) (decompressedLength));
        uint inputLength = ((uint) (compressedLength));
        opcode = 0;
        secondByte = 0;
        copyOffset = 0;
        copyLength = 0;
        while (true)
        {
            if (sourcePosition >= inputLength)
            {
                break;
            }

            copyOffset = 0;
            copyLength = 0;
            // For long forms, opcode has already been replaced by the first offset byte, whose low
            // two bits hold the literal count. At the start, opcode is 0, which allows an initial
            // run with a length byte.
            CopyLiterals(opcode);
            byte[] input = source;
            uint index;
            sourcePosition = (index = sourcePosition) + 1u;
            opcode = input[((int) (index))];
            // The terminator 17 must be followed by two zero bytes; anything else throws
            // FileCorruptException.
            if (opcode == 17)
            {
                if (source[((int) (sourcePosition))] != 0)
                {
                    throw new FileCorruptException(StringLookup.GetString(-704703175));
                }

                sourcePosition++;
                if (source[((int) (sourcePosition))] == 0)
                {
                    break;
                }
                else
                {
                    throw new FileCorruptException(StringLookup.GetString(-704703206));
                }
            }

            if (outputPosition >= outputLength)
            {
                throw new FileCorruptException(StringLookup.GetString(-704703753));
            }

            // Opcodes 16–63 are long forms; 64 and above are short forms, whose length is the high
            // nibble − 1.
            if (opcode >= 16 && opcode < 64)
            {
                if (opcode >= 32)
                {
                    ReadLength(ref copyLength, opcode, 31);
                    ReadTwoByteOffset(ref opcode, ref secondByte, ref copyOffset);
                    copyOffset++;
                }
                else
                {
                    ReadLength(ref copyLength, opcode, 7);
                    // Restores bit 14 from opcode bit 3. For example, opcode 24 yields 16384
                    // before the offset bytes are added, plus 16384 after, giving a distance of at
                    // least 32768.
                    copyOffset = (opcode & 8) << 11;
                    ReadTwoByteOffset(ref opcode, ref secondByte, ref copyOffset);
                    copyOffset += 16384;
                }
            }
            else
            {
                byte[] nextInput = source;
                uint nextIndex;
                sourcePosition = (nextIndex = sourcePosition) + 1u;
                secondByte = nextInput[((int) (nextIndex))];
                copyLength = (opcode >> 4) - 1;
                copyOffset = (4 * secondByte | opcode >> 2 & 3) + 1;
            }

            CopyFromOutput(copyLength, copyOffset);
        }

        return output;
    }

    /// <summary>
    /// Rejects distances outside the bytes already written and lengths past the end of the output.
    /// The forward byte-by-byte copy lets an overlapping copy repeat a pattern: offset 1 with
    /// length 5 repeats the last byte five times.
    /// </summary>
    private void CopyFromOutput(int length, int offset)
    {
        if (offset <= 0 || ((uint) (offset)) > outputPosition || length < 0 || length > output.Length - ((long) (outputPosition)))
        {
            throw new FileCorruptException(StringLookup.GetString(-704703753));
        }

        uint start = outputPosition - ((uint) (offset));
        CopyOutputBytes(outputPosition, start, length);
        outputPosition += ((uint) (length));
    }

    /// <summary>
    /// Takes the literal count from the opcode's low two bits. When that count is 0, a following
    /// byte with a zero high nibble is a literal-length byte. Match and terminator opcodes are all
    /// at least 16, so they are left unread.
    /// </summary>
    private void CopyLiterals(byte opcode)
    {
        int count = opcode & 3;
        if (count == 0)
        {
            byte next = source[((int) (sourcePosition))];
            if ((next & 240) == 0)
            {
                byte[] input = source;
                byte lengthByte;
                uint index;
                sourcePosition = (index = sourcePosition) + 1u;
                lengthByte = input[((int) (index))];
                // Inverts WriteLiterals: a byte of 7 gives 7 + 2 = 9, and then 10 after the
                // increment.
                ReadLength(ref count, lengthByte, 15);
                count++;
            }
        }

        if (count != 0)
        {
            if (count < 0 || count > output.Length - ((long) (outputPosition)) || count > source.Length - ((long) (sourcePosition)))
            {
                throw new FileCorruptException(StringLookup.GetString(-704703753));
            }

            CopySourceBytes(outputPosition, sourcePosition, count);
            sourcePosition += ((uint) (count));
            outputPosition += ((uint) (count));
        }
    }

    private void CopySourceBytes(uint destination, uint start, int count)
    {
        for (int i = 0; i < count; i++)
        {
            output[((int) (i + ((long) (((ulong) (destination))))))] = source[((int) (i + ((long) (((ulong) (start))))))];
        }
    }

    private void CopyOutputBytes(uint destination, uint start, int count)
    {
        for (int i = 0; i < count; i++)
        {
            output[((int) (i + ((long) (((ulong) (destination))))))] = output[((int) (i + ((long) (((ulong) (start))))))];
        }
    }

    /// <summary>
    /// The masked opcode bits hold length − 2. A field of 0 means the mask value plus an extension.
    /// With mask 31, a field of 0 and an extension of 5 give 31 + 5 + 2 = 38.
    /// </summary>
    private void ReadLength(ref int length, int opcode, int mask)
    {
        length = mask & opcode;
        if (length == 0)
        {
            length = mask;
            ReadLengthExtension(ref length);
        }

        length += 2;
    }

    private void ReadLengthExtension(ref int length)
    {
        byte[] input = source;
        byte value;
        uint index;
        sourcePosition = (index = sourcePosition) + 1u;
        value = input[((int) (index))];
        while (value == 0)
        {
            length += 255;
            byte[] nextInput = source;
            uint nextIndex;
            sourcePosition = (nextIndex = sourcePosition) + 1u;
            value = nextInput[((int) (nextIndex))];
        }

        length += value;
    }

    /// <summary>
    /// Overwrites the caller's opcode with the first offset byte, so its low two bits serve as the
    /// next literal count.
    /// </summary>
    private void ReadTwoByteOffset(ref byte first, ref byte second, ref int offset)
    {
        first = source[((int) (sourcePosition))];
        sourcePosition++;
        second = source[((int) (sourcePosition))];
        sourcePosition++;
        offset = offset | first >> 2;
        offset = offset | second << 6;
    }
}

/// <summary>
/// Collects handle/offset pairs from sections that are each prefixed by a big-endian size and
/// followed by a 2-byte CRC. Handles and offsets are delta-encoded and restart from 0 in each
/// section.
/// </summary>
internal sealed class ObjectIndexReader
{

    private List<HandleOffsetPair> entries;

    private ulong currentHandle;

    private long currentOffset;

    private IntegrityCheckLevel integrityLevel;

    public ObjectIndexReader(byte[] data, FileVersion version, int size, IntegrityCheckLevel integrityCheckLevel)
    {
        integrityLevel = integrityCheckLevel;
        entries = new List<HandleOffsetPair>();
        Parse(data, version);
    }

    public List<HandleOffsetPair> GetEntries()
    {
        return entries;
    }

    public long GetOffset(ulong handle)
    {
        return 0L;
    }

    private void Parse(byte[] data, FileVersion version)
    {
        if (version == FileVersion.R15)
        {
            ReadSections(data);
        }
        else if (version == FileVersion.R18)
        {
            ReadSections(data);
        }
        else if (version == FileVersion.R21)
        {
            ReadSections(data);
        }
        else if (version == FileVersion.R24)
        {
            ReadSections(data);
        }
        else if (version == FileVersion.R27)
        {
            ReadSections(data);
        }
    }

    /// <summary>
    /// Treats the first and last entries, after sorting with OffsetComparer2, as the first and
    /// final objects. It decodes the size prefix of the final object to find where it ends, then
    /// sorts the entries again with HandleComparer. An empty list throws at entries[0].
    /// </summary>
    public void GetSectionBounds(TempFileStream file, out long start, out long length)
    {
        start = 0L;
        length = 0L;
        entries.Sort(new OffsetComparer2());
        start = entries[0].GetOffset();
        long lastOffset = entries[entries.Count - 1].GetOffset();
        byte[] header = new byte[8];
        file.ReadRange(lastOffset, 8, header);
        BitStream reader = new BitStream(header);
        int size, sizeLength;
        size = reader.ReadCompactInt32WithLength(out sizeLength);
        // For example, start 100, last offset 500 and size 40 with a 2-byte prefix give 44, so
        // length = 500 + 44 − 100 = 444.
        size = size + sizeLength + 2;
        length = lastOffset + size - start;
        entries.Sort(new HandleComparer());
    }

    /// <summary>
    /// The size counts its own two bytes, so each section spans size + 2 bytes including its CRC. A
    /// size of 2, a section with no entries, ends the list.
    /// </summary>
    private void ReadSections(byte[] data)
    {
        int position = 0;
        while (true)
        {
            int sectionSize;
            BitStream stream = new BitStream(data, position);
            sectionSize = stream.ReadUInt16BigEndian();
            if (sectionSize == 2)
            {
                return;
            }

            if (integrityLevel != IntegrityCheckLevel.None)
            {
                BitStream checkStream = new BitStream(data, position);
                checkStream.SkipBytes(sectionSize);
                int storedCrc = checkStream.ReadUInt16BigEndian();
                // The checksum covers the section's size bytes, starting at its size field, and is
                // skipped when integrityLevel is None.
                Crc16Calculator calculator = new Crc16Calculator(data, position, sectionSize, 49345);
                int computedCrc = calculator.ComputeSum();
                if (storedCrc != computedCrc)
                {
                    throw new FileCorruptException(StringLookup.GetString(-704703792));
                }
            }

            currentHandle = 0uL;
            currentOffset = 0L;
            ReadSection(stream, sectionSize);
            position += sectionSize + 2;
        }
    }

    private void ReadSection(BitStream stream, int size)
    {
        ulong handleDelta;
        long offsetDelta;
        int end;
        HandleOffsetPair entry;
        // The index is already past the 2-byte size, so subtracting 2 stops the loop exactly at
        // the CRC.
        end = stream.GetByteIndex() + size - 2;
        while (stream.GetByteIndex() < end)
        {
            handleDelta = stream.ReadVarUInt64();
            currentHandle += handleDelta;
            offsetDelta = stream.ReadVarInt64();
            currentOffset += offsetDelta;
            entry = new HandleOffsetPair(currentHandle, currentOffset);
            entries.Add(entry);
        }

        // Consumes the CRC after the section's entries.
        stream.ReadUInt16();
    }
}
