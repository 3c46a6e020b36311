/*
 * Abstract base for hatch boundary segments. It carries only a type tag, which lets code holding a
 * segment check SegmentType before casting to the matching subclass.
 */
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
    public abstract class HatchPathSegment
    {

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal SegmentType segmentType;

        internal HatchPathSegment()
        {
        }

        #region Properties

        public SegmentType SegmentType
        {
            get
            {
                return this.segmentType;
            }
        }

        /// <summary>
        /// Overwrites the tag that each subclass constructor writes.
        /// </summary>
        internal void SetSegmentType(SegmentType value)
        {
            this.segmentType = value;
        }

        #endregion

    }
}
