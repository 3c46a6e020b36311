using System;

/// <summary>
/// Pseudo-random source for the R21 fill bytes and random header values: a 64-bit linear
/// congruential generator, seeded with the file's random seed.
/// </summary>
internal sealed class PadSource
{
    private ulong state;

    public PadSource()
    {
    }

    /// <summary>
    /// Seeds the generator; the same seed gives the same sequence of values and bytes.
    /// </summary>
    public void SetSeed(ulong seed)
    {
        state = seed;
    }

    /// <summary>
    /// Advances the state (multiplier 6364136223846793005, increment 1442695040888963407, wrapping
    /// modulo 2^64) and returns it.
    /// </summary>
    public ulong NextUInt64()
    {
        state = state * 6364136223846793005UL + 1442695040888963407UL;
        return state;
    }

    /// <summary>
    /// Returns count fill bytes, one per step, each the top byte of the new state (the low bits of
    /// such a generator repeat with short periods).
    /// </summary>
    public byte[] NextBytes(int count)
    {
        byte[] fill = new byte[count];
        for (int index = 0; index < count; index++)
        {
            fill[index] = (byte)(NextUInt64() >> 56);
        }
        return fill;
    }

    /// <summary>
    /// Draws offset + 8 fill bytes and returns the 8 bytes at offset as a value in machine byte order.
    /// </summary>
    public ulong ReadUInt64(int offset)
    {
        byte[] fill = NextBytes(offset + 8);
        return BitConverter.ToUInt64(fill, offset);
    }
}
