/*
 * Represents one boundary loop of a hatch: its segments, a flags integer and the handles of the
 * drawing entities linked to it. Segments are appended through a pool view of the Segments list.
 * Boundary handles are stored as raw numbers. They are turned into entities only the first time
 * BoundryObjects is read, by looking each one up in the owning hatch's drawing object table. The
 * result is then cached, so handles added after that first read do not appear in it.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
    public class HatchPath
	{

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private HatchPathSegmentList segments;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private IEntityPool<HatchPathSegment> segmentPool;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DrawingEntityList boundaryObjects;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int flags;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Hatch hatch;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<ulong> boundaryHandles;

		internal HatchPath(Hatch hatch)
        {
			this.segments = new HatchPathSegmentList();
			this.segmentPool = this.segments;
			// Null means "not built yet" and is what makes the BoundryObjects getter run the
			// lookup on first use.
			this.boundaryObjects = null;
            this.hatch = hatch;
            this.boundaryHandles = new List<ulong>();
        }

        #region Properties

        public DrawingEntityList BoundryObjects
        {
            get
            {
                // Builds only once: after the first read the field is non-null, even if the list
                // is empty.
                if (this.boundaryObjects == null)
                {
                    this.BuildBoundaryObjects();
                }
                return this.boundaryObjects;
            }
        }
		public HatchPathSegmentList Segments
		{
			get
			{
				return this.segments;
			}
		}

		#endregion

		#region Internals

		/// <summary>
		/// Handles are resolved in insertion order, so entry i of the result matches
		/// boundaryHandles[i]. Whatever GetEntity returns for a handle is added as it is. The
		/// owning hatch must be non-null when this runs, because the lookup goes through
		/// hatch.Drawing.
		/// </summary>
		private void BuildBoundaryObjects()
		{
			this.boundaryObjects = new DrawingEntityList();
			int index;
			DrawingEntity entity;
			IEntityPool<DrawingEntity> pool = this.boundaryObjects;
			for (index = 0; index < this.boundaryHandles.Count; index++)
			{
				entity = this.hatch.Drawing.GetObjectTable().GetEntity(this.boundaryHandles[index]);
				pool.AddFromPool(entity);
			}
		}

		internal int GetFlags()
		{
			return this.flags;
		}

		/// <summary>
		/// Stored as a whole integer, with no masking.
		/// </summary>
		internal void SetFlags(int value)
		{
			this.flags = value;
		}

		internal void AddSegment(HatchPathSegment segment)
		{
			this.segmentPool.AddFromPool(segment);
		}

        /// <summary>
        /// Only records the handle, and duplicates are kept. It has no effect on an already built
        /// BoundryObjects list.
        /// </summary>
        internal void AddBoundaryHandle(ulong handle)
        {
            this.boundaryHandles.Add(handle);
        }

        #endregion

	}
}
