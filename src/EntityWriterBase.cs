/// <summary>
/// Base for writers that emit records through the DwgFile context's reader stream. Subclasses
/// supply the table and record writing. The shared helpers position the stream (SeekTo) and close
/// it (FlushStream). WriteRecordBytes writes a record, but first logs the current stream position
/// as X and the byte count as Y in positionLog. Entry handle, size and flags are plain fields for
/// subclasses to set and read.
/// </summary>
internal abstract class EntityWriterBase
{
	protected DwgFile context;
	protected Point2 positionLog;
	protected int entryHandle;
	protected int entrySize;
	protected int entryFlags;

	public abstract void WriteEntry(string name, int index);

	public abstract void Flush();

	public abstract void BeginTable();

	public abstract void EndTable();

	public abstract void WriteRecord(byte[] bytes, int decStart, int reducedOffset, long start, long position, bool level0, bool adjustOffset);

	public EntityWriterBase(DwgFile context)
	{
		this.context = context;
		positionLog = new Point2();
	}

	public Point2 GetPositionLog()
	{
		return positionLog;
	}

	public int GetEntryHandle()
	{
		return entryHandle;
	}

	public void SetEntryHandle(int entryHandle)
	{
		this.entryHandle = entryHandle;
	}

	public int GetEntrySize()
	{
		return entrySize;
	}

	public void SetEntrySize(int entrySize)
	{
		this.entrySize = entrySize;
	}

	public int GetEntryFlags()
	{
		return entryFlags;
	}

	public void SetEntryFlags(int entryFlags)
	{
		this.entryFlags = entryFlags;
	}

	public void SeekTo(long offset)
	{
		this.context.GetReader().GetStream().Position = offset;
	}

	public void WriteRecordBytes(byte[] bytes)
	{
		this.positionLog.SetX((int)context.GetReader().GetStream().Position);
		this.positionLog.SetY(bytes.Length);
		context.GetReader().WriteBytes(bytes);
	}

	public void FlushStream()
	{
		context.GetReader().CloseStream();
	}
}
