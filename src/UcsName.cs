/// <summary>
/// Pairs a UCS with its name, which is trimmed and upper-cased so that names compare regardless of
/// case.
/// </summary>
sealed class UcsName
{
	private string name;
	private PelvoLix.Zaldezo.UCS ucs;

	public UcsName(string name, PelvoLix.Zaldezo.UCS ucs)
	{
		this.name = name.Trim().ToUpper();
		this.ucs = ucs;
	}

	public string GetName()
	{
		return name;
	}

	public PelvoLix.Zaldezo.UCS GetCharSet()
	{
		return ucs;
	}
}
