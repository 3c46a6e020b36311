/*
 * One vertex of a multiline: its point, its segment and miter directions, and its own list of
 * parameter sets. All values are set through internal setters; parameter sets are appended through
 * the list's pool interface.
 */
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
	public class MLineVertex
	{
		// Private fields
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Drawing                   drawing;  // Back pointer to Drawing object
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d                    point;  // Vertex
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d                    segmentDirection;  // SegmentDirection
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point3d                    miterDirection;  // MiterDirection
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private MLineParmSetList           parameterSets;  // ParameterSets
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private IEntityPool<MLineParmSet>               parameterSetPool;  // ParameterSets - AddFromPool


		internal MLineVertex(Drawing dr)
		{
		// Back pointer
			drawing = dr;

		// ParameterSet list
			parameterSets = new MLineParmSetList();
			// Points at the same object as parameterSets, so AddParameterSet can reach the
			// explicit AddFromPool of the list.
			parameterSetPool = parameterSets;
		}


	// Public properties
		public Point3d Point
		{
			get {return(point);}
		}


		public Point3d SegmentDirection
		{
			get {return(segmentDirection);}
		}


		public Point3d MiterDirection
		{
			get {return(miterDirection);}
		}


		public MLineParmSetList ParameterSets
		{
			get {return(parameterSets);}
		}


	// Internal methods
		internal void SetPoint(Point3d value)
		{
			point = value;
		}


		internal void SetSegmentDirection(Point3d value)
		{
			segmentDirection = value;
		}


		internal void SetMiterDirection(Point3d value)
		{
			miterDirection = value;
		}


		/// <summary>
		/// Sets are kept in the order added; the list itself exposes no way to add them.
		/// </summary>
		internal void AddParameterSet(MLineParmSet item)
		{
			parameterSetPool.AddFromPool(item);
		}
	}
}
