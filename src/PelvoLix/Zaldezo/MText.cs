using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Represents a multiline Text object.
	/// </summary>
	public class MText : DrawingEntity
	{
		internal MText(Drawing dwg)
			: base (dwg)
		{
			m_ipt = null;

			objectKind = ObjectType.MText;
		}

		/// <summary>
		/// Gets the insertion point of the text in OCS.
		/// </summary>
		/// <value>A <see cref="Point3d"/> instance.</value>
		public Point3d InsertionPoint
		{
			get

			{
				return m_ipt;
			}
		}

		/// <summary>
		/// Get a value that indicates the presence of a background mask in the multiline Text.
		/// </summary>
		/// <returns><b>true</b> presence of a background mask.</returns>
		/// <remarks>Valid from R18 onward; for previous version the method returns always <b>false</b>.</remarks>
		public bool HasBackgroundMask
		{
			get

			{
				return m_hmk;
			}
		}

		/// <summary>
		/// Gets border offset factor of the background mask when present.
		/// </summary>
		/// <value>A positif <b>Decimal number</b> >= 1.0.</value>
		/// <remarks>Valid from R18 onward; for previous version the method returns always 1.0.</remarks>
		public double BorderOffsetFactor
		{
			get

			{
				return m_bof;
			}
		}

		/// <summary>
		/// Gets the color of the background mask when present.
		/// </summary>
		/// <value>A <see cref="Color"/> instance.</value>
		/// <remarks>Valid from R18 onward; for previous version the method returns always null.</remarks>
		public Color BackgroundColor
		{
			get

			{
				return m_mkc;
			}
		}

		/// <summary>
		/// Gets the normal direction of the text.
		/// </summary>
		/// <value>A Point in WCS.</value>
		public Point3d Normal
		{
			get

			{
				return m_nrm;
			}
		}

		/// <summary>
		/// Gets the rotation in the XY plane in radians.
		/// </summary>
		/// <value>A <b>Decimal Number</b> value in the range(-2*PI to +2*PI)</value>
		public double Rotation
		{
			get

			{
				return m_rot;
			}
		}

		/// <summary>
		/// Gets the the width of the multiline Text object.
		/// </summary>
		/// <value>A <b>Decimal number</b> >= 0.</value>
		public double RectWidth
		{
			get

			{
				return m_wid;
			}
		}

		/// <summary>
		/// Gets the the height of the multiline Text object.
		/// </summary>
		/// <remarks>Valid from R21 onward; for previous version the method returns always 0.0.</remarks>
		/// <value>A <b>Decimal number</b> >= 0.</value>
		public double RectHeight
		{
			get

			{
				return m_rht;
			}
		}

		/// <summary>
		/// Gets the height of the letters.
		/// </summary>
		/// <value>A <b>Decimal number</b> > 0.</value>
		public double TextHeight
		{
			get

			{
				return m_hgt;
			}
		}

		/// <summary>
		/// Gets the attachment point of the multiline Text object.
		/// </summary>
		/// <value>An <see cref="AttachmentPoint"/> value.</value>
		public AttachmentPoint AttachmentPoint
		{
			get

			{
				return m_att;
			}
		}


		/// <summary>
		/// Gets the drawing direction.
		/// </summary>
		/// <value>A <see cref="DrawingDirection"/> value.</value>
		/// <remarks>Specifies the attachment of the bottom-right and top-right edges of the multiline Text.</remarks>
		public DrawingDirection DrawingDirection
		{
			get

			{
				return m_drd;
			}
		}

		/// <summary>
		/// Gets the extents height.
		/// </summary>
		/// <value>A positive <b>Decimal number</b>.</value>
		public double ExtentsHeight
		{
			get

			{
				return m_xdh;
			}
		}

		/// <summary>
		/// Gets the extents width.
		/// </summary>
		/// <value>A positive <b>Decimal number</b>.</value>
		public double ExtentsWidth
		{
			get

			{
				return m_xdw;
			}
		}

		/// <summary>
		/// Gets the string of text, which may include Multiple level.
		/// </summary>
		/// <value>A string.</value>
		/// <remarks>The sequence "\\P" represents a newline, "%%d" a "0", "%%p" a "±", "%%c" an "Ø", "%%%" a "%", etc.<br/>
		/// Font formatting is included embedded in the string. For example, "This is \\S+2^2;" is the Multiline Text.
		/// "This is a stack of 2+2" in vertical format. The sequence "\\S+2^2;".<br/>
		/// Codes: Stack Fraction, \\Ssuperscripted/subscripted text[#subscripted/superscripted]; The first text ends with the character "#" from "/" , "^" or "#".
		/// The second text ends with ";". A "\" can be used to escape another "\" or the characters "/" , "^" or "#" or ";". </remarks>
		public string TextString
		{
			get

			{
				return m_str;
			}
		}

		/// <summary>
		/// Gets the line spacing style of the Text.
		/// </summary>
		/// <value>A <see cref="LineSpacingStyle"/> value.</value>
		public LineSpacingStyle LineSpacingStyle
		{
			get

			{
				return m_lss;
			}
		}

		/// <summary>
		/// Gets the line spacing factor of the Text.
		/// </summary>
		/// <value>A positive <b>Decimal number</b>.</value>
		public double LineSpacingFactor
		{
			get

			{
				return m_lsf;
			}
		}

		/// <summary>
		/// Gets the text style of the multiline text object.
		/// </summary>
		/// <value>A <see cref="TextStyle"/> instance.</value>
		public TextStyle Style
		{
			get

			{
				// The style is looked up lazily and cached; if the lookup yields null, it is tried
				// again on every access.
				if (m_sty == null)
					m_sty = (PelvoLix.Zaldezo.TextStyle) drawing.GetObjectTable ().GetObjectOfType (m_xws, ObjectType.TextStyle);

				return m_sty;
			}
		}

		internal override void ReadFromBytes(byte[] buf, FileVersion ver)
		{
			// R27 shares the R24 layout. For any other version nothing is read and every field
			// keeps its default.
			if (ver == FileVersion.R15)
				SetR15 (buf);

			else if (ver == FileVersion.R18)
				SetR18 (buf);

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
			Point3d uni;
			CompactInteger hnd;
			BitStream dwr = new BitStream(buf);

			dwr.ReadCompactInt32WithLength (out shs);
			dwr.ReadCompactSmallInt ();

			pnz = dwr.ReadInt32 ();

			ReadEntity (dwr);

			m_ipt = dwr.ReadPoint3dDouble ();
			m_nrm = dwr.ReadPoint3dDouble ();

			GeometryCalculator csp = new GeometryCalculator();

			uni = dwr.ReadPoint3dDouble ();
			// The stored vector is the text direction, not an angle, so the rotation is rebuilt
			// from its components; the Y component is passed first, as ArcAngleFromCosSin expects.
			m_rot = csp.ArcAngleFromCosSin (uni.Y, uni.X);

			m_wid = dwr.ReadDoubleTagged ();
			m_hgt = dwr.ReadDoubleTagged ();

			m_att = (AttachmentPoint) dwr.ReadCompactSmallInt ();
			m_drd = (DrawingDirection) dwr.ReadCompactSmallInt ();

			m_xdh = dwr.ReadDoubleTagged ();
			m_xdw = dwr.ReadDoubleTagged ();

			m_str = dwr.ReadString ();

			m_lss = (LineSpacingStyle) dwr.ReadCompactSmallInt ();
			m_lsf = dwr.ReadDoubleTagged ();

			dwr.ReadOneBit (); // unknowbit not documented

			// R15 has no background mask, so the documented defaults are set here.
			m_hmk = false;
			m_bof = 1.0;
			m_mkc = null;

			// Handles start at the bit position given in the header, so the stream jumps there
			// whatever remains unread in the data part.
			dwr = SeekBitPosition (pnz, shs, buf);
			ReadHandles (dwr);

			hnd = new CompactInteger ();
			// The handle read after the common handles is the text style, resolved only when Style
			// is first used.
			hnd.ReadValue (dwr);
			m_xws = hnd.GetValue ();
		}

		private void SetR18(byte[] buf)
		{
			int pnz, shs, flg;
			Point3d uni;
			CompactInteger hnd;
			BitStream dwr = new BitStream(buf);

			dwr.ReadCompactInt32WithLength (out shs);
			dwr.ReadCompactSmallInt ();

			pnz = dwr.ReadInt32 ();

			ReadEntity (dwr);

			m_ipt = dwr.ReadPoint3dDouble ();
			m_nrm = dwr.ReadPoint3dDouble ();

			GeometryCalculator csp = new GeometryCalculator();

			uni = dwr.ReadPoint3dDouble ();
			m_rot = csp.ArcAngleFromCosSin (uni.Y, uni.X);

			m_wid = dwr.ReadDoubleTagged ();
			m_hgt = dwr.ReadDoubleTagged ();

			m_att = (AttachmentPoint) dwr.ReadCompactSmallInt ();
			m_drd = (DrawingDirection) dwr.ReadCompactSmallInt ();

			m_xdh = dwr.ReadDoubleTagged ();
			m_xdw = dwr.ReadDoubleTagged ();

			m_str = dwr.ReadString ();

			m_lss = (LineSpacingStyle) dwr.ReadCompactSmallInt ();
			m_lsf = dwr.ReadDoubleTagged ();

			dwr.ReadOneBit (); // unknowbit not documented

			// Bit 0 of this flag says whether mask data follows; without it the mask fields are
			// absent from the stream.
			flg = dwr.ReadSmallTagged ();

			m_hmk = false;

			if ((flg & 1) != 0)
			{
				m_hmk = true;
				m_bof = dwr.ReadDoubleTagged ();
				m_mkc = new PelvoLix.Zaldezo.Color ();
				m_mkc.ReadFrom (dwr);

				// In R18 the colour names follow the colour inline in the main stream, unlike R21
				// and later.
				if (m_mkc.IsNamedColor)
					m_mkc.ReadNames (dwr, FileVersion.R18);

				// This trailing value is read only to keep the stream aligned; it is discarded.
				dwr.ReadSmallTagged ();
			}

			dwr = SeekBitPosition (pnz, shs, buf);
			ReadHandles (dwr);

			hnd = new CompactInteger ();
			hnd.ReadValue (dwr);
			m_xws = hnd.GetValue ();
		}

		private void SetR21(byte[] buf)
		{
			int pnz, shs, flg;
			Point3d uni;
			CompactInteger hnd;
			BitStream dwr = new BitStream(buf);

			dwr.ReadCompactInt32WithLength (out shs);
			dwr.ReadCompactSmallInt ();

			pnz = dwr.ReadInt32 ();

			ReadEntity (dwr);

			m_ipt = dwr.ReadPoint3dDouble ();
			m_nrm = dwr.ReadPoint3dDouble ();

			GeometryCalculator csp = new GeometryCalculator();

			uni = dwr.ReadPoint3dDouble ();
			m_rot = csp.ArcAngleFromCosSin (uni.Y, uni.X);

			m_wid = dwr.ReadDoubleTagged ();
			// R21 adds the rectangle height between the width and the letter height; older readers
			// never set m_rht, so it stays 0.0.
			m_rht = dwr.ReadDoubleTagged ();
			m_hgt = dwr.ReadDoubleTagged ();

			m_att = (AttachmentPoint) dwr.ReadCompactSmallInt ();
			m_drd = (DrawingDirection) dwr.ReadCompactSmallInt ();

			m_xdh = dwr.ReadDoubleTagged ();
			m_xdw = dwr.ReadDoubleTagged ();

			m_lss = (LineSpacingStyle) dwr.ReadCompactSmallInt ();
			m_lsf = dwr.ReadDoubleTagged ();

			dwr.ReadOneBit (); // unknowbit not documented

			flg = dwr.ReadSmallTagged ();

			m_hmk = false;

			if ((flg & 1) != 0)
			{
				m_hmk = true;
				m_bof = dwr.ReadDoubleTagged ();
				m_mkc = new PelvoLix.Zaldezo.Color ();
				m_mkc.ReadFrom (dwr);

				dwr.ReadSmallTagged ();
			}

			// From R21 the text is stored in a separate string area, so it is read by seeking
			// there after the main data, not in sequence.
			dwr = SeekRecordStart (pnz, shs, buf);
			m_str = dwr.ReadStringWide ();

			// Colour names also live in the string area, right after the text, so they must be
			// read after m_str; they exist only when the mask flag was set.
			if ((flg & 1) != 0 && m_mkc.IsNamedColor)
				m_mkc.ReadNames (dwr, FileVersion.R21);

			dwr = SeekBitPosition (pnz, shs, buf);
			ReadHandles (dwr);

			hnd = new CompactInteger ();
			hnd.ReadValue (dwr);
			m_xws = hnd.GetValue ();
		}

		private void SetR24(byte[] buf)
		{
			int pnz, shs, dbs, dpz;
			int flg, hsz, pos;
			Point3d uni;
			CompactInteger hnd;
			BitStream dwr = new BitStream(buf);

			// The first value is the object size; its encoded length goes to dpz for the
			// string-area offset.
			pnz = dwr.ReadCompactInt32WithLength (out dpz);
			hsz = (int) dwr.ReadVarUInt64WithLength (out dbs);

			// The string and handle seeks need the combined length of both header fields just
			// read.
			shs = dpz + dbs;
			// R24 and later give the object size and the handle-stream size in the header, so the
			// bit position of the handles is derived. For example, pnz = 40 and hsz = 96 give pos
			// = 40 * 8 - 96 = 224.
			pos = pnz * 8 - hsz;

			dwr.ReadTaggedInt ();

			ReadEntity (dwr);

			m_ipt = dwr.ReadPoint3dDouble ();
			m_nrm = dwr.ReadPoint3dDouble ();

			GeometryCalculator csp = new GeometryCalculator();

			uni = dwr.ReadPoint3dDouble ();
			m_rot = csp.ArcAngleFromCosSin (uni.Y, uni.X);

			m_wid = dwr.ReadDoubleTagged ();
			m_rht = dwr.ReadDoubleTagged ();
			m_hgt = dwr.ReadDoubleTagged ();

			m_att = (AttachmentPoint) dwr.ReadCompactSmallInt ();
			m_drd = (DrawingDirection) dwr.ReadCompactSmallInt ();

			m_xdh = dwr.ReadDoubleTagged ();
			m_xdw = dwr.ReadDoubleTagged ();

			m_lss = (LineSpacingStyle) dwr.ReadCompactSmallInt ();
			m_lsf = dwr.ReadDoubleTagged ();

			dwr.ReadOneBit (); // unknowbit not documented

			flg = dwr.ReadSmallTagged ();

			m_hmk = false;

			if ((flg & 1) != 0)
			{
				m_hmk = true;
				m_bof = dwr.ReadDoubleTagged ();
				m_mkc = new PelvoLix.Zaldezo.Color ();
				m_mkc.ReadFrom (dwr);

				dwr.ReadSmallTagged ();
			}

			dwr = SeekRecordStart (pos, shs, buf);
			m_str = dwr.ReadStringWide ();

			if ((flg & 1) != 0 && m_mkc.IsNamedColor)
				m_mkc.ReadNames (dwr, FileVersion.R24);

			dwr = SeekBitPosition (pos, shs, buf);
			ReadHandles (dwr);

			hnd = new CompactInteger ();
			hnd.ReadValue (dwr);
			m_xws = hnd.GetValue ();
		}

		#region *** Members ***

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]		private Point3d			m_ipt;
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]		private Point3d			m_nrm;
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]		private double			m_rot;
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]		private double			m_wid;
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]		private double			m_rht;
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]		private double			m_hgt;
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]		private AttachmentPoint	m_att;
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]		private DrawingDirection	m_drd;
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]		private double			m_xdh;
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]		private double			m_xdw;
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]		private string			m_str;
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]		private LineSpacingStyle	m_lss;
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]		private double			m_lsf;
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]		private ulong			m_xws;
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]		private TextStyle			m_sty;
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]		private bool			m_hmk;
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]		private double			m_bof;
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]		private PelvoLix.Zaldezo.Color	m_mkc;

		#endregion


	}
}
