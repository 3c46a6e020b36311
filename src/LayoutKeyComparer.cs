/*
 * Orders LayoutKeys by their stored normalized names with culture-sensitive string.Compare; the
 * Layout objects play no part.
 */
using System.Collections.Generic;

internal sealed class LayoutKeyComparer : IComparer<LayoutKey>
{

        public LayoutKeyComparer()
        {

        }

        public int Compare(LayoutKey x, LayoutKey y)
        {
                int iNameEquality = string.Compare(x.GetName(), y.GetName());
                return iNameEquality;
        }
}
