/*
 * Orders line styles by name with the culture-sensitive string.Compare.
 */
using System.Collections.Generic;

internal class NameComparer : IComparer<NamedLineStyle>
{
	public int Compare(NamedLineStyle first, NamedLineStyle second)
	{
		return string.Compare(first.GetName(), second.GetName());
	}
}
