/// <summary>
/// Masks bytes with XOR. XorWithSequence and GenerateSequence run the same linear congruential
/// state, multiplying, adding and keeping bits 16 to 23 as each byte, so XORing with
/// GenerateSequence's output matches XorWithSequence. XorHeader XORs the first 32 bytes with the
/// four bytes of the seed XORed with a fixed key, low byte first. Repeating either masking call
/// with the same seed restores the data.
/// </summary>
internal sealed class Scrambler
{
	public void XorWithSequence(byte[] data, int seed, int length)
	{
		int remaining = length;
		int state = seed;
		int position = 0;
		byte mask;
		while (remaining > 0)
		{
			state *= 214013;
			state += 2531011;
			mask = (byte)(state >> 16);
			data[position] = (byte)(data[position] ^ mask);
			remaining--;
			position++;
		}
	}

	public void XorHeader(byte[] data, uint seed)
	{
		uint key = seed ^ 0x4164536Bu;
		byte byte0 = (byte)(key & 0xFFu);
		byte byte1 = (byte)((key & 0xFF00u) >> 8);
		byte byte2 = (byte)((key & 0xFF0000u) >> 16);
		byte byte3 = (byte)((key & 0xFF000000u) >> 24);
		int offset = 0;
		for (int round = 0; round < 8; round++)
		{
			data[offset] = (byte)(data[offset] ^ byte0);
			data[offset + 1] = (byte)(data[offset + 1] ^ byte1);
			data[offset + 2] = (byte)(data[offset + 2] ^ byte2);
			data[offset + 3] = (byte)(data[offset + 3] ^ byte3);
			offset += 4;
		}
	}

	public byte[] GenerateSequence(int seed, int length)
	{
		int state = seed;
		byte[] sequence = new byte[length];
		for (int index = 0; index < length; index++)
		{
			state *= 214013;
			state += 2531011;
			sequence[index] = (byte)(state >> 16);
		}
		return sequence;
	}
}
