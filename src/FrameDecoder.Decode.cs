/// <summary>
/// Decoding half of FrameDecoder: a pass over an R18 LZ77 stream that follows every literal run and
/// back-reference without writing the output, counting the decompressed size.
/// </summary>
internal sealed partial class FrameDecoder
{
        /// <summary>
        /// Clears the counters; input, window and isValid are kept.
        /// </summary>
        void Reset()
        {
                sourceIndex = 0;
                targetIndex = 0;
                sourceLength = input == null ? 0 : input.Length;
                opcode1 = 0;
                opcode2 = 0;
                literalCount = 0;
                compressedBytes = 0;
                compOffset = 0;
                resultSize = 0;
        }

        /// <summary>
        /// Uses the opcodes Lz77Codec.Decompress reads. A back-reference reaching before the start
        /// of the output marks the decoder invalid; reading past the end of the input throws. The
        /// three bytes of the last copy instruction are kept in window, and resultSize holds the
        /// decompressed length reached.
        /// </summary>
        void Decode()
        {
                opcode1 = 0;
                while (sourceIndex < sourceLength)
                {
                        // Literal run: the low two bits of the previous opcode, or a length byte
                        // below 0x10 when they are zero.
                        literalCount = opcode1 & 3;
                        if (literalCount == 0 && (input[sourceIndex] & 0xF0) == 0)
                        {
                                literalCount = ReadCount(input[sourceIndex++], 15) + 1;
                        }
                        sourceIndex += literalCount;
                        targetIndex += literalCount;

                        opcode1 = input[sourceIndex++];
                        window[0] = (byte)opcode1;
                        if (opcode1 == 0x11)
                        {
                                break;
                        }
                        if (opcode1 >= 0x10 && opcode1 < 0x40)
                        {
                                if (opcode1 >= 0x20)
                                {
                                        compressedBytes = ReadCount(opcode1, 31);
                                        compOffset = 1;
                                }
                                else
                                {
                                        compressedBytes = ReadCount(opcode1, 7);
                                        compOffset = ((opcode1 & 8) << 11) + 0x4000;
                                }
                                window[1] = input[sourceIndex++];
                                window[2] = input[sourceIndex++];
                                opcode1 = window[1];
                                compOffset += (window[1] >> 2) | (window[2] << 6);
                        }
                        else
                        {
                                opcode2 = input[sourceIndex++];
                                window[1] = (byte)opcode2;
                                window[2] = 0;
                                compressedBytes = (opcode1 >> 4) - 1;
                                compOffset = ((opcode2 << 2) | ((opcode1 >> 2) & 3)) + 1;
                        }
                        if (compOffset > targetIndex)
                        {
                                isValid = false;
                                break;
                        }
                        targetIndex += compressedBytes;
                }
                resultSize = targetIndex;
        }

        /// <summary>
        /// The count is the masked bits plus 2; zero bits mean mask plus the extension bytes that
        /// follow, 255 for each zero byte and then the first non-zero byte.
        /// </summary>
        int ReadCount(int value, int mask)
        {
                int result = value & mask;
                if (result == 0)
                {
                        result = mask;
                        nextByte = input[sourceIndex++];
                        while (nextByte == 0)
                        {
                                result += 255;
                                nextByte = input[sourceIndex++];
                        }
                        result += nextByte;
                }
                return result + 2;
        }
}
