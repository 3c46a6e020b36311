/*
 * Pairs a dimension style with a name normalised for sorting and lookup.
 */
using System;
using PelvoLix.Zaldezo;

internal sealed class DimStyleEntry
{
    private string m_strName;
    private DimStyle m_dimStyle;


    public DimStyleEntry(string name, DimStyle dimStyle)
    {
        // Trimming and upper-casing with the current culture makes names that differ only in case
        // or padding compare equal; a null name throws.
        m_strName = name.Trim().ToUpper();
        m_dimStyle = dimStyle;
    }

    public string GetStyleName()
    {
        return m_strName;
    }

    public DimStyle GetDimStyle()
    {
        return m_dimStyle;
    }
}
