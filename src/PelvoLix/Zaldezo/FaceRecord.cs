/*
 * Reads a record of four vertex indices and exposes them as read-only properties. ReadFromBytes
 * picks a header layout by file version. The body is the common entity data followed by four
 * compact small ints. The stream is then repositioned with SeekBitPosition before ReadHandles.
 */
namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// An invisible DXF-only record used internally.
	/// </summary>
	public class FaceRecord : DrawingEntity
	{
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private int _iVI1;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private int _iVI2;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private int _iVI3;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private int _iVI4;

		internal FaceRecord(Drawing drawing)
			: base(drawing)
		{
			base.objectKind = ObjectType.FaceRecord;
		}

		/// <summary>
		/// First vertex index.
		/// </summary>
		public int VertexIndex1 {get {return _iVI1; } }

		/// <summary>
		/// Second vertex index.
		/// </summary>
		public int VertexIndex2 { get { return _iVI2; } }

		/// <summary>
		/// Third vertex index.
		/// </summary>
		public int VertexIndex3 { get { return _iVI3; } }

		/// <summary>
		/// Fourth vertex index.
		/// </summary>
		public int VertexIndex4 { get { return _iVI4; } }

		/// <summary>
		/// Versions other than R15, R18, R21, R24 and R27 read nothing, so all four indices stay 0.
		/// </summary>
		internal override void ReadFromBytes(byte[] data, FileVersion version)
		{
			if (version == FileVersion.R15)
			{
				R15(data);
			}
			else if (version == FileVersion.R18)
			{
				R15(data);
			}
			else if (version == FileVersion.R21)
			{
				R15(data);
			}
			else if (version == FileVersion.R24)
			{
				R24(data);
			}
			else if (version == FileVersion.R27)
			{
				R24(data);
			}
		}

		private void R15(byte[] data)
		{
			BitStream SR = new BitStream(data);
			int lSize;
            int totalBits;
			
			SR.ReadCompactInt32WithLength(out totalBits);
			SR.ReadCompactSmallInt();
			
			// lSize is the 32-bit value later passed to SeekBitPosition together with totalBits to
			// reach the handle data.
			lSize = SR.ReadInt32();

			ReadEntity(SR);

			// The indices are read in the order 1 to 4, and their values are not range-checked
			// here.
			_iVI1 = SR.ReadCompactSmallInt();
			_iVI2 = SR.ReadCompactSmallInt();
			_iVI3 = SR.ReadCompactSmallInt();
			_iVI4 = SR.ReadCompactSmallInt();
            
			SR = SeekBitPosition(lSize, totalBits, data);

			ReadHandles(SR);
		}

		private void R24(byte[] data)
		{			
			BitStream reader = new BitStream(data);
			int totalBits;
            int remainderFlag;
			
            totalBits = reader.ReadCompactInt32WithLength(out remainderFlag);
            int lengthSize;
			int handleStreamLength = (int)reader.ReadVarUInt64WithLength(out lengthSize);	
            int objectStart = remainderFlag + lengthSize;
            // As in Face3d, totalBits 40 and a handle-stream length of 96 give 320 - 96 = 224.
            int mainStreamLength = (totalBits * 8) - handleStreamLength;
            reader.ReadTaggedInt();

			ReadEntity(reader);

			_iVI1 = reader.ReadCompactSmallInt();
			_iVI2 = reader.ReadCompactSmallInt();
			_iVI3 = reader.ReadCompactSmallInt();
			_iVI4 = reader.ReadCompactSmallInt();

			// The new reader starts at the computed position rather than where the indices ended.
			reader = SeekBitPosition(mainStreamLength, objectStart, data);

			ReadHandles(reader);
		}
	}
}
