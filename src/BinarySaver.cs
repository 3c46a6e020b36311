using System.IO;

/// <summary>
/// Writes a byte array in one pass to a file whose name comes from a StringLookup entry.
/// </summary>
internal sealed class BinarySaver
{
	public BinarySaver()
	{
	}

	public static void SaveBytes(byte[] data)
	{
		TempFileStream file = new TempFileStream();
		string text = StringLookup.GetString(-704704705);
		file.CreateFile(text, FileAccess.Write);
		file.WriteBytes(data);
		file.CloseStream();
		file = null;
	}

	/// <summary>
	/// The suffix is appended directly to the looked-up name, with no separator added.
	/// </summary>
	public static void SaveBytes(byte[] data, string suffix)
	{
		TempFileStream file = new TempFileStream();
		string text = StringLookup.GetString(-704705289) + suffix;
		file.CreateFile(text, FileAccess.Write);
		file.WriteBytes(data);
		file.CloseStream();
		file = null;
	}
}
