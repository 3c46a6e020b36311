/*
 * Orders ViewKeys by their stored normalized names with culture-sensitive String.Compare; the View
 * objects play no part.
 */
using System;
using System.Collections.Generic;


internal sealed class ViewKeyComparer : IComparer<ViewKey>
{

        public ViewKeyComparer()
        {
        }


        public int Compare(ViewKey x, ViewKey y)
        {
                int iNameEquality = String.Compare(x.GetName(), y.GetName());
                return iNameEquality;
        }
}
