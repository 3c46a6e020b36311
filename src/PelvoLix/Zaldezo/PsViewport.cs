/*
 * Reads a paper-space viewport entity: its placement, view camera, snap and grid settings, UCS
 * data, and references to frozen layers, a clip boundary and UCS records. The constructor sets
 * defaults, and a per-version reader overwrites them from the record. Plain values come from the
 * data stream, and references come from a separate handle stream. After any read,
 * ResolveFrozenLayers turns the stored layer handles into a sorted layer list. The clip boundary
 * and the UCS references are resolved lazily by their getters and then cached.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
	public class PsViewport : DrawingEntity
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Point3d center;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		double width;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		double height;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Point3d viewTarget;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Point3d viewDirection;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		double viewTwistAngle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		double viewHeight;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		double viewLensLength;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		double viewFrontClip;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		double viewBackClip;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		double snapAngle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Point2d viewCenter;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Point2d snapBasePoint;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Point2d snapSpacing;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Point2d gridSpacing;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int arcSmoothness;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string styleSheet;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		RenderMode renderMode;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool isUCSIconAtOrigin;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool isUCSPerViewport;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Point3d ucsOrigin;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Point3d ucsXAxisVector;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Point3d ucsYAxisVector;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		double ucsElevation;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		OrthographicViewType orthographicViewType;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool isOrthographic;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		BaseUCSType baseUCSType;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ulong baseUCSHandle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		UCS baseUCS;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		UCSType ucsType;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ulong namedUCSHandle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		UCS namedUCS;
		/// <summary>
		/// These two fields are set together. A non-zero clip handle marks the viewport as clipped,
		/// and the entity is fetched on first access.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ulong clipBoundryHandle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool isClipped;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		DrawingEntity clipBoundry;
		/// <summary>
		/// The raw handles are kept separately from the resolved list. frozenLayers and
		/// roFrozenLayers are the same object, with the IEntityPool view used for AddFromPool.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		List<ulong> frozenLayerHandles;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		LayerList frozenLayers;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		IEntityPool<Layer> roFrozenLayers;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		double customScale;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool isViewportOn;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int statusFlags;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool isUCSIconOn;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool hasAssociatedUCS;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ShadePlotMode shadePlotMode;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int majorGridFrequency;

		internal PsViewport(Drawing drawing) : base(drawing)
		{
			// These defaults last only until a version reader overwrites them. For example, the
			// grid and snap spacing start at 10 × 10, and the view direction starts along +Z.
			frozenLayerHandles = new List<ulong>();
			frozenLayers = new LayerList(this.drawing);
			roFrozenLayers = frozenLayers;
			arcSmoothness = 100;
			statusFlags = 32864;
			gridSpacing = new Point2d();
			gridSpacing.X = 10;
			gridSpacing.Y = 10;
			snapSpacing = new Point2d();
			snapSpacing.X = 10;
			snapSpacing.Y = 10;
			snapBasePoint = new Point2d();
			viewDirection = new Point3d();
			viewDirection.Z = 1;
			viewTarget = new Point3d();
			viewCenter = new Point2d();
			hasAssociatedUCS = false;
			objectKind = ObjectType.PsViewport;
		}

		/// <summary>
		/// Zero handles are skipped, and so are handles that do not resolve to a Layer. Each call
		/// appends to frozenLayers.
		/// </summary>
		internal void ResolveFrozenLayers()
		{
			for (int i = 0, count = frozenLayerHandles.Count; i < count; i++)
			{
				ulong handle = frozenLayerHandles[i];
				if (handle != 0)
				{
					var layer = drawing.GetObjectTable().GetObjectOfType(handle, ObjectType.Layer) as Layer;
					if (layer != null)
					{
						roFrozenLayers.AddFromPool(layer);
					}
				}
			}
			// Sorting is done only when there are two or more layers, since a list of zero or one
			// item is already in order.
			if (frozenLayers.Count > 1)
			{
				ISortableList sort = frozenLayers;
				sort.Sort();
			}
		}

		public bool HasAssociatedUCS
		{
			get
			{
				return hasAssociatedUCS;
			}
		}

		public Point3d Center
		{
			get
			{
				return center;
			}
		}

		public double Width
		{
			get
			{
				return width;
			}
		}

		public double Height
		{
			get
			{
				return height;
			}
		}

		public Point3d ViewTarget
		{
			get
			{
				return viewTarget;
			}
		}

		public Point3d ViewDirection
		{
			get
			{
				return viewDirection;
			}
		}

		public double ViewTwistAngle
		{
			get
			{
				return viewTwistAngle;
			}
		}

		public double ViewHeight
		{
			get
			{
				return viewHeight;
			}
		}

		public double ViewLensLength
		{
			get
			{
				return viewLensLength;
			}
		}

		public double ViewFrontClip
		{
			get
			{
				return viewFrontClip;
			}
		}

		public double ViewBackClip
		{
			get
			{
				return viewBackClip;
			}
		}

		public double SnapAngle
		{
			get
			{
				return snapAngle;
			}
		}

		public Point2d ViewCenter
		{
			get
			{
				return viewCenter;
			}
		}

		public Point2d SnapBasePoint
		{
			get
			{
				return snapBasePoint;
			}
		}

		public Point2d SnapSpacing
		{
			get
			{
				return snapSpacing;
			}
		}

		public Point2d GridSpacing
		{
			get
			{
				return gridSpacing;
			}
		}

		public int ArcSmoothness
		{
			get
			{
				return arcSmoothness;
			}
		}

		public string StyleSheet
		{
			get
			{
				return styleSheet;
			}
		}

		public RenderMode RenderMode
		{
			get
			{
				return renderMode;
			}
		}

		public bool IsUCSIconAtOrigin
		{
			get
			{
				return isUCSIconAtOrigin;
			}
		}

		public bool IsUCSPerViewport
		{
			get
			{
				return isUCSPerViewport;
			}
		}

		public Point3d UCSOrigin
		{
			get
			{
				return ucsOrigin;
			}
		}

		public Point3d UCSXAxisVector
		{
			get
			{
				return ucsXAxisVector;
			}
		}

		public Point3d UCSYAxisVector
		{
			get
			{
				return ucsYAxisVector;
			}
		}

		public double UCSElevation
		{
			get
			{
				return ucsElevation;
			}
		}

		public OrthographicViewType OrthographicViewType
		{
			get
			{
				return orthographicViewType;
			}
		}

		public bool IsOrthographic
		{
			get
			{
				return isOrthographic;
			}
		}

		public BaseUCSType BaseUCSType
		{
			get
			{
				return baseUCSType;
			}
		}

		public UCS BaseUCS
		{
			get
			{
				// Resolves the base UCS only when the base type is UCS. A null lookup result is
				// not cached, so the lookup runs again on the next access.
				if (BaseUCSType == BaseUCSType.UCS && baseUCS == null)
				{
					baseUCS = drawing.GetObjectTable().GetObjectOfType(baseUCSHandle, ObjectType.UCS) as UCS;
				}
				return baseUCS;
			}
		}

		public UCSType UCSType
		{
			get
			{
				return ucsType;
			}
		}

		public UCS NamedUCS
		{
			get
			{
				// Looks up the named UCS only for the Named type. After the first successful
				// lookup, the cached object is returned.
				if (UCSType == UCSType.Named && namedUCS == null)
				{
					namedUCS = drawing.GetObjectTable().GetObjectOfType(namedUCSHandle, ObjectType.UCS) as UCS;
				}
				return namedUCS;
			}
		}

		public bool IsClipped
		{
			get
			{
				return isClipped;
			}
		}

		public DrawingEntity ClipBoundry
		{
			get
			{
				// The clip boundary is fetched only when IsClipped is true. It can be any entity
				// type, so the lookup is not filtered by type.
				if (IsClipped && clipBoundry == null)
				{
					clipBoundry = drawing.GetObjectTable().GetEntity(clipBoundryHandle);
				}
				return clipBoundry;
			}
		}

		public double CustomScale
		{
			get
			{
				return customScale;
			}
		}

		public bool IsViewportOn
		{
			get
			{
				return isViewportOn;
			}
		}

		public int StatusFlags
		{
			get
			{
				return statusFlags;
			}
		}

		public LayerList FrozenLayers
		{
			get
			{
				return frozenLayers;
			}
		}

		public bool IsUCSIconOn
		{
			get
			{
				return isUCSIconOn;
			}
		}

		public ShadePlotMode ShadePlotMode
		{
			get
			{
				return shadePlotMode;
			}
		}

		public int MajorGridFrequency
		{
			get
			{
				return majorGridFrequency;
			}
		}

		/// <summary>
		/// R27 shares the R24 reader. An unlisted version reads nothing and keeps the constructor
		/// defaults.
		/// </summary>
		internal override void ReadFromBytes(byte[] bytes, FileVersion fileVersion)
		{
			if (fileVersion == FileVersion.R15)
			{
				ReadR15(bytes);
			}
			else if (fileVersion == FileVersion.R18)
			{
				ReadR18(bytes);
			}
			else if (fileVersion == FileVersion.R21)
			{
				ReadR21(bytes);
			}
			else if (fileVersion == FileVersion.R24)
			{
				ReadR24(bytes);
			}
			else if (fileVersion == FileVersion.R27)
			{
				ReadR24(bytes);
			}
			// Runs after every read so that FrozenLayers reflects the handles just collected.
			ResolveFrozenLayers();
		}

		void ReadR15(byte[] bytes)
		{
			int headerLength;
			BitStream dataStream = new BitStream(bytes);
			// headerLength and bitSize are kept because SeekBitPosition needs both to find the
			// handle data.
			dataStream.ReadCompactInt32WithLength(out headerLength);
			dataStream.ReadCompactSmallInt();
			int bitSize = dataStream.ReadInt32();
			// The common entity fields come before the viewport fields, so ReadEntity must be
			// called first.
			ReadEntity(dataStream);
			center = dataStream.ReadPoint3dDouble();
			width = dataStream.ReadDoubleTagged();
			height = dataStream.ReadDoubleTagged();
			viewTarget = dataStream.ReadPoint3dDouble();
			viewDirection = dataStream.ReadPoint3dDouble();
			viewTwistAngle = dataStream.ReadDoubleTagged();
			viewHeight = dataStream.ReadDoubleTagged();
			// The scale is a derived value, not a stored one. A height of 200 over a view height
			// of 50 gives 4. A view height of 0 gives infinity or NaN, because this is double
			// division.
			customScale = height / viewHeight;
			viewLensLength = dataStream.ReadDoubleTagged();
			viewFrontClip = dataStream.ReadDoubleTagged();
			viewBackClip = dataStream.ReadDoubleTagged();
			snapAngle = dataStream.ReadDoubleTagged();
			viewCenter = dataStream.ReadPoint2dRaw();
			snapBasePoint = dataStream.ReadPoint2dRaw();
			snapSpacing = dataStream.ReadPoint2dRaw();
			gridSpacing = dataStream.ReadPoint2dRaw();
			arcSmoothness = dataStream.ReadCompactSmallInt();
			// frozenCount is read here but used later, to know how many layer handles to take from
			// the handle stream.
			int frozenCount = dataStream.ReadSmallTagged();
			int flags = dataStream.ReadSmallTagged();
			statusFlags = flags;
			// The viewport counts as on when bit 131072 is clear. For example, flags = 96 sets
			// both the icon-on bit (32) and the icon-at-origin bit (64), and leaves the viewport
			// on.
			isViewportOn = (131072 & flags) == 0;
			isUCSIconOn = (32 & flags) != 0;
			isUCSIconAtOrigin = (64 & flags) != 0;
			styleSheet = dataStream.ReadString();
			renderMode = (RenderMode)dataStream.ReadByte();
			// The bit is discarded, and hasAssociatedUCS is set to true whatever the record holds.
			dataStream.ReadOneBit();
			hasAssociatedUCS = true;
			isUCSPerViewport = dataStream.ReadOneBit() == 1;
			ucsOrigin = dataStream.ReadPoint3dDouble();
			ucsXAxisVector = dataStream.ReadPoint3dDouble();
			ucsYAxisVector = dataStream.ReadPoint3dDouble();
			ucsElevation = dataStream.ReadDoubleTagged();
			orthographicViewType = (OrthographicViewType)dataStream.ReadCompactSmallInt();
			// Any view type other than 0 counts as orthographic. This decides how the base UCS
			// handle is read later.
			isOrthographic = orthographicViewType != 0;

			// The handle stream starts with the common entity handles. After them come the frozen
			// layers, the clip boundary, and then the UCS handles, in that order.
			BitStream handleStream = SeekBitPosition(bitSize, headerLength, bytes);
			ReadHandles(handleStream);
			CompactInteger handle = new CompactInteger();
			for (int i = 0; i < frozenCount; i++)
			{
				handle.ReadValue(handleStream);
				frozenLayerHandles.Add(handle.GetValue());
			}
			// A clip handle of 0 means there is no boundary. In that case clipBoundryHandle keeps
			// its old value.
			handle.ReadValue(handleStream);
			if (handle.GetValue() == 0)
			{
				isClipped = false;
			}
			else
			{
				isClipped = true;
				clipBoundryHandle = handle.GetValue();
			}
			// R15 has one more handle after the clip boundary. It is read and discarded before the
			// named UCS handle.
			handle.ReadValue(handleStream);
			handle.ReadValue(handleStream);
			if (handle.GetValue() == 0)
			{
				ucsType = UCSType.Unnamed;
			}
			else
			{
				ucsType = UCSType.Named;
				namedUCSHandle = handle.GetValue();
			}
			// The base UCS handle is always read, so the stream stays aligned. It is only used
			// when the view is orthographic: 0 means World, and any other value means a UCS
			// record.
			handle.ReadValue(handleStream);
			if (isOrthographic)
			{
				if (handle.GetValue() == 0)
				{
					baseUCSType = BaseUCSType.World;
				}
				else
				{
					baseUCSType = BaseUCSType.UCS;
					baseUCSHandle = handle.GetValue();
				}
			}
			else
			{
				// For a non-orthographic view, the base UCS handle is ignored and the type becomes
				// None.
				baseUCSType = BaseUCSType.None;
			}
		}

		void ReadR18(byte[] bytes)
		{
			int headerLength;
			BitStream dataStream = new BitStream(bytes);
			dataStream.ReadCompactInt32WithLength(out headerLength);
			dataStream.ReadCompactSmallInt();
			int bitSize = dataStream.ReadInt32();
			ReadEntity(dataStream);
			center = dataStream.ReadPoint3dDouble();
			width = dataStream.ReadDoubleTagged();
			height = dataStream.ReadDoubleTagged();
			viewTarget = dataStream.ReadPoint3dDouble();
			viewDirection = dataStream.ReadPoint3dDouble();
			viewTwistAngle = dataStream.ReadDoubleTagged();
			viewHeight = dataStream.ReadDoubleTagged();
			customScale = height / viewHeight;
			viewLensLength = dataStream.ReadDoubleTagged();
			viewFrontClip = dataStream.ReadDoubleTagged();
			viewBackClip = dataStream.ReadDoubleTagged();
			snapAngle = dataStream.ReadDoubleTagged();
			viewCenter = dataStream.ReadPoint2dRaw();
			snapBasePoint = dataStream.ReadPoint2dRaw();
			snapSpacing = dataStream.ReadPoint2dRaw();
			gridSpacing = dataStream.ReadPoint2dRaw();
			arcSmoothness = dataStream.ReadCompactSmallInt();
			int frozenCount = dataStream.ReadSmallTagged();
			int flags = dataStream.ReadSmallTagged();
			statusFlags = flags;
			isViewportOn = (131072 & flags) == 0;
			isUCSIconOn = (32 & flags) != 0;
			isUCSIconAtOrigin = (64 & flags) != 0;
			styleSheet = dataStream.ReadString();
			renderMode = (RenderMode)dataStream.ReadByte();
			dataStream.ReadOneBit();
			hasAssociatedUCS = true;
			isUCSPerViewport = dataStream.ReadOneBit() == 1;
			ucsOrigin = dataStream.ReadPoint3dDouble();
			ucsXAxisVector = dataStream.ReadPoint3dDouble();
			ucsYAxisVector = dataStream.ReadPoint3dDouble();
			ucsElevation = dataStream.ReadDoubleTagged();
			orthographicViewType = (OrthographicViewType)dataStream.ReadCompactSmallInt();
			isOrthographic = orthographicViewType != 0;
			// R18 adds the shade plot mode at the end of the data fields. R15 never sets it.
			shadePlotMode = (ShadePlotMode)dataStream.ReadCompactSmallInt();

			BitStream handleStream = SeekBitPosition(bitSize, headerLength, bytes);
			ReadHandles(handleStream);
			CompactInteger handle = new CompactInteger();
			for (int i = 0; i < frozenCount; i++)
			{
				handle.ReadValue(handleStream);
				frozenLayerHandles.Add(handle.GetValue());
			}
			handle.ReadValue(handleStream);
			if (handle.GetValue() == 0)
			{
				isClipped = false;
			}
			else
			{
				isClipped = true;
				clipBoundryHandle = handle.GetValue();
			}
			// Unlike R15, R18 goes straight from the clip boundary to the named UCS handle, with
			// no discarded handle between them.
			handle.ReadValue(handleStream);
			if (handle.GetValue() == 0)
			{
				ucsType = UCSType.Unnamed;
			}
			else
			{
				ucsType = UCSType.Named;
				namedUCSHandle = handle.GetValue();
			}
			handle.ReadValue(handleStream);
			if (isOrthographic)
			{
				if (handle.GetValue() == 0)
				{
					baseUCSType = BaseUCSType.World;
				}
				else
				{
					baseUCSType = BaseUCSType.UCS;
					baseUCSHandle = handle.GetValue();
				}
			}
			else
			{
				baseUCSType = BaseUCSType.None;
			}
		}

		void ReadR21(byte[] bytes)
		{
			int headerLength;
			BitStream dataStream = new BitStream(bytes);
			dataStream.ReadCompactInt32WithLength(out headerLength);
			dataStream.ReadCompactSmallInt();
			int bitSize = dataStream.ReadInt32();
			ReadEntity(dataStream);
			center = dataStream.ReadPoint3dDouble();
			width = dataStream.ReadDoubleTagged();
			height = dataStream.ReadDoubleTagged();
			viewTarget = dataStream.ReadPoint3dDouble();
			viewDirection = dataStream.ReadPoint3dDouble();
			viewTwistAngle = dataStream.ReadDoubleTagged();
			viewHeight = dataStream.ReadDoubleTagged();
			customScale = height / viewHeight;
			viewLensLength = dataStream.ReadDoubleTagged();
			viewFrontClip = dataStream.ReadDoubleTagged();
			viewBackClip = dataStream.ReadDoubleTagged();
			snapAngle = dataStream.ReadDoubleTagged();
			viewCenter = dataStream.ReadPoint2dRaw();
			snapBasePoint = dataStream.ReadPoint2dRaw();
			snapSpacing = dataStream.ReadPoint2dRaw();
			gridSpacing = dataStream.ReadPoint2dRaw();
			arcSmoothness = dataStream.ReadCompactSmallInt();
			// R21 adds a major grid frequency right after arc smoothness, so every later field
			// moves along by one value.
			majorGridFrequency = dataStream.ReadCompactSmallInt();
			int frozenCount = dataStream.ReadSmallTagged();
			int flags = dataStream.ReadSmallTagged();
			statusFlags = flags;
			isViewportOn = (131072 & flags) == 0;
			isUCSIconOn = (32 & flags) != 0;
			isUCSIconAtOrigin = (64 & flags) != 0;
			// From R21 on, the style sheet is not stored in the data stream. The render mode
			// follows the flags directly.
			renderMode = (RenderMode)dataStream.ReadByte();
			dataStream.ReadOneBit();
			hasAssociatedUCS = true;
			isUCSPerViewport = dataStream.ReadOneBit() == 1;
			ucsOrigin = dataStream.ReadPoint3dDouble();
			ucsXAxisVector = dataStream.ReadPoint3dDouble();
			ucsYAxisVector = dataStream.ReadPoint3dDouble();
			ucsElevation = dataStream.ReadDoubleTagged();
			orthographicViewType = (OrthographicViewType)dataStream.ReadCompactSmallInt();
			isOrthographic = orthographicViewType != 0;
			shadePlotMode = (ShadePlotMode)dataStream.ReadCompactSmallInt();

			// The style sheet is read as a wide string from a separate string stream, which
			// SeekRecordStart positions using the same bitSize and headerLength.
			BitStream stringStream = SeekRecordStart(bitSize, headerLength, bytes);
			styleSheet = stringStream.ReadStringWide();

			BitStream handleStream = SeekBitPosition(bitSize, headerLength, bytes);
			ReadHandles(handleStream);
			CompactInteger handle = new CompactInteger();
			for (int i = 0; i < frozenCount; i++)
			{
				handle.ReadValue(handleStream);
				frozenLayerHandles.Add(handle.GetValue());
			}
			handle.ReadValue(handleStream);
			if (handle.GetValue() == 0)
			{
				isClipped = false;
			}
			else
			{
				isClipped = true;
				clipBoundryHandle = handle.GetValue();
			}
			handle.ReadValue(handleStream);
			if (handle.GetValue() == 0)
			{
				ucsType = UCSType.Unnamed;
			}
			else
			{
				ucsType = UCSType.Named;
				namedUCSHandle = handle.GetValue();
			}
			handle.ReadValue(handleStream);
			if (isOrthographic)
			{
				if (handle.GetValue() == 0)
				{
					baseUCSType = BaseUCSType.World;
				}
				else
				{
					baseUCSType = BaseUCSType.UCS;
					baseUCSHandle = handle.GetValue();
				}
			}
			else
			{
				baseUCSType = BaseUCSType.None;
			}
		}

		void ReadR24(byte[] bytes)
		{
			int sizeLength, handleSizeLength;
			BitStream dataStream = new BitStream(bytes);
			int size = dataStream.ReadCompactInt32WithLength(out sizeLength);
			int handleBits = (int)dataStream.ReadVarUInt64WithLength(out handleSizeLength);
			int headerLength = sizeLength + handleSizeLength;
			// bitSize is worked out from the two size prefixes rather than read as a 32-bit field.
			// For example, size 300 and handleBits 400 give 2400 − 400 = 2000 bits.
			int bitSize = size * 8 - handleBits;
			dataStream.ReadTaggedInt();
			ReadEntity(dataStream);
			center = dataStream.ReadPoint3dDouble();
			width = dataStream.ReadDoubleTagged();
			height = dataStream.ReadDoubleTagged();
			viewTarget = dataStream.ReadPoint3dDouble();
			viewDirection = dataStream.ReadPoint3dDouble();
			viewTwistAngle = dataStream.ReadDoubleTagged();
			viewHeight = dataStream.ReadDoubleTagged();
			customScale = height / viewHeight;
			viewLensLength = dataStream.ReadDoubleTagged();
			viewFrontClip = dataStream.ReadDoubleTagged();
			viewBackClip = dataStream.ReadDoubleTagged();
			snapAngle = dataStream.ReadDoubleTagged();
			viewCenter = dataStream.ReadPoint2dRaw();
			snapBasePoint = dataStream.ReadPoint2dRaw();
			snapSpacing = dataStream.ReadPoint2dRaw();
			gridSpacing = dataStream.ReadPoint2dRaw();
			arcSmoothness = dataStream.ReadCompactSmallInt();
			majorGridFrequency = dataStream.ReadCompactSmallInt();
			int frozenCount = dataStream.ReadSmallTagged();
			int flags = dataStream.ReadSmallTagged();
			statusFlags = flags;
			isViewportOn = (131072 & flags) == 0;
			isUCSIconOn = (32 & flags) != 0;
			isUCSIconAtOrigin = (64 & flags) != 0;
			renderMode = (RenderMode)dataStream.ReadByte();
			dataStream.ReadOneBit();
			hasAssociatedUCS = true;
			isUCSPerViewport = dataStream.ReadOneBit() == 1;
			ucsOrigin = dataStream.ReadPoint3dDouble();
			ucsXAxisVector = dataStream.ReadPoint3dDouble();
			ucsYAxisVector = dataStream.ReadPoint3dDouble();
			ucsElevation = dataStream.ReadDoubleTagged();
			orthographicViewType = (OrthographicViewType)dataStream.ReadCompactSmallInt();
			isOrthographic = orthographicViewType != 0;
			shadePlotMode = (ShadePlotMode)dataStream.ReadCompactSmallInt();

			BitStream stringStream = SeekRecordStart(bitSize, headerLength, bytes);
			// As in R21, the style sheet comes from the string stream rather than the data stream.
			styleSheet = stringStream.ReadStringWide();

			BitStream handleStream = SeekBitPosition(bitSize, headerLength, bytes);
			ReadHandles(handleStream);
			CompactInteger handle = new CompactInteger();
			for (int i = 0; i < frozenCount; i++)
			{
				handle.ReadValue(handleStream);
				frozenLayerHandles.Add(handle.GetValue());
			}
			handle.ReadValue(handleStream);
			if (handle.GetValue() == 0)
			{
				isClipped = false;
			}
			else
			{
				isClipped = true;
				clipBoundryHandle = handle.GetValue();
			}
			handle.ReadValue(handleStream);
			if (handle.GetValue() == 0)
			{
				ucsType = UCSType.Unnamed;
			}
			else
			{
				ucsType = UCSType.Named;
				namedUCSHandle = handle.GetValue();
			}
			// The handle order matches R18: frozen layers, clip boundary, named UCS, then base
			// UCS.
			handle.ReadValue(handleStream);
			if (isOrthographic)
			{
				if (handle.GetValue() == 0)
				{
					baseUCSType = BaseUCSType.World;
				}
				else
				{
					baseUCSType = BaseUCSType.UCS;
					baseUCSHandle = handle.GetValue();
				}
			}
			else
			{
				baseUCSType = BaseUCSType.None;
			}
		}
	}
}
