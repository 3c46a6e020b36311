/*
 * Orders UcsName values by their GetName text, using String.Compare with the current culture.
 */
using System;
using System.Collections.Generic;

sealed class NameComparer2 : IComparer<UcsName>
{
    public NameComparer2()
    {
    }

    public int Compare(UcsName x, UcsName y)
    {
        var result = String.Compare(x.GetName(), y.GetName());
        return result;
    }
}
