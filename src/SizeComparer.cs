/*
 * Orders BlockEntry objects by ascending size, returning -1, 0 or 1. Equal sizes compare as 0, and
 * no other field breaks the tie.
 */
using System.Collections.Generic;

internal sealed class SizeComparer : IComparer<BlockEntry>
{
    #region IComparer<BlockEntry> Members

    public int Compare(BlockEntry x, BlockEntry y)
    {
        int compResult;
        if (x.GetSize() < y.GetSize())
        {
            compResult = -1;
        }
        else if (x.GetSize() == y.GetSize())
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
