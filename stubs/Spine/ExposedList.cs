// Stand-in for Spine (spine-csharp): ExposedList<T>, a list whose Items array is exactly Count long.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Spine {
	public class ExposedList<T> : IEnumerable<T> {
		public T[] Items = new T[0];
		public int Count { get { return Items.Length; } }

		public void Add (T item) {
			Array.Resize(ref Items, Items.Length + 1);
			Items[Items.Length - 1] = item;
		}

		public IEnumerator<T> GetEnumerator () { return ((IEnumerable<T>)Items).GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator () { return GetEnumerator(); }
	}
}
