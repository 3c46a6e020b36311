using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
  /// <summary>
  /// A strongly typed collection of Vertex3d objects, the vertices of a Polyline3d in file order.
  /// </summary>
  public class Vertex3dList : IEnumerable, IEntityPool<Vertex3d>, IObjectList<Vertex3d>, IEnumerable<Vertex3d>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private List<Vertex3d> items;
    internal Vertex3dList()
    {
      this.items = new List<Vertex3d>();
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
    public Vertex3d this[int index]
    {
      get
      {
        return items[index];
      }
    }
    /// <summary>
    /// Items keep the order in which they were added.
    /// </summary>
    void IEntityPool<Vertex3d>.AddFromPool(Vertex3d value)
    {
      items.Add(value);
    }
    #region Enumeration
    /// <summary>
    /// Wraps the List&lt;T&gt; enumerator, so the list's rules on changes during enumeration apply.
    /// </summary>
    private sealed class Vertex3dEnumerator : IEnumerator, IDisposable, IEnumerator<Vertex3d>
    {
      private List<Vertex3d> list;
      private IEnumerator<Vertex3d> inner;
      public Vertex3dEnumerator(List<Vertex3d> list)
      {
        this.list = list;
        this.inner = this.list.GetEnumerator();
      }

      public Vertex3d Current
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

    public IEnumerator<Vertex3d> GetEnumerator()
    {
      return new Vertex3dEnumerator(this.items);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return new Vertex3dEnumerator(this.items);
    }
    #endregion
  }
}
