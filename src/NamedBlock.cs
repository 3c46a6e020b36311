/// <summary>
/// Pairs a block with its name, which is trimmed and upper-cased so comparisons ignore case and
/// surrounding spaces.
/// </summary>
sealed class NamedBlock
{
	private string name;
	private PelvoLix.Zaldezo.Block block;

	public NamedBlock(string name, PelvoLix.Zaldezo.Block block)
	{
		this.name = name.Trim().ToUpper();
		this.block = block;
	}

	public string GetName()
	{
		return name;
	}

	public PelvoLix.Zaldezo.Block GetBlock()
	{
		return block;
	}
}
