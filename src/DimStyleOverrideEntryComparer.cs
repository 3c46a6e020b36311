/*
 * Orders dimension-style override entries by their normalized keys with a culture-sensitive string
 * comparison, so sorting ignores the case and padding of the original names.
 */
using System.Collections.Generic;
internal sealed class DimStyleOverrideEntryComparer : IComparer<DimStyleOverrideEntry>
{
    public DimStyleOverrideEntryComparer()
    {
    }
    public int Compare(DimStyleOverrideEntry first, DimStyleOverrideEntry second)
    {
        int result = string.Compare(first.GetKey(), second.GetKey());
        return result;
    }
}
