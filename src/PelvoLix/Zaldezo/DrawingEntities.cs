/*
 * Decodes three kinds of drawing entity from bit-packed records: leaders, lightweight polylines
 * and lines. It also defines the vertex and vertex-list types that a polyline fills. Each entity's
 * ReadFromBytes picks a reader by FileVersion: R15, R18 and R21 go to one reader, and R24 and R27
 * go to another. In both readers a BitStream walks the main area in a fixed field order, including
 * ReadEntity's shared data. The stream is then rebuilt with SeekBitPosition so that ReadHandles
 * and any entity-specific handles come from the handle area. Leader resolves its handles on demand
 * through the drawing's object table and parses dimstyle overrides from its extended data, and
 * Line can also write itself back into a record.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Defines a leader entity. 
	/// </summary>
	public class Leader 
		: DrawingEntity
	{
		/// <summary>
		/// Holds the leader's vertices in the order they appear in the record; it is created empty
		/// in the constructor and filled only by the readers.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3dList																															_points;
		/// <summary>
		/// Points at the same object as _points, seen through IEntityPool so the readers can call
		/// AddFromPool.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private IEntityPool<Point3d>																												_iPoints;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private AnnotationType																														_aType;
		/// <summary>
		/// Handle of the attached annotation, read from the handle area; the Annotation getter
		/// resolves it according to _aType.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ulong																																_handle;
		/// <summary>
		/// These three caches start null; Annotation fills at most the one that matches _aType, on
		/// first access.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private MText																																_annoMText;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Tolerance																															_annoTolerance;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private BlockReference																														_annoBlock;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private LeaderType																															_lType;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d																																_endPointProj;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d																																_annoNormal;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double																																_annoTextWidth;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double																																_annoTextHeight;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d																																_annoHorizDir;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool																																_isHookLineOnX;
		/// <summary>
		/// A value of 0 makes DimStyle fall back to the drawing's first dimstyle instead of looking
		/// up a handle.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ulong																																_dsHandle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DimStyle																															_dimStyle;
		/// <summary>
		/// Set only by extractObjectMetrics_R2007 after a record is read, and false on every path
		/// where no valid override area is found.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool																																_hasOverrides;
		/// <summary>
		/// Stays null unless extractExtendedDataOverrides runs, so callers should check
		/// HasOverrides before using Overrides.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DimStyleOverrideList																												_overrides;


		internal 
		Leader(
			Drawing																																	ownerDrawing) 
			: base(
				ownerDrawing)
		{
			_points =
				new Point3dList();

			_iPoints =
				_points;

			_annoMText =
				null;

			_annoTolerance =
				null;

			_annoBlock =
				null;

			this.objectKind =
				ObjectType.Leader;
		}

		// properties ...

		/// <summary>
		/// Retrieves a collection of 3D points used by this leader.
		/// </summary>
		public Point3dList
		Points
		{
			get
			{
				return
					_points;
			}
		}

		/// <summary>
		/// Retrieves the type of annotation that is attached to this leader. 
		/// </summary>
		public AnnotationType
		AnnotationType
		{
			get
			{
				return _aType;
			}
		}

		/// <summary>
		/// Retrieves the leaderline type. 
		/// </summary>
		public LeaderType
		Type
		{
			get
			{
				return _lType;
			}
		}

		/// <summary>
		/// Retrieves the point that describes the projection of the leader's annotation mark.
		/// </summary>
		public Point3d
		EndPointProjection
		{
			get
			{
				return
					_endPointProj;
			}
		}

		/// <summary>
		/// Retrieves the normal of the annotation mark.
		/// </summary>
		public Point3d
		Normal
		{
			get
			{
				return
					_annoNormal;
			}
		}

		/// <summary>
		/// Retrieves the leader's annotation. 
		/// </summary>
		public DrawingEntity
		Annotation
		{
			get
			{
				DrawingEntity																														returnValue;

				// Each annotation kind has its own cache field; the object table is queried with
				// the stored handle and the matching ObjectType, and the result is kept for later
				// calls. If the lookup yields null, the field stays null and the lookup is
				// repeated on the next access.
				switch(_aType)
				{
					case
						AnnotationType.Block:

						if(_annoBlock == null)
						{
							_annoBlock =
								(BlockReference)this.drawing.GetObjectTable().GetObjectOfType(this._handle, ObjectType.BlockReference);
						}

						returnValue =
							_annoBlock;

						break;

					case
						AnnotationType.MText:

						if(_annoMText == null)
						{
							_annoMText =
								(MText)this.drawing.GetObjectTable().GetObjectOfType(this._handle, ObjectType.MText);
						}

						returnValue =
							_annoMText;

						break;

					case
						AnnotationType.Tolerance:

						if(_annoTolerance == null)
						{
							_annoTolerance =
								(Tolerance)this.drawing.GetObjectTable().GetObjectOfType(this._handle, ObjectType.Tolerance);
						}

						returnValue =
							_annoTolerance;

						break;

					// Any AnnotationType value other than Block, MText and Tolerance gives no
					// annotation.
					default:

						returnValue =
							null;

						break;
				}

				return
					returnValue;
			}
		}

		/// <summary>
		/// Retrieves the horizontal annotation text height.
		/// </summary>
		public double
		TextHeight
		{
			get
			{
				return
					_annoTextHeight;
			}
		}

		/// <summary>
		/// Retrieves the horizontal annotation text width.
		/// </summary>
		public double
		TextWidth
		{
			get
			{
				return
					_annoTextWidth;
			}
		}

		/// <summary>
		/// Retrieves the horizontal annotation direction.
		/// </summary>
		public Point3d
		HorizontalDirection
		{
			get
			{
				return
					_annoHorizDir;
			}
		}

		/// <summary>
		/// Determines whether or not the hookline is on X dir.
		/// </summary>
		public bool
		IsHookLineOnXDir
		{
			get
			{
				return
					_isHookLineOnX;
			}
		}

		/// <summary>
		/// Retrieves the dimstyle that is applied to the leader.
		/// </summary>
		public DimStyle
		DimStyle
		{
			get
			{
				// The dimstyle is resolved on first access and cached: a zero handle selects
				// drawing.DimStyles[0], and any other handle is looked up as a DimStyle in the
				// object table.
				if(_dimStyle == null)
				{
					if(_dsHandle == 0L)
					{
						_dimStyle =
							this.drawing.DimStyles[0];
					}
					else
					{
						_dimStyle =
							(DimStyle)this.drawing.GetObjectTable().GetObjectOfType(this._dsHandle, ObjectType.DimStyle);
					}
				}

				return
					_dimStyle;
			}
		}

		/// <summary>
		/// Determines whether or not the leader has dimstyle overrides.
		/// </summary>
		public bool
		HasOverrides
		{
			get
			{
				return
					_hasOverrides;
			}
		}

		/// <summary>
		/// Retrieves a list of dimstyle overrides.
		/// </summary>
		public DimStyleOverrideList
		Overrides
		{
			get
			{
				return
					_overrides;
			}
		}

		// methods ...

		internal override void
		ReadFromBytes(
			byte[]																																	dataBytes,
			FileVersion																																fileVersion)
		{
			// R15, R18 and R21 share the R15 layout and R24 and R27 share the R24 layout; for any
			// other version nothing is decoded.
			if(fileVersion == FileVersion.R15)
			{
				extractFromByteArray_R15(
					dataBytes);
			}
			else if(fileVersion == FileVersion.R18)
			{
				extractFromByteArray_R15(
					dataBytes);
			}
			else if(fileVersion == FileVersion.R21)
			{
				extractFromByteArray_R15(
					dataBytes);
			}
			else if(fileVersion == FileVersion.R24)
			{
				extractFromByteArray_R24(
					dataBytes);
			}
			else if(fileVersion == FileVersion.R27)
			{
				extractFromByteArray_R24(
					dataBytes);
			}

			// Runs after any reader, including when no version matched, because it works on the
			// extended data that ReadEntity has already stored rather than on the raw bytes.
			extractObjectMetrics_R2007();
		}

		void
		extractFromByteArray_R15(
			byte[]																																	dataBytes)
		{
			int																																		i, annotationTypeNumeric, leaderTypeNumeric, landingFlag, hookLineDirectionFlag, nPoints;
			Point3d																																	point;
			BitStream																																dataReader;
			CompactInteger																															handleReader;
			int																																		handleAreaCurrentOffset;
			int																																		unlimitedDataZoneOffset;

			dataReader =
				new BitStream(
					dataBytes);

			// The R15 header gives the length of the unlimited data zone through the out parameter
			// and then a 32-bit handle-area offset; together they later locate the handle area for
			// SeekBitPosition.
			dataReader.ReadCompactInt32WithLength(
				out unlimitedDataZoneOffset);

			dataReader.ReadCompactSmallInt();

			handleAreaCurrentOffset =
				dataReader.ReadInt32();

			ReadEntity(
				dataReader);

			// This bit is read and discarded; it must still be consumed so that the fields after
			// it stay aligned.
			dataReader.ReadOneBit();

			annotationTypeNumeric =
				dataReader.ReadCompactSmallInt();

			this._aType =
				(AnnotationType)annotationTypeNumeric;

			leaderTypeNumeric =
				dataReader.ReadCompactSmallInt();

			// The annotation type and leader type are read before the points; the leader type is
			// kept as a raw number until the landing bit further on decides its final value.
			nPoints =
				dataReader.ReadSmallTagged();

			// Each point is added in file order, so Points keeps the vertex sequence of the
			// record; a count of zero adds nothing.
			for(i = 0; i < nPoints; i++)
			{
				point =
					dataReader.ReadPoint3dDouble();

				this._iPoints.AddFromPool(
					point);
			}

			// This point and the one read after the horizontal direction are skipped, but they
			// must still be read to keep the following fields in place.
			dataReader.ReadPoint3dDouble();

			this._annoNormal =
				dataReader.ReadPoint3dDouble();

			this._annoHorizDir =
				dataReader.ReadPoint3dDouble();

			dataReader.ReadPoint3dDouble();

			this._endPointProj =
				dataReader.ReadPoint3dDouble();

			this._annoTextHeight =
				dataReader.ReadDoubleTagged();

			this._annoTextWidth =
				dataReader.ReadDoubleTagged();

			// Any nonzero bit value counts as true.
			hookLineDirectionFlag =
				dataReader.ReadOneBit();

			if(hookLineDirectionFlag == 0)
			{
				this._isHookLineOnX =
					false;
			}
			else
			{
				this._isHookLineOnX =
					true;
			}

			landingFlag =
				dataReader.ReadOneBit();

			// The landing bit shifts the leader type by two: for example a raw value of 1 with the
			// landing bit set becomes (LeaderType)3, and with the bit clear it stays
			// (LeaderType)1.
			if(landingFlag == 0)
			{
				this._lType =
					(LeaderType)leaderTypeNumeric;
			}
			else
			{
				this._lType =
					(LeaderType)(leaderTypeNumeric + 2);
			}

			// The trailing small int and two bits end the main area; they are consumed but not
			// stored.
			dataReader.ReadCompactSmallInt();

			dataReader.ReadOneBit();
			dataReader.ReadOneBit();

			// Decoding moves to the handle area, so the stream is replaced by one positioned from
			// the offset and zone length read in the header.
			dataReader =
				SeekBitPosition(
					handleAreaCurrentOffset,
					unlimitedDataZoneOffset,
					dataBytes);

			// ReadHandles reads the common entity handles first; the two CompactInteger reads
			// after it depend on that order, with the annotation handle first and the dimstyle
			// handle second.
			ReadHandles(
				dataReader);

			handleReader =
				new CompactInteger();

			handleReader.ReadValue(
				dataReader);

			this._handle =
				handleReader.GetValue();

			handleReader.ReadValue(
				dataReader);

			this._dsHandle =
				handleReader.GetValue();
		}

		void
		extractFromByteArray_R24(
			byte[]																																	dataBytes)
		{
			int																																		i, annotationTypeNumeric, leaderTypeNumeric, landingFlag, hookLineDirectionFlag, nPoints;
			Point3d																																	point;
			BitStream																																dataReader;
			CompactInteger																															handleReader;
			int																																		handleAreaCurrentOffset;
			int																																		unlimitedDataZoneOffset;

			dataReader =
				new BitStream(
					dataBytes);

			// In the R24 layout, the first value gives the handle-area offset and its out
			// parameter gives the zone length, replacing the separate ReadInt32 of the R15 layout.
			handleAreaCurrentOffset =
				dataReader.ReadCompactInt32WithLength(
					out unlimitedDataZoneOffset);

			int																																		trailerSize;
			// The trailer total is used as a bit count to shorten the main area, and the length of
			// its own encoding is added to the handle-area size.
			int																																		totalTrailerSize =
				(int)dataReader.ReadVarUInt64WithLength(
					out trailerSize);

			int																																		handleAreaSize =
				unlimitedDataZoneOffset + trailerSize;

			// The offset is multiplied by 8, which turns a byte count into bits: for example an
			// offset of 100 and a trailer total of 16 give 100 * 8 - 16 = 784.
			int																																		mainAreaSize =
				handleAreaCurrentOffset * 8 - totalTrailerSize;

			// Consumed and discarded; the main fields from here on are read exactly as in the R15
			// layout.
			dataReader.ReadTaggedInt();

			ReadEntity(
				dataReader);

			dataReader.ReadOneBit();

			annotationTypeNumeric =
				dataReader.ReadCompactSmallInt();

			this._aType =
				(AnnotationType)annotationTypeNumeric;

			leaderTypeNumeric =
				dataReader.ReadCompactSmallInt();

			nPoints =
				dataReader.ReadSmallTagged();

			for(i = 0; i < nPoints; i++)
			{
				point =
					dataReader.ReadPoint3dDouble();

				this._iPoints.AddFromPool(
					point);
			}

			dataReader.ReadPoint3dDouble();

			this._annoNormal =
				dataReader.ReadPoint3dDouble();

			this._annoHorizDir =
				dataReader.ReadPoint3dDouble();

			dataReader.ReadPoint3dDouble();

			this._endPointProj =
				dataReader.ReadPoint3dDouble();

			this._annoTextHeight =
				dataReader.ReadDoubleTagged();

			this._annoTextWidth =
				dataReader.ReadDoubleTagged();

			hookLineDirectionFlag =
				dataReader.ReadOneBit();

			if(hookLineDirectionFlag == 0)
			{
				this._isHookLineOnX =
					false;
			}
			else
			{
				this._isHookLineOnX =
					true;
			}

			landingFlag =
				dataReader.ReadOneBit();

			if(landingFlag == 0)
			{
				this._lType =
					(LeaderType)leaderTypeNumeric;
			}
			else
			{
				this._lType =
					(LeaderType)(leaderTypeNumeric + 2);
			}

			dataReader.ReadCompactSmallInt();

			dataReader.ReadOneBit();
			dataReader.ReadOneBit();

			// The R24 layout uses the computed main-area size and handle-area size where the R15
			// layout uses the raw header values; everything after this seek matches the R15
			// reader.
			dataReader =
				SeekBitPosition(
					mainAreaSize,
					handleAreaSize,
					dataBytes);

			ReadHandles(
				dataReader);

			handleReader =
				new CompactInteger();

			handleReader.ReadValue(
				dataReader);

			this._handle =
				handleReader.GetValue();

			handleReader.ReadValue(
				dataReader);

			this._dsHandle =
				handleReader.GetValue();
		}

		void
		extractObjectMetrics_R2007()
		{
			Boolean																																	overridesExist;
			RegAppExtendedData																														extData =
				null;

			// Overrides are looked for only under one registered application name; a missing name
			// makes the ExtendedData indexer throw the library's KeyNotFoundException, which is
			// caught here and read as no overrides.
			if(HasXData == true)
			{
				try
				{
					overridesExist =
						true;

					extData =
						this.ExtendedData[StringLookup.GetString(-704701714)];
				}
				catch(PelvoLix.Zaldezo.Exceptions.KeyNotFoundException)
				{
					overridesExist =
						false;
				}

				if(overridesExist == true)
				{
					Int32																															extDataAreaBegin, extDataAreaDataItemsCount;

					// An override area counts only when extractExtendedDataAreaInfo accepts its
					// layout; otherwise HasOverrides is false and _overrides stays null.
					if(extractExtendedDataAreaInfo(
						extData, 
						out extDataAreaBegin,
						out extDataAreaDataItemsCount) == true)
					{
						this._hasOverrides =
							true;

						extractExtendedDataOverrides(
							extData,
							extDataAreaBegin,
							extDataAreaDataItemsCount);
					}
					else
					{
						this._hasOverrides =
							false;
					}
				}
				else
				{
					this._hasOverrides =
						false;
				}
			}
			else
			{
				this._hasOverrides =
					false;
			}
		}

		Boolean
		extractExtendedDataAreaInfo(
			RegAppExtendedData																														extData,
			out Int32																																extDataAreaBegin,
			out Int32																																extDataAreaDataItemsCount)
		{
			Boolean																																	returnValue =
				false;

			extDataAreaBegin =
				0;

			extDataAreaDataItemsCount =
				0;

			Int32																																	i;
			String																																	str;
			Int32																																	startOffset =
				0;

			Int32																																	itemsCount =
				0;

			// Finds the first item of data type 1000 whose string equals the looked-up marker;
			// later matches are ignored.
			for(i = 0; i < extData.DataItems.Count; i++)
			{
				if(extData.DataItems[i].DataType == 1000)
				{
					str =
						(String)extData.DataItems[i].Value;

					if(str == StringLookup.GetString(-704701725))
					{
						returnValue =
							true;

						startOffset =
							i;

						break;
					}
				}
			}

			if(returnValue == true)
			{
				// The item right after the marker must have data type 1002 and hold a second
				// looked-up string, or the area is rejected.
				startOffset++;

				itemsCount =
					0;

				if(extData.DataItems[startOffset].DataType == 1002)
				{
					if((String)extData.DataItems[startOffset].Value == StringLookup.GetString(-704700558))
					{
						// The area begins at the item after that opening item; both
						// extDataAreaBegin and startOffset move to it.
						extDataAreaBegin =
							startOffset =
								startOffset + 1;

						// Counts items until the next item of type 1002 or the end of the list.
						// For example, with the marker at index 3 and the opening item at 4, items
						// 5 to 10 followed by a type 1002 item at 11 give a begin index of 5 and a
						// count of 6.
						do
						{
							if(extData.DataItems[startOffset].DataType == 1002)
							{
								break;
							}

							startOffset++;

							itemsCount++;
						}
						while(
							startOffset < extData.DataItems.Count);

						// Items come as code/value pairs, so an odd count rejects the area, and an
						// even one reports the number of pairs: 6 items give 3.
						if((itemsCount % 2) != 0)
						{
							returnValue =
								false;
						}
						else
						{
							extDataAreaDataItemsCount =
								itemsCount / 2;
						}
					}
					else
					{
						returnValue =
							false;
					}
				}
				else
				{
					returnValue =
						false;
				}
			}

			return
				returnValue;
		}

		void
		extractExtendedDataOverrides(
			RegAppExtendedData																														extData,
			Int32																																	extDataAreaBegin,
			Int32																																	extDataAreaDataItemsCount)
		{
			Int32																																	i;
			DrawingObject																															variant;

			this._overrides =
				new DimStyleOverrideList();

			// Each pair holds an Int32 override code followed by its value. Codes that
			// extractOverridenDimStyle resolves are stored with the resolved object, and all
			// others keep the raw value.
			for(i = 0; i < extDataAreaDataItemsCount; i++)
			{
				if(extractOverridenDimStyle(
					(Int32)extData.DataItems[extDataAreaBegin].Value,
					extData.DataItems[extDataAreaBegin + 1].Value,
					out variant) == true)
				{
					addDimStyleOverride(
						(Int32)extData.DataItems[extDataAreaBegin].Value,
						variant);
				}
				else
				{
					addDimStyleOverride(
						(Int32)extData.DataItems[extDataAreaBegin].Value,
						extData.DataItems[extDataAreaBegin + 1].Value);
				}

				// Moves past both items of the pair just handled.
				extDataAreaBegin++;
				extDataAreaBegin++;
			}

			// The list is sorted through ISortableList only when it has two or more entries.
			if(this._overrides.Count > 1)
			{
				ISortableList
					eList =
						this._overrides;

				eList.Sort();
			}
		}

		void
		addDimStyleOverride(
			Int32																																	overrideCode,
			object																																	oValue)
		{
			IEntityPool<DimStyleOverride>
				dsoList;

			DimStyleOverride
				dso =
					new DimStyleOverride();

			// The name comes from the DxfCode enum, so a code that is not a member of that enum
			// gets its number as its name, as .NET's Enum.ToString does.
			dso.SetOverrideName(
				((DxfCode)overrideCode).ToString());

			dso.SetOverrideCode(
				overrideCode);

			dso.SetOverrideValue(
				oValue);

			dsoList =
				this._overrides;

			dsoList.AddFromPool(
				dso);
		}

		Boolean
		extractOverridenDimStyle(
			Int32																																	overrideCode,
			object																																	oValue,
			out DrawingObject																														variant)
		{
			Boolean					returnValue =
				false;

			variant =
				null;

			ulong																																	handle;

			// Codes 340 to 344 carry handles: 340 is resolved as a TextStyle and 341 to 344 as
			// Blocks. Any other code returns false, and the caller then stores the raw value.
			if(overrideCode == 340)
			{
				handle =
					(ulong)oValue;

				// A zero handle leaves variant null, yet the method still returns true, so the
				// override is stored with a null value instead of the raw handle.
				if(handle != 0L)
				{
					TextStyle																													dsTxtStyle =
						(TextStyle)this.drawing.GetObjectTable().GetObjectOfType(
							handle,
							PelvoLix.Zaldezo.ObjectType.TextStyle);

					variant =
						dsTxtStyle;
				}

				returnValue =
					true;
			}
			else if(overrideCode == 341)
			{
				handle =
					(ulong)oValue;

				if(handle != 0L)
				{
					Block																														dsBlockArrowFirst =
						(Block)this.drawing.GetObjectTable().GetObjectOfType(
							handle,
							PelvoLix.Zaldezo.ObjectType.Block);

					variant =
						dsBlockArrowFirst;
				}

				returnValue =
					true;
			}
			else if(overrideCode == 342)
			{
				handle =
					(ulong)oValue;

				if(handle != 0L)
				{
					Block																														dsBlockArrowSecond =
						(Block)this.drawing.GetObjectTable().GetObjectOfType(
							handle,
							PelvoLix.Zaldezo.ObjectType.Block);

					variant =
						dsBlockArrowSecond;
				}

				returnValue =
					true;
			}
			else if(overrideCode == 343)
			{
				handle =
					(ulong)oValue;

				if(handle != 0L)
				{
					Block																														dsBlockLeader =
						(Block)this.drawing.GetObjectTable().GetObjectOfType(
							handle,
							PelvoLix.Zaldezo.ObjectType.Block);

					variant =
						dsBlockLeader;
				}

				returnValue =
					true;
			}
			else if(overrideCode == 344)
			{
				handle =
					(ulong)oValue;

				if(handle != 0L)
				{
					Block																														dsBlockUnnamed =
						(Block)this.drawing.GetObjectTable().GetObjectOfType(
							handle,
							PelvoLix.Zaldezo.ObjectType.Block);

					variant =
						dsBlockUnnamed;
				}

				returnValue =
					true;
			}

			return
				returnValue;
		}
	}

	/// <summary>
	/// Defines a lightweight polyline entity. 
	/// </summary>
	public class LightweightPolyline 
		: DrawingEntity
	{
		/// <summary>
		/// Vertex list and its IEntityPool view are the same object, as in Leader, so the readers
		/// can add vertices through AddFromPool.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private LightweightVertexList																												_vertices;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private IEntityPool<LightweightVertex>																										_iVertices;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Boolean																																_isPlineClosed;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Double																																_elevation;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Boolean																																_hasLineTypeGen;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Double																																_thickness;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d																																_plineNormal;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Boolean																																_hasConstantWidth;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Double																																_constantWidth;


		internal 
		LightweightPolyline(
			Drawing																																	ownerDrawing) 
			: base(
				ownerDrawing)
		{
			_vertices =
				new LightweightVertexList();

			_iVertices =
				_vertices;

			this.objectKind =
				ObjectType.LightweightPolyline;
		}

		// properties ...

		/// <summary>
		/// Retrieves a collection of 3D points describing the lightweight polyline geometry.
		/// </summary>
		public LightweightVertexList
		Vertices
		{
			get
			{
				return
					_vertices;
			}
		}

		/// <summary>
		/// Retrieves the area of the lightweight polyline.
		/// </summary>
		public Double
		Area
		{
			get
			{
				// The area is recomputed with a new GeometryCalculator on every access and is
				// never cached.
				GeometryCalculator																												geometryCalculator =
					new GeometryCalculator();

				Double																															returnValue =
					geometryCalculator.PolygonArea(
						_vertices);

				return returnValue;
			}
		}

		/// <summary>
		/// Determines whether or not the lightweight polyline is closed.
		/// </summary>
		public Boolean
		IsClosed
		{
			get
			{
				return
					_isPlineClosed;
			}
		}

		/// <summary>
		/// Retrieves the lightweight polyline's elevation.
		/// </summary>
		public Double
		Elevation
		{
			get
			{
				return
					_elevation;
			}
		}

		/// <summary>
		/// Determines whether or not the lightweight polyline has its linetype generated.
		/// </summary>
		public Boolean
		LineTypeGeneration
		{
			get
			{
				return
					_hasLineTypeGen;
			}
		}

		/// <summary>
		/// Retrieves the lightweight polyline's thickness.
		/// </summary>
		public Double
		Thickness
		{
			get
			{
				return
					_thickness;
			}
		}

		/// <summary>
		/// Retrieves the lightweight polyline's normal.
		/// </summary>
		public Point3d
		Normal
		{
			get
			{
				return
					_plineNormal;
			}
		}

		/// <summary>
		/// Determines whether or not the lightweight polyline has a constant width.
		/// </summary>
		public Boolean
		HasConstantWidth
		{
			get
			{
				return
					_hasConstantWidth;
			}
		}

		/// <summary>
		/// Retrieves the constant width value of the lightweight polyline.
		/// </summary>
		public Double
		ConstantWidth
		{
			get
			{
				return
					_constantWidth;
			}
		}

		// methods ...

		internal override void
		ReadFromBytes(
			byte[]																																	dataBytes,
			FileVersion																																fileVersion)
		{
			// Same version split as the other entities: R15, R18 and R21 use the R15 layout, and
			// R24 and R27 use the R24 layout; other versions leave the entity unread.
			if(fileVersion == FileVersion.R15)
			{
				extractFromByteArray_R15(
					dataBytes);

				return;
			}

			if(fileVersion == FileVersion.R18)
			{
				extractFromByteArray_R15(
					dataBytes);

				return;
			}

			if(fileVersion == FileVersion.R21)
			{
				extractFromByteArray_R15(
					dataBytes);

				return;
			}

			if(fileVersion == FileVersion.R24)
			{
				extractFromByteArray_R24(
					dataBytes);

				return;
			}

			if(fileVersion == FileVersion.R27)
			{
				extractFromByteArray_R24(
					dataBytes);
			}
		}

		void
		extractFromByteArray_R15(
			byte[]																																	dataBytes)
		{
			Int32																																	i;
			Int32																																	plineFlag, nPoints, nBulges, nWidths;
			Boolean																																hasOneConstWidth;
			Double																																pline_C_StartW;
			Point3d																																plineNormal;
			Point2d																																point;
			Double																																lwX, lwY;
			List<Point2d>																															srcPoints;
			List<Double>																															srcBulges;
			List<Point2d>																															srcWidths;
			LightweightVertex																														lwVertex;
			Point3d																																p;

			BitStream																																dataReader =
				new BitStream(
					dataBytes);

			int																																		handleAreaCurrentOffset;
			int																																		unlimitedDataZoneOffset;

			dataReader.ReadCompactInt32WithLength(
				out unlimitedDataZoneOffset);

			dataReader.ReadCompactSmallInt();

			handleAreaCurrentOffset =
				dataReader.ReadInt32();

			ReadEntity(
				dataReader);

			// Each bit of the flag word decides either a stored property or whether an optional
			// field follows: 512 means closed and 256 means linetype generation. Bits 4, 8, 2 and
			// 1 each mean that a constant width, elevation, thickness or normal is present. Bits
			// 16 and 32 mean that bulge and width counts follow.
			plineFlag =
				dataReader.ReadCompactSmallInt();

			if((plineFlag & 512) == 0)
			{
				this._isPlineClosed =
					false;
			}
			else
			{
				this._isPlineClosed =
					true;
			}

			if((256 & plineFlag) == 0)
			{
				this._hasLineTypeGen =
					false;
			}
			else
			{
				this._hasLineTypeGen =
					true;
			}

			// Optional fields are read in the order constant width, elevation, thickness, normal,
			// because the stream holds only the ones whose bits are set.
			if((4 & plineFlag) == 0)
			{
				hasOneConstWidth =
					false;

				pline_C_StartW =
					0.0;
			}
			else
			{
				hasOneConstWidth =
					true;

				pline_C_StartW =
					dataReader.ReadDoubleTagged();
			}

			if((8 & plineFlag) == 0)
			{
				this._elevation =
					0.0;
			}
			else
			{
				this._elevation =
					dataReader.ReadDoubleTagged();
			}

			if((2 & plineFlag) == 0)
			{
				this._thickness =
					0.0;
			}
			else
			{
				this._thickness =
					dataReader.ReadDoubleTagged();
			}

			// Without bit 1 the normal defaults to (0, 0, 1).
			if((1 & plineFlag) == 0)
			{
				plineNormal =
					new Point3d();

				plineNormal.X =
					0.0;

				plineNormal.Y =
					0.0;

				plineNormal.Z =
					1.0;
			}
			else
			{
				plineNormal =
					dataReader.ReadPoint3dDouble();
			}

			this._plineNormal =
				plineNormal;

			nPoints =
				dataReader.ReadSmallTagged();

			nBulges =
				0;

			nWidths =
				0;

			// The bulge and width counts follow the point count; when their bits are clear the
			// counts stay 0.
			if((16 & plineFlag) != 0)
			{
				nBulges =
					dataReader.ReadSmallTagged();
			}

			// When bit 32 is clear and no constant width was read, the polyline is treated as
			// having a constant width of 0. HasConstantWidth is therefore false only when bit 32
			// is set and bit 4 is not; for example, a flag word of 512 | 16 gives a closed
			// polyline with constant width 0.
			if((32 & plineFlag) == 0)
			{
				if(hasOneConstWidth == false)
				{
					hasOneConstWidth =
						true;

					pline_C_StartW =
						0.0;
				}
			}
			else
			{
				nWidths =
					dataReader.ReadSmallTagged();
			}

			this._hasConstantWidth =
				hasOneConstWidth;

			this._constantWidth =
				pline_C_StartW;

			srcPoints =
				new List<Point2d>();

			srcBulges =
				new List<Double>();

			srcWidths =
				new List<Point2d>();

			// The first vertex is read as raw coordinates, and each later X and Y is read relative
			// to the coordinate of the vertex before it, so the points must be read strictly in
			// order.
			point =
				dataReader.ReadPoint2dRaw();

			srcPoints.Add(
				point);

			lwX =
				point.X;

			lwY =
				point.Y;

			for(i = 1; i < nPoints; i++)
			{
				point =
					new Point2d();

				point.X =
					dataReader.ReadDoubleDelta(
						lwX);

				point.Y =
					dataReader.ReadDoubleDelta(
						lwY);

				srcPoints.Add(
					point);

				lwX =
					point.X;

				lwY =
					point.Y;
			}

			for(i = 0; i < nBulges; i++)
			{
				srcBulges.Add(
					dataReader.ReadDoubleTagged());
			}

			for(i = 0; i < nWidths; i++)
			{
				srcWidths.Add(
					dataReader.ReadPoint2dDouble());
			}

			// The vertices are built only after all points, bulges and widths have been read,
			// because the stream stores them as three separate runs.
			for(i = 0; i < nPoints; i++)
			{
				lwVertex =
					new LightweightVertex();

				p =
					new Point3d();

				p.X =
					srcPoints[i].X;

				p.Y =
					srcPoints[i].Y;

				// Every vertex gets the polyline's elevation as its Z, which is 0 when bit 8 is
				// clear.
				p.Z =
					this._elevation;

				lwVertex.SetPoint(
					p);

				// Vertices at index nBulges or beyond keep the default bulge.
				if(i < nBulges)
				{
					lwVertex.SetBulge(
						(Double)srcBulges[i]);
				}

				// A constant width overrides any per-vertex widths read from the stream. Without
				// one, only the first nWidths vertices get widths, with X as the start width and Y
				// as the end width.
				if(hasOneConstWidth == true)
				{
					lwVertex.SetStartWidth(
						pline_C_StartW);

					lwVertex.SetEndWidth(
						pline_C_StartW);
				}
				else
				{
					if(i < nWidths)
					{
						lwVertex.SetStartWidth(
							srcWidths[i].X);

						lwVertex.SetEndWidth(
							srcWidths[i].Y);
					}
				}

				this._iVertices.AddFromPool(
					lwVertex);
			}

			srcPoints =
				null;

			srcBulges =
				null;

			srcWidths =
				null;

			// The handle area is read only for the common handles; a lightweight polyline stores
			// no handles of its own.
			dataReader =
				SeekBitPosition(
					handleAreaCurrentOffset,
					unlimitedDataZoneOffset,
					dataBytes);

			ReadHandles(
				dataReader);
		}

		void
		extractFromByteArray_R24(
			byte[]																																	dataBytes)
		{
			Int32																																	i;
			Int32																																	plineFlag, nPoints, nBulges, nWidths;
			Boolean																																hasOneConstWidth;
			Double																																pline_C_StartW;
			Point3d																																plineNormal;
			Point2d																																point;
			Double																																lwX, lwY;
			List<Point2d>																															srcPoints;
			List<Double>																															srcBulges;
			List<Point2d>																															srcWidths;
			LightweightVertex																														lwVertex;
			Point3d																																p;

			BitStream																																dataReader =
				new BitStream(
					dataBytes);

			int																																		handleAreaCurrentOffset;
			int																																		unlimitedDataZoneOffset;

			// The header and size computations match Leader's R24 reader; the main fields that
			// follow are decoded exactly as in the R15 reader above.
			handleAreaCurrentOffset =
				dataReader.ReadCompactInt32WithLength(
					out unlimitedDataZoneOffset);

			int																																		trailerSize;
			int																																		totalTrailerSize =
				(int)dataReader.ReadVarUInt64WithLength(
					out trailerSize);

			int																																		handleAreaSize =
				unlimitedDataZoneOffset + trailerSize;

			int																																		mainAreaSize =
				handleAreaCurrentOffset * 8 - totalTrailerSize;

			dataReader.ReadTaggedInt();

			ReadEntity(
				dataReader);

			plineFlag =
				dataReader.ReadCompactSmallInt();

			if((plineFlag & 512) == 0)
			{
				this._isPlineClosed =
					false;
			}
			else
			{
				this._isPlineClosed =
					true;
			}

			if((256 & plineFlag) == 0)
			{
				this._hasLineTypeGen =
					false;
			}
			else
			{
				this._hasLineTypeGen =
					true;
			}

			if((4 & plineFlag) == 0)
			{
				hasOneConstWidth =
					false;

				pline_C_StartW =
					0.0;
			}
			else
			{
				hasOneConstWidth =
					true;

				pline_C_StartW =
					dataReader.ReadDoubleTagged();
			}

			if((8 & plineFlag) == 0)
			{
				this._elevation =
					0.0;
			}
			else
			{
				this._elevation =
					dataReader.ReadDoubleTagged();
			}

			if((2 & plineFlag) == 0)
			{
				this._thickness =
					0.0;
			}
			else
			{
				this._thickness =
					dataReader.ReadDoubleTagged();
			}

			if((1 & plineFlag) == 0)
			{
				plineNormal =
					new Point3d();

				plineNormal.X =
					0.0;

				plineNormal.Y =
					0.0;

				plineNormal.Z =
					1.0;
			}
			else
			{
				plineNormal =
					dataReader.ReadPoint3dDouble();
			}

			this._plineNormal =
				plineNormal;

			nPoints =
				dataReader.ReadSmallTagged();

			nBulges =
				0;

			nWidths =
				0;

			if((16 & plineFlag) != 0)
			{
				nBulges =
					dataReader.ReadSmallTagged();
			}

			if((32 & plineFlag) == 0)
			{
				if(hasOneConstWidth == false)
				{
					hasOneConstWidth =
						true;

					pline_C_StartW =
						0.0;
				}
			}
			else
			{
				nWidths =
					dataReader.ReadSmallTagged();
			}

			this._hasConstantWidth =
				hasOneConstWidth;

			this._constantWidth =
				pline_C_StartW;

			srcPoints =
				new List<Point2d>();

			srcBulges =
				new List<Double>();

			srcWidths =
				new List<Point2d>();

			point =
				dataReader.ReadPoint2dRaw();

			srcPoints.Add(
				point);

			lwX =
				point.X;

			lwY =
				point.Y;

			for(i = 1; i < nPoints; i++)
			{
				point =
					new Point2d();

				point.X =
					dataReader.ReadDoubleDelta(
						lwX);

				point.Y =
					dataReader.ReadDoubleDelta(
						lwY);

				srcPoints.Add(
					point);

				lwX =
					point.X;

				lwY =
					point.Y;
			}

			for(i = 0; i < nBulges; i++)
			{
				srcBulges.Add(
					dataReader.ReadDoubleTagged());
			}

			for(i = 0; i < nWidths; i++)
			{
				srcWidths.Add(
					dataReader.ReadPoint2dDouble());
			}

			for(i = 0; i < nPoints; i++)
			{
				lwVertex =
					new LightweightVertex();

				p =
					new Point3d();

				p.X =
					srcPoints[i].X;

				p.Y =
					srcPoints[i].Y;

				p.Z =
					this._elevation;

				lwVertex.SetPoint(
					p);

				if(i < nBulges)
				{
					lwVertex.SetBulge(
						(Double)srcBulges[i]);
				}

				if(hasOneConstWidth == true)
				{
					lwVertex.SetStartWidth(
						pline_C_StartW);

					lwVertex.SetEndWidth(
						pline_C_StartW);
				}
				else
				{
					if(i < nWidths)
					{
						lwVertex.SetStartWidth(
							srcWidths[i].X);

						lwVertex.SetEndWidth(
							srcWidths[i].Y);
					}
				}

				this._iVertices.AddFromPool(
					lwVertex);
			}

			srcPoints =
				null;

			srcBulges =
				null;

			srcWidths =
				null;

			// Seeks using the main-area size and handle-area size computed from the R24 header.
			dataReader =
				SeekBitPosition(
					mainAreaSize,
					handleAreaSize,
					dataBytes);

			ReadHandles(
				dataReader);
		}
	}

	/// <summary>
	/// Defines a lightweight polyline vertex. 
	/// </summary>
	public class LightweightVertex
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d																																_point;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Double																																_startWidth;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Double																																_endWidth;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Double																																_bulge;


		internal 
		LightweightVertex()
		{
		}

		// properties ...

		/// <summary>
		/// Retrieves the lightweight polyline vertex.
		/// </summary>
		public Point3d
		Point
		{
			get
			{
				return
					_point;
			}
		}

		/// <summary>
		/// Retrieves the vertex starting width.
		/// </summary>
		public Double
		StartWidth
		{
			get
			{
				return
					_startWidth;
			}
		}

		/// <summary>
		/// Retrieves the vertex ending width.
		/// </summary>
		public Double
		EndWidth
		{
			get
			{
				return
					_endWidth;
			}
		}

		/// <summary>
		/// Retrieves the vertex bulge.
		/// </summary>
		public Double
		Bulge
		{
			get
			{
				return
					_bulge;
			}
		}

		// methods ...

		internal void
		SetPoint(
			Point3d																																	p)
		{
			_point =
				p;
		}

		/// <summary>
		/// Builds a new point from a 2D point and a separate Z value.
		/// </summary>
		internal void
		SetPoint(
			Point2d																																	p,
			Double																																	z)
		{
			_point =
				new Point3d();

			_point.X =
				p.X;

			_point.Y =
				p.Y;

			_point.Z =
				z;
		}

		internal void
		SetPoint(
			Double																																	pX,
			Double																																	pY,
			Double																																	pZ)
		{
			_point =
				new Point3d();

			_point.X =
				pX;

			_point.Y =
				pY;

			_point.Z =
				pZ;
		}

		internal void
		SetStartWidth(
			Double 																																_sw)
		{
			_startWidth =
				_sw;
		}

		internal void
		SetEndWidth(
			Double 																																_ew)
		{
			_endWidth =
				_ew;
		}

		internal void
		SetBulge(
			Double 																																_bulge)
		{
			this._bulge =
				_bulge;
		}
	}

	/// <summary>
	/// Represents a list of LightweightVertex.
	/// </summary>
	public class LightweightVertexList
		: IEnumerable, IEntityPool<LightweightVertex>, IObjectList<LightweightVertex>, IEnumerable<LightweightVertex>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<LightweightVertex>																												_list;


		internal
		LightweightVertexList()
		{
			this._list =
				new List<LightweightVertex>();
		}

		// properties ...

		public int																Count
		{
			get
			{
				return
					this._list.Count;
			}
		}

		public LightweightVertex												this[int index]
		{
			get
			{
				return
					this._list[index];
			}
		}

		// methods ...

		void																	IEntityPool<LightweightVertex>.AddFromPool(
			LightweightVertex lgwv)
		{
			this._list.Add(
				lgwv);
		}

		public IEnumerator<LightweightVertex>									GetEnumerator()
		{
			return
				new VertexEnumerator(this._list);
		}

		IEnumerator																IEnumerable.GetEnumerator()
		{
			return 
				new VertexEnumerator(this._list);
		}

		/// <summary>
		/// Wraps the list's own enumerator and passes MoveNext, Current and Reset straight through;
		/// enumeration sees the live list, not a copy.
		/// </summary>
		private sealed class VertexEnumerator 
			: IEnumerator, IDisposable, IEnumerator<LightweightVertex>
		{
			private List<LightweightVertex>
				_list;

			private IEnumerator<LightweightVertex>
				_enum;

			public VertexEnumerator(
				List<LightweightVertex>															list)
			{
				this._list =
					list;

				this._enum =
					this._list.GetEnumerator();
			}

			public LightweightVertex									Current
			{
				get
				{
					LightweightVertex																									returnValue =
						this._enum.Current;

					return
						returnValue;
				}
			}

			object														IEnumerator.Current
			{
				get
				{
					return
						this.Current;
				}
			}

			public bool													MoveNext()
			{
				return
					this._enum.MoveNext();
			}

			public void													Reset()
			{
				this._enum.Reset();
			}

			/// <summary>
			/// Nothing to release; the wrapped list enumerator is not disposed here.
			/// </summary>
			public void													Dispose()
			{
			}
		}
	}

	/// <summary>
	/// Defines a line entity. 
	/// </summary>
	public class Line 
		: DrawingEntity
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d																																_startPoint;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d																																_endPoint;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d																																_normal;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Double																																_thickness;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d																																_delta;


		internal 
		Line(
			Drawing																																	ownerDrawing) 
			: base(
				ownerDrawing)
		{
			this.objectKind =
				ObjectType.Line;
		}

		// properties ...

		/// <summary>
		/// Retrieves the angle from the start point to the end point.
		/// </summary>
		public Double
		Angle
		{
			// The bearing uses only X and Y, so Z differences do not change the angle, unlike
			// Length, which measures in 3D.
			get
			{
				GeometryCalculator																												geometryCalculator =
					new GeometryCalculator();

				Double																															returnValue =
					geometryCalculator.BearingAngle(
						this._startPoint.X,
						this._startPoint.Y,
						this._endPoint.X,
						this._endPoint.Y);

				return returnValue;
			}
		}

		/// <summary>
		/// Retrieves the distance between the end point and the start point.
		/// </summary>
		public Point3d
		Delta
		{
			get
			{
				return
					_delta;
			}
		}

		/// <summary>
		/// Retrieves the end point.
		/// </summary>
		public Point3d
		EndPoint
		{
			get
			{
				return
					_endPoint;
			}
		}

		/// <summary>
		/// Retrieves the geometric length of this instance.
		/// </summary>
		public Double
		Length
		{
			get 
			{
				// Full 3D distance: for example, a start of (1, 2, 0) and an end of (4, 6, 0) give
				// 5.
				GeometryCalculator																												geometryCalculator =
					new GeometryCalculator();

				Double																															returnValue =
					geometryCalculator.Distance3D(
						this._startPoint.X,
						this._startPoint.Y,
						this._startPoint.Z,
						this._endPoint.X,
						this._endPoint.Y,
						this._endPoint.Z);

				return returnValue;
			}
		}

		/// <summary>
		/// Retrieves the normal.
		/// </summary>
		public Point3d
		Normal
		{
			get
			{
				return
					_normal;
			}
		}

		/// <summary>
		/// Retrieves the start point.
		/// </summary>
		public Point3d
		StartPoint
		{
			get
			{
				return
					_startPoint;
			}
		}

		/// <summary>
		/// Retrieves the line's thickness.
		/// </summary>
		public Double
		Thickness
		{
			get
			{
				return
					_thickness;
			}
		}

		// methods ...

		internal override void
		ReadFromBytes(
			byte[]																																	dataBytes,
			FileVersion																																fileVersion)
		{
			if(fileVersion == FileVersion.R15)
			{
				extractFromByteArray_R15(
					dataBytes);
			}
			else if(fileVersion == FileVersion.R18)
			{
				extractFromByteArray_R15(
					dataBytes);
			}
			else if(fileVersion == FileVersion.R21)
			{
				extractFromByteArray_R15(
					dataBytes);
			}
			else if(fileVersion == FileVersion.R24)
			{
				extractFromByteArray_R24(
					dataBytes);
			}
			else if(fileVersion == FileVersion.R27)
			{
				extractFromByteArray_R24(
					dataBytes);
			}

			// The line is marked dirty after every call, even when the version matched no reader.
			this.isDirty =
				true;
		}

		void
		extractFromByteArray_R15(
			byte[]																																	dataBytes)
		{
			Int32																																	flags;
			Double																																startX, endX;
			Double																																startY, endY;
			Double																																startZ, endZ;
			Double																																thick;
			Point3d																																start;
			Point3d																																end;
			BitStream																																dataReader;
			int																																		handleAreaCurrentOffset;
			int																																		unlimitedDataZoneOffset;

			dataReader =
				new BitStream(
					dataBytes);

			dataReader.ReadCompactInt32WithLength(
				out unlimitedDataZoneOffset);

			dataReader.ReadCompactSmallInt();

			handleAreaCurrentOffset =
				dataReader.ReadInt32();

			ReadEntity(
				dataReader);

			// A set bit means both Z values are zero and are left out of the stream; the writer
			// below sets this bit under the same condition.
			flags =
				dataReader.ReadOneBit();

			// Each end coordinate is read relative to its start coordinate, so the X and Y pairs
			// must be read in this order.
			startX =
				dataReader.ReadDouble();

			endX =
				dataReader.ReadDoubleDelta(
					startX);

			startY =
				dataReader.ReadDouble();

			endY =
				dataReader.ReadDoubleDelta(
					startY);

			startZ =
				0.0;

			endZ =
				0.0;

			if(flags == 0)
			{
				startZ =
					dataReader.ReadDouble();

				endZ =
					dataReader.ReadDoubleDelta(
						startZ);
			}

			start =
				new Point3d();

			start.X =
				startX;

			start.Y =
				startY;

			start.Z =
				startZ;

			end =
				new Point3d();

			end.X =
				endX;

			end.Y =
				endY;

			end.Z =
				endZ;

			this._startPoint =
				start;

			this._endPoint =
				end;

			// Delta is computed once at read time from the decoded points: a start of (1, 2, 0)
			// and an end of (4, 6, 0) give (3, 4, 0).
			this._delta =
				new Point3d();

			this._delta.X =
				endX - startX;

			this._delta.Y =
				endY - startY;

			this._delta.Z =
				endZ - startZ;

			// Thickness and normal are optional fields in the stream; ReadOptionalUnitZ returns
			// the decoded normal, which may be a default when none is stored.
			thick =
				dataReader.ReadOptionalDouble();

			this._thickness =
				thick;

			this._normal =
				dataReader.ReadOptionalUnitZ();

			dataReader =
				SeekBitPosition(
					handleAreaCurrentOffset,
					unlimitedDataZoneOffset,
					dataBytes);

			ReadHandles(
				dataReader);
		}

		void
		extractFromByteArray_R24(
			byte[]																																	dataBytes)
		{
			Int32																																	flags;
			Double																																startX, endX;
			Double																																startY, endY;
			Double																																startZ, endZ;
			Double																																thick;
			Point3d																																start;
			Point3d																																end;
			BitStream																																dataReader;
			int																																		handleAreaCurrentOffset;
			int																																		unlimitedDataZoneOffset;

			dataReader =
				new BitStream(
					dataBytes);

			handleAreaCurrentOffset =
				dataReader.ReadCompactInt32WithLength(
					out unlimitedDataZoneOffset);

			// R24 header decoding and area sizes are computed the same way as in the other R24
			// readers in this file.
			int																																		trailerSize;
			int																																		totalTrailerSize =
				(int)dataReader.ReadVarUInt64WithLength(
					out trailerSize);

			int																																		handleAreaSize =
				unlimitedDataZoneOffset + trailerSize;

			int																																		mainAreaSize =
				handleAreaCurrentOffset * 8 - totalTrailerSize;

			dataReader.ReadTaggedInt();

			ReadEntity(
				dataReader);

			flags =
				dataReader.ReadOneBit();

			startX =
				dataReader.ReadDouble();

			endX =
				dataReader.ReadDoubleDelta(
					startX);

			startY =
				dataReader.ReadDouble();

			endY =
				dataReader.ReadDoubleDelta(
					startY);

			startZ =
				0.0;

			endZ =
				0.0;

			if(flags == 0)
			{
				startZ =
					dataReader.ReadDouble();

				endZ =
					dataReader.ReadDoubleDelta(
						startZ);
			}

			start =
				new Point3d();

			start.X =
				startX;

			start.Y =
				startY;

			start.Z =
				startZ;

			end =
				new Point3d();

			end.X =
				endX;

			end.Y =
				endY;

			end.Z =
				endZ;

			this._startPoint =
				start;

			this._endPoint =
				end;

			this._delta =
				new Point3d();

			this._delta.X =
				endX - startX;

			this._delta.Y =
				endY - startY;

			this._delta.Z =
				endZ - startZ;

			thick =
				dataReader.ReadOptionalDouble();

			this._thickness =
				thick;

			this._normal =
				dataReader.ReadOptionalUnitZ();

			dataReader =
				SeekBitPosition(
					mainAreaSize,
					handleAreaSize,
					dataBytes);

			ReadHandles(
				dataReader);
		}

		/// <summary>
		/// Writes the line back in the R15-style layout, mirroring extractFromByteArray_R15 field
		/// for field, then passes the bytes to AppendCrc along with the bit positions where the
		/// main and handle areas start.
		/// </summary>
		byte[]
		buildByteArrayFromDrawingObject_R2007()
		{
			BitStream 																																dataWriter =
				new BitStream();

			dataWriter.StartWriting();

			// Writes the fixed value 19 as the record's first compact small int.
			dataWriter.WriteCompactSmallInt(
				19);

			byte[]																																	returnValue, recordBytes;
			int																																		flags;
			int																																		handleAreaStart;
			// The bit position is recorded before the zero 32-bit value, in the place where the
			// R15 reader expects its handle-area offset, and is handed to AppendCrc.
			int																																		mainAreaStart =
				dataWriter.GetBitPosition();

			dataWriter.WriteInt32(
				0);

			WriteEntity(
				dataWriter);

			// The Z values are left out only when both are exactly 0.0, which matches the reader's
			// treatment of flag 1; a line with any nonzero Z writes flag 0 and both Z values.
			if(this._startPoint.Z == 0.0 && this._endPoint.Z == 0.0)
			{
				flags =
					1;
			}
			else
			{
				flags =
					0;
			}

			dataWriter.WriteOneBit(
				flags);

			dataWriter.WriteDouble(
				this._startPoint.X);

			dataWriter.WriteDoubleDelta(
				this._endPoint.X,
				this._startPoint.X);

			dataWriter.WriteDouble(
				this._startPoint.Y);

			dataWriter.WriteDoubleDelta(
				this._endPoint.Y,
				this._startPoint.Y);

			if(flags == 0)
			{
				dataWriter.WriteDouble(
					this._startPoint.Z);

				dataWriter.WriteDoubleDelta(
					this._endPoint.Z,
					this._startPoint.Z);
			}

			dataWriter.WriteOptionalDouble(
				this._thickness);

			dataWriter.WriteOptionalUnitZ(
				this._normal);

			// The handle area starts at the bit position after the optional normal; AppendCrc
			// needs that position together with the main-area start.
			handleAreaStart =
				dataWriter.GetBitPosition();

			WriteHandles(
				dataWriter);

			recordBytes =
				dataWriter.FinishWriting();

			returnValue =
				AppendCrc(
					recordBytes,
					mainAreaStart,
					handleAreaStart);

			return
				returnValue;
		}
	}
}
