using System;

namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Holds a single item of Extended Data.
	/// </summary>
	public class ExtendedDataItem
	{
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private int _iDataType;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private object _oValue;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private int _iCodePage;
		
		/// <summary>
		/// Constructor
		/// </summary>
		internal ExtendedDataItem() 
		{
		}

		/// <summary>
		/// The type of data of item.
		/// </summary>
		public int DataType	{ get { return _iDataType; }}

		/// <summary>
		/// The item's value. The type depends on the datatype
		/// for the item. 
		/// </summary>
		public Object Value	{ get { return _oValue; }}
        
		/// <summary>
		/// The text encoding codepage for this item.
		/// </summary>
		public int CodePage	{get {return _iCodePage;}}		
        
		/// <summary>
		/// Only the reader sets values through these internal setters, so consumers see every item
		/// as read-only.
		/// </summary>
		internal void SetDataType(int iDataType) {
			_iDataType = iDataType;
		}

		internal void SetValue(object oValue) {
			_oValue = oValue;
		}	
    
		internal void SetCodePage(int iCodePage) {
			_iCodePage = iCodePage;
		}
	}
}
