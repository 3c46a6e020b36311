using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// This class represents a single dimstyle override item.
	/// </summary>
	public class DimStyleOverride
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string name;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int code;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private object val;

		internal DimStyleOverride()
		{
			// A new override has an empty name, code 0 and a null value until the reader fills it
			// through the internal setters.
			this.name = string.Empty;
			this.code = 0;
			this.val = null;
		}

		/// <summary>
		/// The name of this <b>DimStyle</b> override.
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}
		}

		/// <summary>
		/// The code of this <b>DimStyle</b> override.
		/// </summary>
		public int Code
		{
			get
			{
				return code;
			}
		}

		/// <summary>
		/// The value of this <b>DimStyle</b> override.
		/// </summary>
		public object Value
		{
			get
			{
				return val;
			}
		}

		/// <summary>
		/// The setters are internal, so outside callers see an override as read-only.
		/// </summary>
		internal void SetOverrideName(string n)
		{
			name = n;
		}

		internal void SetOverrideCode(int c)
		{
			code = c;
		}

		internal void SetOverrideValue(object v)
		{
			// The value is stored as an untyped object. Callers must check its runtime type before
			// using it.
			val = v;
		}
	}
}
