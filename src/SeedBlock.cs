/// <summary>
/// Pairs a seed fixed at construction with a byte payload that can be replaced later.
/// </summary>
internal sealed class SeedBlock
{
    private ulong seed;
    private byte[] payload;

	public SeedBlock(ulong seedValue, byte[] data)
	{
		seed = seedValue;
		payload = data;
	}

	public ulong GetSeed()
	{
		return seed;
	}

	public byte[] GetPayload()
    {
        return payload;
    }

	public void SetPayload(byte[] data)
	{
		payload = data;
	}
}
