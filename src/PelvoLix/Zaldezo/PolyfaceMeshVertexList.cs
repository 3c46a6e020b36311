using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using PelvoLix.Zaldezo.Exceptions;

namespace PelvoLix.Zaldezo
{
  /// <summary>
  /// A strongly type collection of PolyfaceMeshVertex objects.
  /// </summary>
  public class PolyfaceMeshVertexList : IEnumerable, IEntityPool<PolyfaceMeshVertex>, IObjectList<PolyfaceMeshVertex>, IEnumerable<PolyfaceMeshVertex>, IPooledList<PolyfaceMeshVertex>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private List<PolyfaceMeshVertex> items;
    /// <summary>
    /// This index matches items one for one and allows lookup by UniqueId.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Dictionary<ulong, PolyfaceMeshVertex> itemsByUniqueId;
    internal PolyfaceMeshVertexList()
    {
      this.items = new List<PolyfaceMeshVertex>();
      this.itemsByUniqueId = new Dictionary<ulong, PolyfaceMeshVertex>();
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
    public PolyfaceMeshVertex this[int index]
    {
      get
      {
        return items[index];
      }
    }
    /// <summary>
    /// Items keep the order in which they were added. A duplicate UniqueId makes Dictionary.Add
    /// throw, after the item is already in items, so the two collections no longer match.
    /// </summary>
    void IEntityPool<PolyfaceMeshVertex>.AddFromPool(PolyfaceMeshVertex value)
    {
      items.Add(value);
      itemsByUniqueId.Add(value.UniqueId, value);
    }
    #region Enumeration
    /// <summary>
    /// This enumerator wraps the list's enumerator, so changing the list while enumerating throws
    /// as it does with List&lt;T&gt;.
    /// </summary>
    private sealed class PolyfaceMeshVertexEnumerator : IEnumerator, IDisposable, IEnumerator<PolyfaceMeshVertex>
    {
      private List<PolyfaceMeshVertex> list;
      private IEnumerator<PolyfaceMeshVertex> inner;
      public PolyfaceMeshVertexEnumerator(List<PolyfaceMeshVertex> list)
      {
        this.list = list;
        this.inner = this.list.GetEnumerator();
      }

      public PolyfaceMeshVertex Current
      {
        get
        {
          PolyfaceMeshVertex current= inner.Current;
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

    public IEnumerator<PolyfaceMeshVertex> GetEnumerator()
    {
      return new PolyfaceMeshVertexEnumerator(this.items);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return new PolyfaceMeshVertexEnumerator(this.items);
    }
    #endregion
    /// <summary>
    /// Gets a collection item based on its PolyfaceMeshVertex.UniqueId property values.
    /// </summary>
    /// <param name="uniqueId">The PolyfaceMeshVertex.UniqueId property value of the PolyfaceMeshVertex to be retrieved</param>
    /// <returns>The PolyfaceMeshVertex object with the specified UniqueId</returns>
    public PolyfaceMeshVertex GetItemByUniqueId(ulong uniqueId)
    {
      PolyfaceMeshVertex item = null;
      try
      {
        item = itemsByUniqueId[uniqueId];
      }
      catch (System.Collections.Generic.KeyNotFoundException)
      {
        throw
          new PelvoLix.Zaldezo.Exceptions.KeyNotFoundException(StringLookup.GetString(-704701209));
      }

      return item;
    }
  }
}
