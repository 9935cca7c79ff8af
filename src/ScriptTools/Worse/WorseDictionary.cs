/*
 * Wraps a Dictionary and keeps its entry count a second time as mValue, produced by
 * WorseAgent.DynamicProcessInt under a fresh RandomKey after each change. Every read goes through
 * IsValid, which compares the real count with the value recovered from mKey, mValue and mJack and
 * reports -8888 to EFGlobal on mismatch. When the check fails, reads return -1, null, default or
 * false, and Add, Clear and Remove do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace System.Collections.Generic
{
	[Serializable]
	[DebuggerDisplay("Count = {Count}")]
	[ComVisible(false)]
	public class WorseDictionary<TKey, TValue>
	{
		Dictionary<TKey, TValue> mData;
		/// <summary>
		/// Readable only with the matching mKey and mJack; all three are replaced together.
		/// </summary>
		int mValue;
		int mKey;
		int mJack;

		public WorseDictionary()
			: this(0, null)
		{
		}

		public WorseDictionary(int capacity)
			: this(capacity, null)
		{
		}

		public WorseDictionary(IEqualityComparer<TKey> comparer)
			: this(0, comparer)
		{
		}

		public WorseDictionary(IDictionary<TKey, TValue> dictionary)
			: this(dictionary, null)
		{
		}

		public WorseDictionary(IDictionary<TKey, TValue> dictionary, IEqualityComparer<TKey> comparer)
			: this(dictionary != null ? dictionary.Count : 0, comparer)
		{
			if (dictionary != null)
			{
				foreach (KeyValuePair<TKey, TValue> pair in dictionary)
					Add(pair.Key, pair.Value);
			}
		}

		public WorseDictionary(int capacity, IEqualityComparer<TKey> comparer)
		{
			mData = new Dictionary<TKey, TValue>(capacity, comparer);
			mKey = WorseAgent.RandomKey;
			mValue = WorseAgent.DynamicProcessInt(mKey, 0, out mJack);
		}

		/// <summary>
		/// Keeps the passed dictionary itself and seeds the stored count from its Count, so later
		/// edits made straight on that dictionary make IsValid fail.
		/// </summary>
		private WorseDictionary(int capacity, IEqualityComparer<TKey> comparer, Dictionary<TKey, TValue> d)
		{
			mData = d;

			mKey = WorseAgent.RandomKey;
			mValue = WorseAgent.DynamicProcessInt(mKey, d.Count, out mJack);
		}

		public bool IsValid
		{
			get
			{
				bool result = (mData.Count == WorseAgent.DynamicProcessInt(mKey, mValue, mJack));

				if (!result)
					EFGlobal.instance.MessageNeedReset(-8888, "-8888");

				return result;
			}
		}

		#region Input methods

		/// <summary>
		/// The new wrapper shares the source dictionary instead of copying it.
		/// </summary>
		public static implicit operator WorseDictionary<TKey, TValue>(Dictionary<TKey, TValue> d)
		{
			return new WorseDictionary<TKey, TValue>(0, null, d);
		}

		#endregion

		public IEqualityComparer<TKey> Comparer
		{
			get { return mData.Comparer; }
		}

		public int Count
		{
			get
			{
				return IsValid ? mData.Count : -1;
			}
		}

		public Dictionary<TKey, TValue>.KeyCollection Keys
		{
			get
			{
				return IsValid ? mData.Keys : null;
			}
		}

		public Dictionary<TKey, TValue>.ValueCollection Values
		{
			get
			{
				return IsValid ? mData.Values : null;
			}
		}

		public TValue this[TKey key]
		{
			get
			{
				return IsValid ? mData[key] : default(TValue);
			}
			set
			{
				// Replacing a value leaves the count unchanged, so the stored count is not
				// rewritten.
				if (mData.ContainsKey(key))
				{
					mData[key] = value;
				}
				else
				{
					mData[key] = value;

					// The old count must be recovered before mKey changes, since only the old key
					// reads it; e.g. count 3 is stored again as 4 under a new key.
					int oldValue = WorseAgent.DynamicProcessInt(mKey, mValue, mJack);
					mKey = WorseAgent.RandomKey;
					mValue = WorseAgent.DynamicProcessInt(mKey, oldValue + 1, out mJack);
				}
			}
		}

		public void Add(TKey key, TValue value)
		{
			if (IsValid)
			{
				mData.Add(key, value);

				int oldValue = WorseAgent.DynamicProcessInt(mKey, mValue, mJack);
				mKey = WorseAgent.RandomKey;
				mValue = WorseAgent.DynamicProcessInt(mKey, oldValue + 1, out mJack);
			}
		}

		public void Clear()
		{
			if (IsValid)
			{
				mData.Clear();

				mKey = WorseAgent.RandomKey;
				// An empty dictionary stores zero under a new key rather than adjusting the old
				// count.
				mValue = WorseAgent.DynamicProcessInt(mKey, 0, out mJack);
			}
		}

		public bool ContainsKey(TKey key)
		{
			return IsValid ? mData.ContainsKey(key) : false;
		}

		public bool ContainsValue(TValue value)
		{
			return IsValid ? mData.ContainsValue(value) : false;
		}

		public Dictionary<TKey, TValue>.Enumerator GetEnumerator()
		{
			// On a failed check a default enumerator is returned instead of one over the data.
			return IsValid ? mData.GetEnumerator() : default(Dictionary<TKey, TValue>.Enumerator);
		}

		public bool Remove(TKey key)
		{
			// The stored count drops only when a key was really removed; a missing key leaves it
			// untouched.
			if (IsValid && mData.Remove(key))
			{
				int oldValue = WorseAgent.DynamicProcessInt(mKey, mValue, mJack);
				mKey = WorseAgent.RandomKey;
				mValue = WorseAgent.DynamicProcessInt(mKey, oldValue - 1, out mJack);

				return true;
			}
			else
				return false;
		}

		public bool TryGetValue(TKey key, out TValue value)
		{
			if (IsValid)
			{
				return mData.TryGetValue(key, out value);
			}
			else
			{
				value = default(TValue);
				return false;
			}
		}
	}
}
