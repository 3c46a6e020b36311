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
    }
}
