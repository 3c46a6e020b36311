/*
 * Orders HandleOffsetPair objects by offset, ascending, and returns 0 for equal offsets. Explicit
 * comparisons avoid the overflow that subtracting two long offsets could cause.
 */
using System.Collections.Generic;

internal sealed class OffsetComparer2 : IComparer<HandleOffsetPair>
{
    public OffsetComparer2()
    {
    }

    public int Compare(HandleOffsetPair x, HandleOffsetPair y)
    {
        int result;
        if (x.GetOffset() < y.GetOffset())
        {
            result = -1;
        }
        else if (x.GetOffset() == y.GetOffset())
        {
            result = 0;
        }
        else
        {
            result = 1;
        }
        return result;
    }
}
