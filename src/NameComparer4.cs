using System.Collections.Generic;

/// <summary>
/// Orders group entries by their normalized (trimmed, upper-cased) names using a culture-sensitive
/// string.Compare.
/// </summary>
internal sealed class NameComparer4 : IComparer<GroupEntry>
{
	public int Compare(GroupEntry x, GroupEntry y)
	{
		return string.Compare(x.GetKey(), y.GetKey());
	}
}
