/*
 * One line of a multiline style: its offset, its color and a reference to a linetype. The readers
 * store the raw linetype index through SetLinetypeIndex. The Linetype property turns that index
 * into an entry of the drawing's linetype table on first access and keeps the result.
 */
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
	public class MLineStyleElement
	{
		// Private fields
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Drawing                    drawing;  // Drawing back pointer
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double                     offset;  // Offset
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Color                      color;  // Color
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Linetype                   linetype;  // Linetype
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int                        linetypeIndex;  // Linetype index set while reading the style


		internal MLineStyleElement(Drawing dr)
		{
			drawing = dr;
		}


	// Internal methods
		internal int GetLinetypeIndex()
		{
			return(linetypeIndex);
		}


		internal void SetLinetypeIndex(int v)
		{
			linetypeIndex = v;
		}


	// Public properties
		public double Offset
		{
			get {return(offset);}
		}


		public Color Color
		{
			get {return(color);}
		}


		/// <summary>
		/// The lookup runs only while linetype is null; once it returns a non-null entry, later
		/// reads skip it. SetLinetype can preset the value so that no lookup happens at all.
		/// </summary>
		public Linetype Linetype
		{
			get
			{
				if (linetype == null)
				{
					switch (linetypeIndex)
					{
						// The two highest indices, 32767 and 32766, are resolved by name through
						// fixed lookup strings instead of by position; any other value is used
						// directly as a table index.
						case 32767:
							linetype = drawing.Linetypes[StringLookup.GetString(-704701258)];
							break;

						case 32766:
							linetype = drawing.Linetypes[StringLookup.GetString(-704701276)];
							break;

						default:
							linetype = drawing.Linetypes[linetypeIndex];
							break;
					}
				}

				return(linetype);
			}
		}


	// Internal methods
		internal void SetOffset(double v)
		{
			offset = v;
		}


		internal void SetColor(Color v)
		{
			color = v;
		}


		internal void SetLinetype(Linetype v)
		{
			linetype = v;
		}
	}
}
