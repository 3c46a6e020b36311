/*
 * Orders TextStyleEntry objects by key with a culture-sensitive comparison; a null entry throws.
 */
using System.Collections.Generic;
internal sealed class TextStyleEntryComparer : IComparer<TextStyleEntry>
{
    public TextStyleEntryComparer()
    {
    }
    public int Compare(TextStyleEntry first, TextStyleEntry second)
    {
        int result = string.Compare(first.GetKey(), second.GetKey());
        return result;
    }
}
