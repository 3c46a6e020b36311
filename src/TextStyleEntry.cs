/*
 * Pairs a text style with its name trimmed and uppercased, so keys match whatever the case or
 * surrounding spaces.
 */
using PelvoLix.Zaldezo;
using System;
internal sealed class TextStyleEntry
{
    private string key;
    private TextStyle textStyle;
    public TextStyleEntry(string name, TextStyle style)
    {
        this.key = name.Trim().ToUpper();
        this.textStyle = style;
    }
    public string GetKey()
    {
        return this.key;
    }
    public TextStyle GetTextStyle()
    {
        return this.textStyle;
    }
}
