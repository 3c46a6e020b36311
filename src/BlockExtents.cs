/// <summary>
/// Holds seven numeric values for one block allocation: start and end offsets, a source offset and
/// length, a block size, an object handle and an object seed. Each value has a plain getter and
/// setter, with no checks. Of these values, ObjectDataReader.GetAllocationBytes reads only the
/// source offset, which it uses as the key it passes to EntryTableBase.FindEntry.
/// </summary>
internal sealed class BlockExtents
{
	private long startOffset;
	private long endOffset;
	private long sourceOffset;
	private long sourceLength;
	private long blockSize;
	private ulong objectHandle;
	private ulong objectSeed;

	public BlockExtents()
	{
	}

	public long GetStartOffset()
	{
		return startOffset;
	}

	public void SetStartOffset(long startOffset)
	{
		this.startOffset = startOffset;
	}

	public long GetEndOffset()
	{
		return endOffset;
	}

	public void SetEndOffset(long endOffset)
	{
		this.endOffset = endOffset;
	}

	public long GetSourceOffset()
	{
		return sourceOffset;
	}

	public void SetSourceOffset(long sourceOffset)
	{
		this.sourceOffset = sourceOffset;
	}

	public long GetSourceLength()
	{
		return sourceLength;
	}

	public void SetSourceLength(long sourceLength)
	{
		this.sourceLength = sourceLength;
	}

	public long GetBlockSize()
	{
		return blockSize;
	}

	public void SetBlockSize(long blockSize)
	{
		this.blockSize = blockSize;
	}

	public ulong GetObjectHandle()
	{
		return objectHandle;
	}

	public void SetObjectHandle(ulong objectHandle)
	{
		this.objectHandle = objectHandle;
	}

	public ulong GetObjectSeed()
	{
		return objectSeed;
	}

	public void SetObjectSeed(ulong objectSeed)
	{
		this.objectSeed = objectSeed;
	}
}
