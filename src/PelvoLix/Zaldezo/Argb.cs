/*
 * Stores a color's alpha, red, green and blue parts and packs them into one integer value.
 */
using System;
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
	public class Argb
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int alpha;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int red;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int green;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int blue;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int value;

		public int Alpha
		{
			get
			{
				return this.alpha;
			}
		}

		public int Red
		{
			get
			{
				return this.red;
			}
		}

		public int Green
		{
			get
			{
				return this.green;
			}
		}

		public int Blue
		{
			get
			{
				return this.blue;
			}
		}

		public int Value
		{
			get
			{
				return this.value;
			}
		}

		internal Argb(int red, int green, int blue)
		{
			// Alpha defaults to 255 here, and it must be set before SetComponents runs, because
			// that method packs it into the value.
			this.alpha = 255;
			this.SetComponents(red, green, blue);
		}

		internal Argb(int alpha, int red, int green, int blue)
		{
			this.alpha = alpha;
			this.SetComponents(red, green, blue);
		}

		private void SetComponents(int red, int green, int blue)
		{
			byte[] numArray;
			this.red = red;
			this.green = green;
			this.blue = blue;
			// Bytes are laid out blue, green, red, alpha. On a little-endian machine, alpha 255
			// with red 255 packs to 0xFFFF0000, which is -65536. The byte casts keep only the low
			// 8 bits, so a red of 300 packs as 44 while Red still reports 300.
			numArray = new byte[] { 0, 0, 0, (byte)this.alpha };
			numArray[2] = (byte)this.red;
			numArray[1] = (byte)this.green;
			numArray[0] = (byte)this.blue;
			this.value = BitConverter.ToInt32(numArray, 0);
		}
	}
}
