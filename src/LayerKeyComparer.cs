/*
 * Orders LayerKeys by their stored normalized names with culture-sensitive string.Compare; the
 * Layer objects play no part.
 */
using System.Collections.Generic;


internal sealed class LayerKeyComparer : IComparer<LayerKey>
{

        public LayerKeyComparer()
        {

        }

        public int Compare(LayerKey x, LayerKey y)
        {
                int iNameEquality = string.Compare(x.GetName(), y.GetName());
                return iNameEquality;
        }
}
