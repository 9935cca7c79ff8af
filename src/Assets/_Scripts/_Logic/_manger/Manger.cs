using System.Collections;
using System.Collections.Generic;

namespace CustomPlugins
{
	/// <summary>
	/// 按槽位保存对象：Feed返回对象的槽位，Eat按槽位移除，空出的槽位被再次使用
	/// </summary>
	public class Manger<T> : IEnumerable<T> where T : class
	{
		List<T> mItems = new List<T>();
		Stack<int> mFree = new Stack<int>();

		public int Feed(T item)
		{
			int index;
			if (mFree.Count > 0)
			{
				index = mFree.Pop();
				mItems[index] = item;
			}
			else
			{
				index = mItems.Count;
				mItems.Add(item);
			}
			return index;
		}

		public void Eat(T item, int index)
		{
			if (index < 0 || index >= mItems.Count || !ReferenceEquals(mItems[index], item))
			{
				index = mItems.IndexOf(item);
				if (index < 0)
					return;
			}
			mItems[index] = null;
			mFree.Push(index);
		}

		public void Clear()
		{
			mItems.Clear();
			mFree.Clear();
		}

		public IEnumerator<T> GetEnumerator()
		{
			for (int i = 0; i < mItems.Count; i++)
			{
				T item = mItems[i];
				if (item != null)
					yield return item;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
