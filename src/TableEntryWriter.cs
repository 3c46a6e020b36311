/// <summary>
/// Writes one symbol-table entry record. WriteEntry packs the symbol table, the name, five zero
/// bytes, the index and a 1 byte into an EncryptedPayload, together with the entry handle and three
/// fixed codes. It then writes the payload from stream position 0, so each call overwrites the
/// previous entry. SetSymbolTable should be called first; otherwise null is appended. The table and
/// record overrides do nothing.
/// </summary>
internal sealed class TableEntryWriter : EntityWriterBase
{
	private RecordTable symbolTable;

	public TableEntryWriter(DwgFile context) : base(context) {}

	public override void WriteEntry(string name, int index)
	{
		EncryptedPayload payload;
		byte[] array;
		byte[] padding = new byte[5];

		payload = new EncryptedPayload();
		payload.Append(symbolTable);
		payload.Append(name);
		payload.Append(padding);
		payload.Append(index);
		payload.Append((byte)1);
		payload.SetHandle(entryHandle);
		payload.SetPrimaryCode(29);
		payload.SetSecondaryCode(6);
		payload.SetTertiaryCode(30);
		array = payload.ToBytes();
		context.GetReader().GetStream().Position = 0L;
		WriteRecordBytes(array);
	}

	public RecordTable GetSymbolTable()
	{
		return symbolTable;
	}

	public void SetSymbolTable(RecordTable symbolTable)
	{
		this.symbolTable = symbolTable;
	}

	public override void WriteRecord(byte[] bytes, int decStart, int reducedOffset, long start, long position, bool level0, bool adjustOffset)
	{
	}

	public override void EndTable()
	{
	}

	public override void BeginTable()
	{
	}

	public override void Flush()
	{
	}
}
