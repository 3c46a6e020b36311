/*
 * Orders ViewportEntry objects by their stored names using culture-sensitive comparison; because
 * names are already upper-cased, case does not affect the order.
 */
using System.Collections.Generic;

internal sealed class ViewportNameComparer : IComparer<ViewportEntry>
{
    public ViewportNameComparer()
    {
    }

    public int Compare(ViewportEntry x, ViewportEntry y)
    {
        int result = string.Compare(x.GetViewportName(), y.GetViewportName());

        return result;
    }
}
