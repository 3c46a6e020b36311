/// <summary>
/// Orders NamedBlock items by their normalized names using a culture-sensitive string comparison.
/// </summary>
sealed class NamedBlockComparer : System.Collections.Generic.IComparer<NamedBlock>
{
	public NamedBlockComparer()
	{
	}

	public int Compare(NamedBlock x, NamedBlock y)
	{
		int result = string.Compare(x.GetName(), y.GetName());
		return result;
	}
}
