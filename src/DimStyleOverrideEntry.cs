/*
 * Pairs a dimension-style override with a key made from its name, so entries can be sorted and
 * matched.
 */
using PelvoLix.Zaldezo;
using System;
internal sealed class DimStyleOverrideEntry
{
    private string key;
    private DimStyleOverride dimStyleOverride;
    public DimStyleOverrideEntry(string name, DimStyleOverride styleOverride)
    {
        // Trimmed and uppercased with the current culture, so " dim1 " and "DIM1" share one key; a
        // null name throws here.
        this.key = name.Trim().ToUpper();
        this.dimStyleOverride = styleOverride;
    }
    public string GetKey()
    {
        return this.key;
    }
    public DimStyleOverride GetDimStyleOverride()
    {
        return this.dimStyleOverride;
    }
}
