using System;
using System.Collections;
using System.Collections.Generic;

namespace PelvoLix.Zaldezo
{
	///	<summary>
	///	Holds the class definitions read from the classes section.
	///	</summary>
	public class ClassDefinitionList : IEntityPool<ClassDefinition>, IEnumerable, IObjectList<ClassDefinition>, IEnumerable<ClassDefinition>
	{
		private List<ClassDefinition> items;

		internal ClassDefinitionList()
		{
			this.items = new List<ClassDefinition>();
		}

		///	<summary>
		///	Gets the number of class definitions.
		///	</summary>
		public int Count
		{
			get { return this.items.Count; }
		}

		///	<summary>
		///	Gets the class definition at the specified index.
		///	</summary>
		///	<value>
		///	Class definition.
		///	</value>
		public ClassDefinition this[int index]
		{
			get { return this.items[index]; }
		}

		/// <summary>
		/// This is an explicit interface member, so only code holding the IEntityPool view can add
		/// items. Items keep their insertion order, which is file order, and the string pass of the
		/// R21 and later parsers relies on that order.
		/// </summary>
		void IEntityPool<ClassDefinition>.AddFromPool (ClassDefinition clsdef)
		{
			this.items.Add (clsdef);
		}

		public IEnumerator<ClassDefinition> GetEnumerator()
		{
			return new ClassDefinitionEnumerator(this.items);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new ClassDefinitionEnumerator(this.items);
		}

		/// <summary>
		/// This wraps the List enumerator. Adding items while enumerating makes MoveNext throw, as
		/// List&lt;T&gt; does. Dispose has nothing to release.
		/// </summary>
		private sealed class ClassDefinitionEnumerator : IEnumerator, IDisposable, IEnumerator<ClassDefinition>
		{
			private List<ClassDefinition> list;
			private IEnumerator<ClassDefinition> enumerator;

			public ClassDefinitionEnumerator(List<ClassDefinition> list)
			{
				this.list = list;
				this.enumerator = this.list.GetEnumerator();
			}

			public ClassDefinition Current
			{
				get
				{
					ClassDefinition current = this.enumerator.Current;
					return current;
				}
			}

			object IEnumerator.Current
			{
				get { return this.Current; }
			}

			public bool MoveNext()
			{
				return this.enumerator.MoveNext();
			}

			public void Reset()
			{
				this.enumerator.Reset();
			}

			public void Dispose()
			{
			}
		}
	}
}
