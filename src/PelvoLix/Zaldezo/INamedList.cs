using System;

namespace PelvoLix.Zaldezo
{
  /// <summary>
  /// Marks a list of T that can be looked up by name, where a name lookup returns a TList of
  /// all matches. Nothing is called through it.
  /// </summary>
  public interface INamedList<T, TList>
  {
  }
}
