namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Surface type of a polygon mesh.
	/// </summary>
	public enum PolygonMeshType
	{
	}
}
