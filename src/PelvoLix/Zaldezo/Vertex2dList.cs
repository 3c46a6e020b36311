using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
  /// <summary>
  /// A strongly typed collection of Vertex2d objects, the vertices of a Polyline2d in file order.
  /// </summary>
  public class Vertex2dList : IEnumerable, IEntityPool<Vertex2d>, IObjectList<Vertex2d>, IEnumerable<Vertex2d>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private List<Vertex2d> items;
    internal Vertex2dList()
    {
      this.items = new List<Vertex2d>();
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
    public Vertex2d this[int index]
    {
      get
      {
        return items[index];
      }
    }
    /// <summary>
    /// Items keep the order in which they were added.
    /// </summary>
    void IEntityPool<Vertex2d>.AddFromPool(Vertex2d value)
    {
      items.Add(value);
    }
    #region Enumeration
    /// <summary>
    /// Wraps the List&lt;T&gt; enumerator, so the list's rules on changes during enumeration apply.
    /// </summary>
    private sealed class Vertex2dEnumerator : IEnumerator, IDisposable, IEnumerator<Vertex2d>
    {
      private List<Vertex2d> list;
      private IEnumerator<Vertex2d> inner;
      public Vertex2dEnumerator(List<Vertex2d> list)
      {
        this.list = list;
        this.inner = this.list.GetEnumerator();
      }

      public Vertex2d Current
      {
        get
        {
          return inner.Current;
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

    public IEnumerator<Vertex2d> GetEnumerator()
    {
      return new Vertex2dEnumerator(this.items);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return new Vertex2dEnumerator(this.items);
    }
    #endregion
  }
}
