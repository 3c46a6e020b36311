using Xunit;

namespace PelvoLix.Zaldezo.Tests
{
    public class BitStreamTests
    {
        [Fact]
        public void TaggedValuesAndHandlesDecodeAsTheFormatPacksThem()
        {
            // Bits: BS 11 (256), BS 10 (0), BS 01 + byte 0x2A, BD 01 (1.0), then a handle with code 4,
            // two value bytes, big-endian 0x012C.
            BitStream stream = new BitStream(new byte[] { 0xE4, 0xA9, 0x42, 0x01, 0x2C });
            Assert.Equal(256, stream.ReadCompactSmallInt());
            Assert.Equal(0, stream.ReadCompactSmallInt());
            Assert.Equal(42, stream.ReadCompactSmallInt());
            Assert.Equal(1.0, stream.ReadDoubleTagged());
            CompactInteger handle = new CompactInteger();
            handle.ReadValue(stream);
            Assert.Equal(4, handle.GetWidth());
            Assert.Equal(0x012CUL, handle.GetValue());
        }

        [Fact]
        public void ModularValuesCarryOnTheHighBit()
        {
            // Modular chars: 300 = 0xAC 0x02, -5 = 0x45 (0x40 marks a negative value in the last
            // byte). Modular shorts: 40000 = words 0x9C40 0x0001, little-endian.
            BitStream stream = new BitStream(new byte[] { 0xAC, 0x02, 0x45, 0x40, 0x9C, 0x01, 0x00 });
            Assert.Equal(300UL, stream.ReadVarUInt64());
            Assert.Equal(-5L, stream.ReadVarInt64());
            Assert.Equal(40000, stream.ReadCompactInt32());
        }
    }
}
