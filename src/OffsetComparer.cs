/*
 * Orders BlockEntry objects by ascending offset, returning -1, 0 or 1. Equal offsets compare as 0,
 * so an unstable sort may reorder those entries.
 */
using System.Collections.Generic;

internal sealed class OffsetComparer : IComparer<BlockEntry>
{
    #region IComparer<BlockEntry> Members

    public int Compare(BlockEntry x, BlockEntry y)
    {
        int compResult;
        if (x.GetOffset() < y.GetOffset())
        {
            compResult = -1;
        }
        else if (x.GetOffset() == y.GetOffset())
        {
            compResult = 0;
        }
        else
        {
            compResult = 1;
        }
        return compResult;
    }

    #endregion
}
