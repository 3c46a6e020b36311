/*
 * Pairs a RegAppExtendedData value with its name trimmed and uppercased into a key that ignores
 * case; a null name throws.
 */
using PelvoLix.Zaldezo;
using System;
internal sealed class RegAppEntry
{
    private string key;
    private RegAppExtendedData regAppData;
    public RegAppEntry(string name, RegAppExtendedData data)
    {
        this.key = name.Trim().ToUpper();
        this.regAppData = data;
    }
    public string GetKey()
    {
        return this.key;
    }
    public RegAppExtendedData GetRegAppData()
    {
        return this.regAppData;
    }
}
