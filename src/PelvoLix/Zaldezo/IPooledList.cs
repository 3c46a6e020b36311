using System;

namespace PelvoLix.Zaldezo
{
  /// <summary>
  /// Marks a list of T that is filled through its pool (IEntityPool) and also indexed by
  /// UniqueId. Nothing is called through it.
  /// </summary>
  public interface IPooledList<T>
  {
  }
}
