/// <summary>
/// Immutable snapshot that pairs an entry index with a saved stream state; EntryCursor creates it
/// in SavePosition and reads both parts back in RestorePosition.
/// </summary>
sealed class CursorState
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private int index;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private SegmentHeader position;

	public CursorState(int index, SegmentHeader position)
	{
		this.index = index;
		this.position = position;
	}

	public int GetIndex()
	{
		return index;
	}

	public SegmentHeader GetPosition()
	{
		return position;
	}
}
