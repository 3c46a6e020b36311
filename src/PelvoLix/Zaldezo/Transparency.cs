using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Transparency of a layer or an entity. It is by layer, by block, or an explicit alpha value
	/// from 0 (fully transparent) to 255 (opaque). In the file the three states are told apart by
	/// the top byte of a 32-bit value: 0 is by layer, 1 is by block and 2 is by value, with the
	/// alpha in the low byte.
	/// </summary>
	public class Transparency
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool isByLayer;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool isByBlock;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int value;

		/// <summary>
		/// A new transparency is by layer, which is what a stored value of zero means.
		/// </summary>
		internal Transparency()
		{
			this.isByLayer = true;
			this.isByBlock = false;
			this.value = 0;
		}

		/// <summary>
		/// A value indicating whether the transparency is taken from the layer.
		/// </summary>
		public bool IsByLayer
		{
			get { return this.isByLayer; }
		}

		/// <summary>
		/// A value indicating whether the transparency is taken from the block.
		/// </summary>
		public bool IsByBlock
		{
			get { return this.isByBlock; }
		}

		/// <summary>
		/// A value indicating whether the transparency is an explicit alpha value.
		/// </summary>
		public bool IsByValue
		{
			get { return !this.isByLayer && !this.isByBlock; }
		}

		/// <summary>
		/// The alpha value, 0 to 255. It is the low byte of the stored value, so it is only
		/// meaningful when IsByValue is true.
		/// </summary>
		public int Value
		{
			get { return this.value; }
		}

		/// <summary>
		/// Marks only the by-layer state.
		/// </summary>
		internal void SetByLayer()
		{
			this.isByLayer = true;
			this.isByBlock = false;
		}

		/// <summary>
		/// Marks only the by-block state.
		/// </summary>
		internal void SetByBlock()
		{
			this.isByLayer = false;
			this.isByBlock = true;
		}

		/// <summary>
		/// Sets an explicit alpha value and clears both the by-layer and by-block states.
		/// </summary>
		internal void SetAlpha(int alpha)
		{
			this.value = alpha;
			this.isByLayer = false;
			this.isByBlock = false;
		}

		/// <summary>
		/// Same as SetAlpha: the value is the alpha byte stored beside the by-value mark.
		/// </summary>
		internal void SetValue(int value)
		{
			this.SetAlpha(value);
		}
	}
}
