namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Annotation type of a leader, as stored in the file.
	/// </summary>
	public enum AnnotationType
	{
		MText = 0,
		Tolerance = 1,
		Block = 2
	}
}
