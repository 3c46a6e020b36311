/*
 * Pairs a group with its name trimmed and uppercased, giving a key that ignores case and
 * surrounding whitespace.
 */
using PelvoLix.Zaldezo;
using System;
internal sealed class GroupEntry
{
    private string key;
    private Group group;
    public GroupEntry(string name, Group value)
    {
        this.key = name.Trim().ToUpper();
        this.group = value;
    }
    public string GetKey()
    {
        return this.key;
    }
    public Group GetGroup()
    {
        return this.group;
    }
}
