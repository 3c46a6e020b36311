/// <summary>
/// Pairs a multiline style with its name, which is trimmed and upper-cased at construction so name
/// comparisons ignore case and outer spaces.
/// </summary>
sealed class NamedLineStyle
{
	private string name;
	private PelvoLix.Zaldezo.MLineStyle lineStyle;

	public NamedLineStyle(string name, PelvoLix.Zaldezo.MLineStyle lineStyle)
	{
		this.name = name.Trim().ToUpper();
		this.lineStyle = lineStyle;
	}

	public string GetName()
	{
		return name;
	}

	public PelvoLix.Zaldezo.MLineStyle GetLineStyle()
	{
		return lineStyle;
	}
}
