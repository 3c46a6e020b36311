using System;

namespace PelvoLix.Zaldezo
{
  /// <summary>
  /// The add side of a list. The lists keep their public surface read-only and implement this
  /// explicitly, so only code that holds the list under this interface (the readers and the
  /// owning objects) can add items.
  /// </summary>
  internal interface IEntityPool<T>
  {
    /// <summary>
    /// Adds an item that was read from the file.
    /// </summary>
    /// <param name="item">The item to add</param>
    void AddFromPool(T item);
  }
}
