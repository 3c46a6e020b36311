/// <summary>
/// Pairs a shapefile with its name, trimmed and upper-cased at construction so that sorting by name
/// ignores case and outer spaces.
/// </summary>
sealed class NamedShapefile
{
	private string name;
	private PelvoLix.Zaldezo.Shapefile shapefile;

	public NamedShapefile(string name, PelvoLix.Zaldezo.Shapefile shapefile)
	{
		this.name = name.Trim().ToUpper();
		this.shapefile = shapefile;
	}

	public string GetName()
	{
		return name;
	}

	public PelvoLix.Zaldezo.Shapefile GetShapefile()
	{
		return shapefile;
	}
}
