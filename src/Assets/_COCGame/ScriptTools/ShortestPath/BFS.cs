/*
 * Breadth-first search over a city graph that returns the shortest hop path as an array of city
 * ids. Init sets the vertices and a reachability filter and must run before Search. Each Search
 * clears the visited flags, expands level by level, walks parent links back from the node that
 * touched the target, then returns the nodes to a pool for reuse.
 */
using System;
using System.Collections.Generic;

public class BFS
{
	class Node
	{
		public Node mParent;
		public int mId;
	}

	CW2City[] _vertices;
	Func<CW2City, bool> _reachable;

	bool[] _states;
	List<Node> _nodeList		= new List<Node>();
	Stack<Node> _nodeCache		= new Stack<Node>();

	List<int> _path				= new List<int>();

	/// <summary>
	/// The lower 16 bits of an id are a 1-based index into _vertices and _states, so id 0x00010003
	/// marks slot 2.
	/// </summary>
	Node GetNodeAndMark(int id, Node parent)
	{
		var node = _nodeCache.Count > 0 ? _nodeCache.Pop() : new Node();

		node.mId		= id;
		node.mParent	= parent;

		_states[(id&0x0000FFFF) - 1] = true;

		return node;
	}

	void FreeNodes()
	{
		foreach (var node in _nodeList)
		{
			_nodeCache.Push(node);
		}
		_nodeList.Clear();
	}

	Node InternalSearch(int id_begin, int id_end)
	{
		// _nodeList[i..j) is the current frontier. Its children are appended, and the next pass
		// covers exactly those. An empty new range ends the search.
		int i = 0, j = 1;
		_nodeList.Add(GetNodeAndMark(id_begin, null));
		do
		{
			for (int m = i; m < j; ++m)
			{
				var node	= _nodeList[m];
				var vertex	= _vertices[(node.mId&0x0000FFFF) - 1];

				foreach (var city in vertex.m_Connections)
				{
					int id = city.m_Data.mCityId;
					int idx = city.m_Data.mPredefinedData.m_Id - 1;

					// The target is tested before the visited and reachability checks, so the end
					// city does not itself have to pass _reachable.
					if (id == id_end) return node;
					if (_states[idx]) continue;
					if (!_reachable(_vertices[idx])) continue;

					_nodeList.Add(GetNodeAndMark(id, node));
				}
			}

			i = j;
			j = _nodeList.Count;
		}
		while (i < j);

		return null;
	}

	/// <summary>
	/// The target has no node of its own, so its id is added first. Then the parent chain runs back
	/// to the start, and the list is reversed to give start-to-end order.
	/// </summary>
	int[] ArrangePath(int id_end, Node node)
	{
		if (node == null)
		{
			return null;
		}

		_path.Clear();
		_path.Add(id_end);

		do
		{
			_path.Add(node.mId);
			node = node.mParent;
		}
		while (node != null);

		_path.Reverse();

		return _path.ToArray();
	}

	/// <summary>
	/// Returns null when begin equals end or no route exists. FreeNodes runs after ArrangePath
	/// because the path reads the pooled nodes.
	/// </summary>
	public int[] Search(int id_begin, int id_end)
	{
		if (id_begin == id_end)
		{
			return null;
		}

		Array.Clear(_states, 0, _states.Length);
		var node = InternalSearch(id_begin, id_end);
		var path = ArrangePath(id_end, node);
		FreeNodes();

		return path;
	}

	public void Init(CW2City[] vertices, Func<CW2City, bool> reachable)
	{
		_vertices	= vertices;
		_states		= new bool[_vertices.Length];
		_reachable	= reachable;
	}
}
