namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// XLine (construction line) entity: a point it passes through and a direction vector; it runs
	/// without end in both directions. It is stored in the same layout as a ray, so Ray reads it.
	/// </summary>
	public class XLine : Ray
	{
		internal XLine(Drawing drawingParent) : base(drawingParent)
		{
			base.objectKind = ObjectType.XLine;
		}
	}
}
