/*
 * Pairs a Viewport with its name, trimmed and upper-cased so that lookups and sorting ignore case
 * and surrounding spaces.
 */
using System;
using PelvoLix.Zaldezo;

internal sealed class ViewportEntry
{
    private string m_strName;
    private Viewport m_viewport;

    public ViewportEntry(string name, Viewport viewport)
    {
        // Uses the current culture's casing; a null name throws.
        m_strName = name.Trim().ToUpper();
        m_viewport = viewport;
    }

    public string GetViewportName()
    {
        return m_strName;
    }

    public Viewport GetViewport()
    {
        return m_viewport;
    }
}
