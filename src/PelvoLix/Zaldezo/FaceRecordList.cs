using System;
using System.Collections.Generic;
using PelvoLix.Zaldezo.Exceptions;


namespace PelvoLix.Zaldezo
{	
	/// <summary>
	/// A collection of FaceRecord objects.
	/// </summary>
	public class FaceRecordList : IEntityPool<FaceRecord>, IObjectList<FaceRecord>, IEnumerable<FaceRecord>, IPooledList<FaceRecord>
	{
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private List<FaceRecord> _list;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private Dictionary<ulong, FaceRecord> _dictByUniqueId;
		
		internal FaceRecordList()
		{
			_list = new List<FaceRecord>();
			_dictByUniqueId = new Dictionary<ulong, FaceRecord>();
		}
		
		/// <summary>
		/// The number of items in the collection.
		/// </summary>
		public int Count
		{
			get
			{
                return _list.Count;
			}
		}

		/// <summary>
		/// Get an item from the collection.
		/// </summary>
		/// <param name="index">Index of item to retrieve.</param>
		/// <returns>An FaceRecord object.</returns>
        public FaceRecord this[int index]
        {
			get
			{
                return _list[index];				
			}
		}
		
		void IEntityPool<FaceRecord>.AddFromPool(FaceRecord faceRecord)
		{
			_list.Add(faceRecord);
			// Dictionary.Add throws ArgumentException on a duplicate UniqueId. The record has
			// already been added to _list by then, so the list keeps it.
			_dictByUniqueId.Add(faceRecord.UniqueId, faceRecord);			
		}

		#region IEnumerable<FaceRecord> Members

		/// <summary>
		/// Returns an enumerator, for enumerating the contents of this
		/// FaceRecordList collection.
		/// </summary>
		public IEnumerator<FaceRecord> GetEnumerator()
		{
			return new RecordEnumerator(_list);
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return new RecordEnumerator(_list);
		}

		#endregion

        /// <summary>
        /// Returns a FaceRecord from the collection using the given unique ID.
        /// </summary>
        /// <param name="uniqueId">The unique ID of the FaceRecord.</param>
        /// <returns>An FaceRecord object.</returns>
        public FaceRecord GetItemByUniqueId(ulong uniqueId)
        {
            FaceRecord faceRecord = null;

            // Get FaceRecord, deal with exception in that case.
            try
            {
                // Converts the framework KeyNotFoundException into the library's own exception
                // type.
                faceRecord = _dictByUniqueId[uniqueId];
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                throw new PelvoLix.Zaldezo.Exceptions.KeyNotFoundException("No Group exists in Drawing with that unique ID.");
            }

            return faceRecord;
        }

		/// <summary>
		/// A thin wrapper over the List&lt;T&gt; enumerator. Changing the list during enumeration
		/// throws.
		/// </summary>
		private sealed class RecordEnumerator : IEnumerator<FaceRecord>
		{
			private List<FaceRecord> _records;
			private IEnumerator<FaceRecord> _enumerator;

			public RecordEnumerator(List<FaceRecord> records)
			{
				_records = records;
				_enumerator = _records.GetEnumerator();
			}

			public FaceRecord Current
			{
				get
				{
					FaceRecord record = _enumerator.Current;
					return record;
				}
			}

			object System.Collections.IEnumerator.Current
			{
				get { return Current; }
			}

			public bool MoveNext()
			{
				return _enumerator.MoveNext();
			}

			public void Reset()
			{
				_enumerator.Reset();
			}

			void IDisposable.Dispose()
			{
			}
		}
    }
}
