/*
 * Orders RegisteredAppEntry objects by their trimmed, upper-case names, using the
 * culture-sensitive ordering of string.Compare.
 */
using System.Collections.Generic;

internal sealed class NameComparer3 : IComparer<RegisteredAppEntry>
{

    #region IComparer<RegisteredAppEntry> Members

    public int Compare(RegisteredAppEntry x, RegisteredAppEntry y)
    {
        int result = string.Compare(x.GetNormalizedName(), y.GetNormalizedName());
        return result;
    }

    #endregion
}
