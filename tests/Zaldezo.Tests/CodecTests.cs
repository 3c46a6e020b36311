using System.Linq;
using System.Text;
using Xunit;

namespace PelvoLix.Zaldezo.Tests
{
    public class CodecTests
    {
        [Fact]
        public void HeaderScrambleSequenceIsTheR18MagicSequence()
        {
            // The R18 file header at 0x80 is XORed with this byte stream (seed 1); on zeros it
            // gives the stream itself.
            var data = new byte[8];
            new Scrambler().XorWithSequence(data, 1, 8);
            Assert.Equal(new byte[] { 0x29, 0x23, 0xBE, 0x84, 0xE1, 0x6C, 0xD6, 0xAE }, data);
            new Scrambler().XorWithSequence(data, 1, 8);
            Assert.Equal(new byte[8], data);
        }

        // CRC-16/ARC from its definition: reflected polynomial 0xA001, one bit at a time.
        private static ushort Crc16Bitwise(byte[] data, int start, int length, ushort seed)
        {
            int crc = seed;
            for (int i = start; i < start + length; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
                }
            }
            return (ushort)crc;
        }

        [Fact]
        public void Crc16MatchesTheBitwiseDefinition()
        {
            byte[] check = Encoding.ASCII.GetBytes("123456789");
            // The catalogued CRC-16/ARC check value (seed 0).
            Assert.Equal((ushort)0xBB3D, new Crc16Calculator(check, check.Length, (ushort)0).ComputeSum());

            // The DWG seed, over a section body after a 16-byte sentinel, as Classes and
            // DrawingDocument call it.
            byte[] section = new byte[16 + 40];
            for (int i = 0; i < section.Length; i++)
            {
                section[i] = (byte)(i * 37 + 11);
            }
            Assert.Equal(Crc16Bitwise(section, 16, 40, 0xC0C1), new Crc16Calculator(section, 16, 40, 0xC0C1).ComputeSum());
        }

        [Fact]
        public void R18PageChecksumIsAdlerWithSeedAndBlockwiseModulo()
        {
            // Standard Adler-32 of "abc" (seed 1).
            byte[] abc = Encoding.ASCII.GetBytes("abc");
            Assert.Equal(0x024D0127u, new Crc32Calculator(abc, abc.Length, 1u).Compute());

            // Past the 5552-byte block the sums are reduced per block; the result must equal a
            // per-byte reduction started from the seed's two halves.
            byte[] data = new byte[6000];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = (byte)(255 - (i % 7));
            }
            uint seed = 0x12345678u;
            uint low = seed & 0xFFFF, high = seed >> 16;
            foreach (byte b in data)
            {
                low = (low + b) % 65521;
                high = (high + low) % 65521;
            }
            Assert.Equal((high << 16) | low, new Crc32Calculator(data, data.Length, seed).Compute());
        }

        [Fact]
        public void Crc64IsEcmaCrcOverPairSwappedGroups()
        {
            // R21 CRC-64: ECMA-182 polynomial, MSB first, seeded, inverted at the end; bytes of
            // each 8-byte group enter in the order 6,7,4,5,2,3,0,1.
            byte[] data = { 1, 2, 3, 4, 5, 6, 7, 8 };
            byte[] order = { 7, 8, 5, 6, 3, 4, 1, 2 };
            ulong seed = 0x0123456789ABCDEFUL;
            ulong crc = seed;
            foreach (byte b in order)
            {
                crc ^= (ulong)b << 56;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x8000000000000000UL) != 0 ? (crc << 1) ^ 0x42F0E1EBA9EA3693UL : crc << 1;
                }
            }
            Assert.Equal(~crc, new Crc64(data, (ulong)data.Length, seed).ComputeCrc());
        }

        [Fact]
        public void R18Lz77DecompressesLiteralsLongAndShortMatches()
        {
            byte[] stream =
            {
                0x01, (byte)'A', (byte)'B', (byte)'C', (byte)'D', // literal run: (1 & 15) + 3 = 4 bytes
                0x26, 0x0C, 0x00, // 0x20 form: length 6 + 2 = 8, offset (0x0C >> 2) + 1 = 4
                0x44, 0x00,       // 0x40 form: length 4 - 1 = 3, offset ((0x44 >> 2) & 3) + 1 = 2
                0x11, 0x00, 0x00  // end of stream
            };
            byte[] output = new Lz77Codec().Decompress(stream, stream.Length, 15);
            Assert.Equal("ABCDABCDABCDCDC", Encoding.ASCII.GetString(output));
        }

        [Fact]
        public void R21LzDecompressesLiteralRunAndMatch()
        {
            byte[] stream =
            {
                0x00, 1, 2, 3, 4, 5, 6, 7, 8, // opcode 0: a literal run of 0 + 8 bytes
                0x47, 0x00                    // length 4, offset 7 + 2 * (0 & 0xF8) + 1 = 8
            };
            byte[] output = new LzCodec().Decompress(stream, stream.Length, 12);
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 1, 2, 3, 4 }, output);
        }

        [Fact]
        public void R21LzRoundTripsPermutedLiteralRuns()
        {
            // Runs longer than 32 bytes are stored permuted; the decompressor must undo the
            // compressor's order, and the repeats become matches.
            byte[] data = new byte[300];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = i < 100 ? (byte)(i * 7 + 3) : data[i - 100];
            }
            var codec = new LzCodec();
            byte[] packed = codec.Compress(data, data.Length).ToArray();
            Assert.True(packed.Length < data.Length);
            Assert.Equal(data, new LzCodec().Decompress(packed, packed.Length, data.Length));
        }

        [Fact]
        public void ReedSolomonCorrectsOneByteInInterleavedBlocks()
        {
            // 300 bytes fill one 239-byte block and part of a second, padded from the pad source;
            // the two codewords are interleaved as in an R21 section page.
            byte[] data = new byte[300];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = (byte)(i * 13 + 5);
            }
            var padSource = new PadSource();
            padSource.SetSeed(0x1234UL);
            var codec = new ReedSolomonCodec(361);
            byte[] encoded = codec.EncodeBlocks(codec.PrepareBlocks(data, padSource), true);
            Assert.Equal(2 * 255, encoded.Length);

            encoded[100] ^= 0x5A;
            var decoder = new ReedSolomonCodec(361);
            Assert.Equal(2, decoder.DecodeBlocks(encoded, true, 2));
            byte[] decoded = decoder.GetDecodedData();
            Assert.Equal(2 * 239, decoded.Length);
            Assert.Equal(data, decoded.Take(300).ToArray());
        }
    }
}
