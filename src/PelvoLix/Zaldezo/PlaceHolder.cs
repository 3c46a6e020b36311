/*
 * Reads a placeholder record by skipping its header and keeping only the compact integer stored as
 * uniqueId. R15 through R21 share one header layout, and R24 and R27 share another.
 */
using System.Diagnostics.CodeAnalysis;

namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Represents a Placeholder object.
	/// </summary>
	public class PlaceHolder : DrawingObject
	{
		internal PlaceHolder(Drawing dwg)
			: base (dwg)
		{
			objectKind = ObjectType.PlaceHolder;
		}

		internal override void ReadFromBytes(byte[] buf, FileVersion ver)
		{
			if (ver == FileVersion.R15)
				SetR15 (buf);

			else if (ver == FileVersion.R18)
				SetR15 (buf);

			else if (ver == FileVersion.R21)
				SetR15 (buf);

			else if (ver == FileVersion.R24)
				SetR24 (buf);

			else if (ver == FileVersion.R27)
				SetR24 (buf);
		}

		private void SetR15(byte[] buf)
		{
			CompactInteger hnd;
			BitStream dwr = new BitStream(buf);

			// These three header values are read only to advance the stream; their results are
			// dropped.
			dwr.ReadCompactInt32 ();
			dwr.ReadCompactSmallInt ();
			dwr.ReadInt32 ();

			hnd = new CompactInteger ();
			hnd.ReadValue (dwr);
			uniqueId = hnd.GetValue ();
		}

		private void SetR24(byte[] buf)
		{
			CompactInteger hnd;
			BitStream dwr = new BitStream(buf);
			
			// This is the same skip as SetR15, but with a variable-length 64-bit value and a
			// tagged int in the last two slots.
			dwr.ReadCompactInt32 ();
			dwr.ReadVarUInt64 ();
			dwr.ReadTaggedInt ();

			hnd = new CompactInteger ();
			hnd.ReadValue (dwr);
			uniqueId = hnd.GetValue ();
		}
	}
}
