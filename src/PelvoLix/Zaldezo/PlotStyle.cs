using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Plot style.
	/// </summary>
	public class PlotStyle
	{
		internal PlotStyle()
			: base()
		{ }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string name;
		/// <summary>
		/// Name.
		/// </summary>
		public string Name
		{
			get { return this.name; }
		}

		/// <summary>
		/// Setting an explicit name clears both the by-layer and by-block states, so at most one of
		/// the three states holds at a time.
		/// </summary>
		internal void SetName(string name)
		{
			this.name = name;
			this.isByLayer = false;
			this.isByBlock = false;
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool isByLayer;
		/// <summary>
		/// A value indicating whether the item properties are by layer.
		/// </summary>
		public bool IsByLayer
		{
			get { return this.isByLayer; }
		}

		/// <summary>
		/// Replaces the name with a fixed lookup string and marks only the by-layer state.
		/// </summary>
		internal void SetByLayer()
		{
			this.name = StringLookup.GetString(-704701258);
			this.isByLayer = true;
			this.isByBlock = false;
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool isByBlock;
		/// <summary>
		/// A value indicating whether the item properties are by block.
		/// </summary>
		public bool IsByBlock
		{
			get { return this.isByBlock; }
		}

		/// <summary>
		/// Replaces the name with a fixed lookup string and marks only the by-block state.
		/// </summary>
		internal void SetByBlock()
		{
			this.name = StringLookup.GetString(-704701276);
			this.isByLayer = false;
			this.isByBlock = true;
		}
	}
}
