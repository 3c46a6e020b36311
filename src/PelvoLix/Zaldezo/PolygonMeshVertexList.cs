using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using PelvoLix.Zaldezo.Exceptions;

namespace PelvoLix.Zaldezo
{
  /// <summary>
  /// A strongly type collection of PolygonMeshVertex objects.
  /// </summary>
  public class PolygonMeshVertexList : IEnumerable, IEntityPool<PolygonMeshVertex>, IObjectList<PolygonMeshVertex>, IEnumerable<PolygonMeshVertex>, IPooledList<PolygonMeshVertex>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private List<PolygonMeshVertex> items;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Dictionary<ulong, PolygonMeshVertex> itemsByUniqueId;
    internal PolygonMeshVertexList()
    {
      this.items = new List<PolygonMeshVertex>();
      this.itemsByUniqueId = new Dictionary<ulong, PolygonMeshVertex>();
    }
    /// <summary>
    /// Indicates the number of items in the list.
    /// </summary>
    public int Count
    {
      get
      {
        return items.Count;
      }
    }
    /// <summary>
    /// Gets the item at a specified 0-based row index within the collection.
    /// </summary>
    /// <param name="index">The 0-based index to the item to be retrieved</param>
    /// <returns>The item at the specified index</returns>
    public PolygonMeshVertex this[int index]
    {
      get
      {
        return items[index];
      }
    }
    /// <summary>
    /// Items keep the order in which they were added. A duplicate UniqueId makes Dictionary.Add
    /// throw, and the item is then in items but not in the index.
    /// </summary>
    void IEntityPool<PolygonMeshVertex>.AddFromPool(PolygonMeshVertex value)
    {
      items.Add(value);
      itemsByUniqueId.Add(value.UniqueId, value);
    }
    #region Enumeration
    /// <summary>
    /// Wraps the List&lt;T&gt; enumerator, so the list's rules on changes during enumeration apply.
    /// </summary>
    private sealed class PolygonMeshVertexEnumerator : IEnumerator, IDisposable, IEnumerator<PolygonMeshVertex>
    {
      private List<PolygonMeshVertex> list;
      private IEnumerator<PolygonMeshVertex> inner;
      public PolygonMeshVertexEnumerator(List<PolygonMeshVertex> list)
      {
        this.list = list;
        this.inner = this.list.GetEnumerator();
      }

      public PolygonMeshVertex Current
      {
        get
        {
          PolygonMeshVertex current= inner.Current;
          return current;
        }
      }

      object IEnumerator.Current
      {
        get
        {
          return inner.Current;
        }
      }

      public bool MoveNext()
      {
        return inner.MoveNext();
      }

      public void Reset()
      {
        inner.Reset();
      }

      public void Dispose()
      {
        inner.Dispose();
      }
    }

    public IEnumerator<PolygonMeshVertex> GetEnumerator()
    {
      return new PolygonMeshVertexEnumerator(this.items);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return new PolygonMeshVertexEnumerator(this.items);
    }
    #endregion
    /// <summary>
    /// Gets a collection item based on its PolygonMeshVertex.UniqueId property values.
    /// </summary>
    /// <param name="uniqueId">The PolygonMeshVertex.UniqueId property value of the PolygonMeshVertex to be retrieved</param>
    /// <returns>The PolygonMeshVertex object with the specified UniqueId</returns>
    public PolygonMeshVertex GetItemByUniqueId(ulong uniqueId)
    {
      PolygonMeshVertex item = null;
      try
      {
        item = itemsByUniqueId[uniqueId];
      }
      catch (System.Collections.Generic.KeyNotFoundException)
      {
        throw
          new PelvoLix.Zaldezo.Exceptions.KeyNotFoundException(StringLookup.GetString(-704702265));
      }

      return item;
    }
  }
}
