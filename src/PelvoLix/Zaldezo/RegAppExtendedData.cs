/*
 * Holds extended data grouped per registered application, and a list of such groups that can be
 * looked up by name. The list keeps entries that pair a name key with the group and adds them
 * unsorted through its pool interface. Lookup by name uses a binary search with
 * RegAppEntryComparer, so Sort must run after the last add and before any lookup. A search then
 * widens to neighbouring entries with the same key so that duplicate names are all returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
	public class RegAppExtendedData
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ulong field_AppDefHandle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string field_Name;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ExtendedDataItemList field_DataItems;

		internal RegAppExtendedData()
		{
			field_DataItems = new ExtendedDataItemList();
		}

		public ExtendedDataItemList DataItems { get { return field_DataItems; } }

		internal ulong GetHandle() { return field_AppDefHandle; }
		internal void SetHandle(ulong value) { field_AppDefHandle = value; }
		public string Name { get { return field_Name; } }
		internal void SetName(string value) { field_Name = value; }
	}

	public class RegAppExtendedDataList : ISortableList, IEnumerable, IEntityPool<RegAppExtendedData>, IObjectList<RegAppExtendedData>, IEnumerable<RegAppExtendedData>, INamedList<RegAppExtendedData, RegAppExtendedDataList>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		List<RegAppEntry> m_xdatastornames;

		internal RegAppExtendedDataList()
		{
			m_xdatastornames = new List<RegAppEntry>();
		}

		public int Count { get { return m_xdatastornames.Count; } }
		public RegAppExtendedData this[int index] { get { return m_xdatastornames[index].GetRegAppData(); } }
		void IEntityPool<RegAppExtendedData>.AddFromPool(RegAppExtendedData obj)
		{
			// Appends at the end without keeping the order, so a list filled this way must be
			// sorted before it is searched by name.
			m_xdatastornames.Add(new RegAppEntry(obj.Name, obj));
		}

		void ISortableList.Sort()
		{
			m_xdatastornames.Sort(new RegAppEntryComparer());
		}
		public IEnumerator<RegAppExtendedData> GetEnumerator()
		{
			return new RegAppExtendedDataEnumerator(m_xdatastornames);
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			return new RegAppExtendedDataEnumerator(m_xdatastornames);
		}

		public RegAppExtendedData this[string name]
		{
			get
			{
				// Throws when no entry or more than one entry matches, so it returns only a unique
				// name.
				RegAppExtendedDataList regAppDataList = GetItemsByName(name);
				if (regAppDataList.Count == 0) throw new PelvoLix.Zaldezo.Exceptions.KeyNotFoundException("没有发现");
				if (regAppDataList.Count > 1) throw new PelvoLix.Zaldezo.Exceptions.DuplicateKeysFound("存在多个同名的对象");
				return regAppDataList[0];
			}
		}

		public RegAppExtendedDataList GetItemsByName(string name)
		{
			RegAppEntry target = new RegAppEntry(name, null);
			// BinarySearch returns a negative index when nothing matches and gives a correct
			// result only when the list is sorted with the same comparer.
			int index = m_xdatastornames.BinarySearch(target, new RegAppEntryComparer());

			RegAppExtendedDataList valueCollection = new RegAppExtendedDataList();
			IEntityPool<RegAppExtendedData> objDataCollection = valueCollection;

			if (index >= 0)//找到了值
			{
				int first;
				int last;
				// The neighbour scan compares the trimmed, upper-cased name with each entry's
				// GetKey value using string.Compare.
				string compareStr = name.Trim().ToUpper();

				for (first = index - 1; first >= 0; first--)
				{
					if (string.Compare(compareStr, m_xdatastornames[first].GetKey()) != 0) break;
				}
				// The loops stop one step past the run of matches, so first is moved back up and
				// last down. For example a hit at index 5 with matches at 3 to 6 ends with first 3
				// and last 6.
				first++;

				for (last = index + 1; last < m_xdatastornames.Count; last++)
				{
					if (string.Compare(compareStr, m_xdatastornames[last].GetKey()) != 0) break;
				}
				last--;

				for (int i = first; i <= last; i++)
				{
					objDataCollection.AddFromPool(m_xdatastornames[i].GetRegAppData());
				}
			}
			return valueCollection;
		}

		/// <summary>
		/// Wraps the list's own enumerator and returns each entry's group; Dispose does nothing.
		/// </summary>
		private sealed class RegAppExtendedDataEnumerator : IEnumerator<RegAppExtendedData>
		{
			List<RegAppEntry> m_List;
			IEnumerator<RegAppEntry> m_IEnumerator;
			public RegAppExtendedDataEnumerator(List<RegAppEntry> list)
			{
				m_List = list;
				m_IEnumerator = m_List.GetEnumerator();
			}
			public RegAppExtendedData Current
			{
				get
				{
					RegAppExtendedData obj = m_IEnumerator.Current.GetRegAppData();
					return obj;
				}
			}
			object IEnumerator.Current
			{
				get { return Current; }
			}
			public bool MoveNext()
			{
				return m_IEnumerator.MoveNext();
			}
			public void Reset()
			{
				m_IEnumerator.Reset();
			}
			public void Dispose()
			{
			}
		}
	}
}
