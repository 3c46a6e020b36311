/*
 * Pairs a Linetype with its name, trimmed and upper-cased at construction so names compare without
 * regard to case or surrounding spaces.
 */
using PelvoLix.Zaldezo;

internal sealed class LinetypeEntry
{
	private string name;
	private Linetype lineType;

	public LinetypeEntry(string name, Linetype lineType)
	{
		this.name = name.Trim().ToUpper();
		this.lineType = lineType;
	}

	public string GetName()
	{
		return name;
	}

	public Linetype GetLinetype()
	{
		return lineType;
	}
}
