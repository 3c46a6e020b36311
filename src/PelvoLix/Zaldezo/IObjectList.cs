using System;

namespace PelvoLix.Zaldezo
{
  /// <summary>
  /// Marks a strongly typed, read-only list of T. Nothing is called through it.
  /// </summary>
  public interface IObjectList<T>
  {
  }
}
