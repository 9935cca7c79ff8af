using System.Collections.Generic;

namespace Filter
{
	// 敏感词过滤：字典树，每个节点保存后继字符
	public class TrieFilter
	{
		public Dictionary<char, TrieFilter> m_values = new Dictionary<char, TrieFilter>();
		bool m_isEnd;

		public void AddKey(string key)
		{
			if (string.IsNullOrEmpty(key))
				return;
			TrieFilter node = this;
			foreach (char c in key)
			{
				TrieFilter next;
				if (!node.m_values.TryGetValue(c, out next))
				{
					next = new TrieFilter();
					node.m_values.Add(c, next);
				}
				node = next;
			}
			node.m_isEnd = true;
		}

		// 从 start 开始最长匹配的敏感词长度，无匹配返回 0
		int MatchLength(string text, int start)
		{
			TrieFilter node = this;
			int length = 0;
			for (int i = start; i < text.Length; ++i)
			{
				if (!node.m_values.TryGetValue(text[i], out node))
					break;
				if (node.m_isEnd)
					length = i - start + 1;
			}
			return length;
		}

		// 第一个出现的敏感词，没有则为空串
		public string FindOne(string text)
		{
			if (text == null)
				return string.Empty;
			for (int i = 0; i < text.Length; ++i)
			{
				int length = MatchLength(text, i);
				if (length > 0)
					return text.Substring(i, length);
			}
			return string.Empty;
		}

		// 把所有敏感词替换为 mask 字符
		public string Replace(string text, char mask)
		{
			if (string.IsNullOrEmpty(text))
				return text;
			char[] chars = text.ToCharArray();
			for (int i = 0; i < chars.Length; )
			{
				int length = MatchLength(text, i);
				if (length == 0)
				{
					++i;
					continue;
				}
				for (int j = 0; j < length; ++j)
					chars[i + j] = mask;
				i += length;
			}
			return new string(chars);
		}
	}
}
