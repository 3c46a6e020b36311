/// <summary>
/// Sorts NamedShapefile items by their already normalized names using a culture-sensitive
/// string.Compare.
/// </summary>
sealed class NamedShapefileComparer : System.Collections.Generic.IComparer<NamedShapefile>
{
	public NamedShapefileComparer()
	{
	}

	public int Compare(NamedShapefile x, NamedShapefile y)
	{
		int result = string.Compare(x.GetName(), y.GetName());
		return result;
	}
}
