/*
 * Sorts RegAppEntry objects by their normalized keys using a culture-sensitive string comparison.
 */
using PelvoLix.Zaldezo;
using System.Collections.Generic;
internal sealed class RegAppEntryComparer : IComparer<RegAppEntry>
{
    public RegAppEntryComparer()
    {
    }
    public int Compare(RegAppEntry first, RegAppEntry second)
    {
        int result = string.Compare(first.GetKey(), second.GetKey());
        return result;
    }
}
