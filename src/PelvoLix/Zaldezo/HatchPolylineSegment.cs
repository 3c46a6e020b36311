/*
 * Holds a hatch boundary edge given as a list of vertices plus a closed flag. Vertices are
 * appended through AddVertex in the order given. They appear in that order in Vertices, which is
 * the same list object. The closed flag starts false.
 */
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
    public class HatchPolylineSegment : HatchPathSegment
    {

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isClosed;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private LightweightVertexList vertices;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IEntityPool<LightweightVertex> vertexPool;

        internal HatchPolylineSegment()
        {
            this.segmentType = SegmentType.HatchPolylineSegment;
            this.vertices = new LightweightVertexList();
            // The pool field and Vertices refer to one instance, so appending through the pool is
            // visible through the public list.
            this.vertexPool = this.vertices;
        }

        #region Properties

        public bool IsClosed
        {
            get
            {
                return this.isClosed;
            }
        }
        public LightweightVertexList Vertices
        {
            get
            {
                return this.vertices;
            }
        }

        #endregion

        #region Internals

        /// <summary>
        /// Appends at the end. Order matters, since the vertices are read back in this order.
        /// </summary>
        internal void AddVertex(LightweightVertex vertex)
        {
            this.vertexPool.AddFromPool(vertex);
		}

		/// <summary>
		/// Any non-zero value closes the polyline. For example, 0 gives false and 1 gives true.
		/// </summary>
		internal void SetClosed(int value)
        {
            if (value == 0)
            {
                this.isClosed = false;
                return;
            }
            this.isClosed = true;
        }

        #endregion

    }
}
