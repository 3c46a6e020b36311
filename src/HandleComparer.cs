/*
 * Orders HandleOffsetPair objects by handle, ascending. Explicit comparisons are used because
 * subtracting two ulong handles could wrap and give the wrong sign.
 */
using System.Collections.Generic;

internal sealed class HandleComparer : IComparer<HandleOffsetPair>
{
    public HandleComparer()
    {
    }

    public int Compare(HandleOffsetPair x, HandleOffsetPair y)
    {
        int result;
        if (x.GetHandle() < y.GetHandle())
        {
            result = -1;
        }
        else if (x.GetHandle() == y.GetHandle())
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
