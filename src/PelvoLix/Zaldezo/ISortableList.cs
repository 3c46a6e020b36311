using System;

namespace PelvoLix.Zaldezo
{
  /// <summary>
  /// A list whose name order is built once after all items are added. The readers call Sort
  /// after loading, before any lookup by name.
  /// </summary>
  internal interface ISortableList
  {
    /// <summary>
    /// Sorts the list's name keys.
    /// </summary>
    void Sort();
  }
}
