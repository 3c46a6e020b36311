/*
 * Orders DimStyleEntry objects by their stored names using culture-sensitive comparison; because
 * names are upper-cased on entry, the order ignores case.
 */
using System.Collections.Generic;

internal sealed class DimStyleNameComparer : IComparer<DimStyleEntry>
{
    public DimStyleNameComparer()
    {
    }

    public int Compare(DimStyleEntry x, DimStyleEntry y)
    {
        int result = string.Compare(x.GetStyleName(), y.GetStyleName());

        return result;
    }
}
