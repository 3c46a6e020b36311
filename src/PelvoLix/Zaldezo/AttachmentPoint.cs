namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Attachment point of multiline text, as stored in the file.
	/// </summary>
	public enum AttachmentPoint
	{
	}
}
