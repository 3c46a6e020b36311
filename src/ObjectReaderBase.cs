/// <summary>
/// Base for readers that pull byte ranges out of the TempFileStream given at construction; each
/// ReadBytes overload works out its range from different inputs.
/// </summary>
internal abstract class ObjectReaderBase
{
	protected TempFileStream source;

	public abstract byte[] ReadBytes();

	public abstract byte[] ReadEmpty();

	public abstract byte[] ReadBytes(Packet packet);

	public abstract byte[] ReadBytes(IBitSource section);

	public abstract byte[] ReadBytes(IBitSource objects, EntryTableBase entries);

	public abstract byte[] ReadBytes(ulong index, EntryTableBase entries, SectionBase section);

	public ObjectReaderBase(TempFileStream source)
	{
		this.source = source;
	}
}
