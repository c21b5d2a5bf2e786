// Stand-in for the NGUI UI kit: BetterList<T> (a growable list with a public size).
using System.Collections.Generic;

public class BetterList<T>
{
	readonly List<T> mList = new List<T>();

	public int size { get { return mList.Count; } }

	public T this[int i] { get { return mList[i]; } set { mList[i] = value; } }

	public void Add(T item) { mList.Add(item); }

	// Stable: equal items keep their order.
	public void Sort(System.Func<T, T, int> comparer)
	{
		for (int i = 1; i < mList.Count; ++i)
		{
			T item = mList[i];
			int j = i - 1;
			for (; j >= 0 && comparer(mList[j], item) > 0; --j) mList[j + 1] = mList[j];
			mList[j + 1] = item;
		}
	}
}
