/*
 * Decodes an ordinate dimension record into three points: origin, feature location and leader end,
 * plus the override text from R21 on. ReadFromBytes picks a reader by file version. Each reader
 * walks one BitStream in order through the header, ReadEntity, ReadVersionedData and the points,
 * then opens fresh streams for the string and the handles. R15 and R18 share one reader, as do R24
 * and R27; any other version reads nothing.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Represents an Ordinate Dimension object.
	/// </summary>
	public class OrdinateDimension : Dimension
	{
		internal OrdinateDimension(Drawing dwg)
			: base (dwg)
		{
			objectKind = ObjectType.OrdinateDimension;
		}

		/// <summary>
		/// Gets the defining point in WCS.
		/// </summary>
		/// <value>A <see cref="Point3d"/> instance.</value>
		public Point3d FeatureLocation
		{
			get

			{
				return m_ftl;
			}
		}

		/// <summary>
		/// Gets the leader end point in WCS.
		/// </summary>
		/// <value>A <see cref="Point3d"/> instance.</value>
		public Point3d LeaderEndPoint
		{
			get

			{
				return m_ldr;
			}
		}

		/// <summary>
		/// Gets the insertion point in WCS.
		/// </summary>
		/// <value>A <see cref="Point3d"/> instance.</value>
		public Point3d Origin
		{
			get

			{
				return m_org;
			}
		}

		internal override void ReadFromBytes(byte[] buf, FileVersion ver)
		{
			if (ver == FileVersion.R15)
				SetR15 (buf);

			else if (ver == FileVersion.R18)
				SetR15 (buf);

			else if (ver == FileVersion.R21)
				SetR21 (buf);

			else if (ver == FileVersion.R24)
				SetR24 (buf);

			else if (ver == FileVersion.R27)
				SetR24 (buf);
		}

		private void SetR15(byte[] buf)
		{
			int pnz, shs;
			BitStream dwr = new BitStream(buf);

			dwr.ReadCompactInt32WithLength (out shs);
			dwr.ReadCompactSmallInt ();

			// pnz is kept because both seeks at the end of the method take it, with shs, to reach
			// the handle data.
			pnz = dwr.ReadInt32 ();

			ReadEntity (dwr);
			// These calls must precede the points, since each read starts where the previous one
			// ended.
			ReadVersionedData (dwr);

			m_org = dwr.ReadPoint3dDouble ();
			m_ftl = dwr.ReadPoint3dDouble ();
			m_ldr = dwr.ReadPoint3dDouble ();

			dwr.ReadByte ();

			dwr = SeekBitPosition (pnz, shs, buf);
			ReadHandles (dwr);

			ReadObjectHandles (dwr);
		}

		private void SetR21(byte[] buf)
		{
			int pnz, shs;
			BitStream dwr = new BitStream(buf);

			dwr.ReadCompactInt32WithLength (out shs);
			dwr.ReadCompactSmallInt ();

			pnz = dwr.ReadInt32 ();

			ReadEntity (dwr);
			ReadVersionedData (dwr);

			m_org = dwr.ReadPoint3dDouble ();
			m_ftl = dwr.ReadPoint3dDouble ();
			m_ldr = dwr.ReadPoint3dDouble ();

			dwr.ReadByte ();

			// Unlike SetR15, this layout stores the override string apart from the main data, so a
			// separate stream from SeekRecordStart reads it before the handles.
			dwr = SeekRecordStart (pnz, shs, buf);
			textOverride = dwr.ReadStringWide ();

			dwr = SeekBitPosition (pnz, shs, buf);
			ReadHandles (dwr);

			ReadObjectHandles (dwr);
		}

		private void SetR24(byte[] buf)
		{
			int pnz, shs, dbs, dpz;
			int hsz, pos;
			BitStream dwr = new BitStream(buf);

			// dpz and dbs receive the encoded lengths of pnz and hsz; shs sums them.
			pnz = dwr.ReadCompactInt32WithLength (out dpz);
			hsz = (int) dwr.ReadVarUInt64WithLength (out dbs);

			shs = dpz + dbs;
			// pos replaces pnz in both seeks below; for example, pnz 100 and hsz 200 give
			// 100*8-200 = 600.
			pos = pnz * 8 - hsz;

			dwr.ReadTaggedInt ();

			ReadEntity (dwr);
			ReadVersionedData (dwr);

			m_org = dwr.ReadPoint3dDouble ();
			m_ftl = dwr.ReadPoint3dDouble ();
			m_ldr = dwr.ReadPoint3dDouble ();

			dwr.ReadByte ();

			dwr = SeekRecordStart (pos, shs, buf);
			textOverride = dwr.ReadStringWide ();

			dwr = SeekBitPosition (pos, shs, buf);
			ReadHandles (dwr);

			ReadObjectHandles (dwr);
		}

		#region *** Members ***

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]		private Point3d			m_ftl;
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]		private Point3d			m_ldr;
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]		private Point3d			m_org;

		#endregion

	}
}
