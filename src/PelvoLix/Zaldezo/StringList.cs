/*
 * Holds strings in a public list that outside code can count, index and enumerate, while new
 * entries come in only through the explicit IEntityPool<string>.AddFromPool method. Enumeration
 * wraps the inner List<string> enumerator in a private class that forwards Current, MoveNext,
 * Reset and Dispose to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace PelvoLix.Zaldezo
{
    /// <summary>
    /// Represents a generic list of strings
    /// </summary>
    public class StringList : IEnumerable, IEntityPool<string>, IObjectList<string>, IEnumerable<string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<string> myList;

        internal StringList()
        {
            this.myList = new List<string>();
        }

        /// <summary>
        /// Gets the number of strings in the list.
        /// </summary>
        public int Count
        {
            get { return this.myList.Count; }
        }

        /// <summary>
        /// Gets the value of the string at the specified index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public string this[int index]
        {
            // An index outside 0 to Count - 1 makes the inner List throw
            // ArgumentOutOfRangeException.
            get { return this.myList[index]; }
        }

        /// <summary>
        /// Because this is an explicit implementation, it can only be called through an
        /// IEntityPool&lt;string&gt; reference; null and duplicate strings are stored as given.
        /// </summary>
        void IEntityPool<string>.AddFromPool(string entry)
        {
            this.myList.Add(entry);
        }

        /// <summary>
        /// Returns an enumerator that iterates through the list.
        /// </summary>
        public IEnumerator<string> GetEnumerator()
        {
            return new StringEnumerator(this.myList);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new StringEnumerator(this.myList);
        }

        private sealed class StringEnumerator : IEnumerator, IDisposable, IEnumerator<string>
        {
            private List<string> myList;
            private IEnumerator<string> listEnumerator;

            public StringEnumerator(List<string> list)
            {
                this.myList = list;
                // The cast boxes the List's struct enumerator once, so every later MoveNext
                // advances this one stored instance instead of a copy.
                this.listEnumerator = (IEnumerator<string>)this.myList.GetEnumerator();
            }

            public string Current
            {
                get
                {
                    string current = this.listEnumerator.Current;
                    return current;
                }
            }

            object IEnumerator.Current
            {
                get { return this.Current; }
            }

            public bool MoveNext()
            {
                // If AddFromPool runs during enumeration, the List enumerator throws
                // InvalidOperationException here.
                return this.listEnumerator.MoveNext();
            }

            public void Reset()
            {
                this.listEnumerator.Reset();
            }

            void IDisposable.Dispose()
            {
                this.listEnumerator.Dispose();
            }
        }
    }
}
