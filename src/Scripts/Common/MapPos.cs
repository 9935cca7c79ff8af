// 地图格子坐标（建筑格 44x44，士兵格为其三倍细分）
public class MapPos
{
	public int x;
	public int y;

	public static MapPos Null
	{
		get { return new MapPos(-1, -1); }
	}

	public MapPos()
	{
	}

	public MapPos(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	public MapPos(MapPos pos)
	{
		x = pos.x;
		y = pos.y;
	}

	// 士兵格的边长
	static int SubSize
	{
		get { return (int)EFSystemConfig.MAPSIZE * 3; }
	}

	// 是否超出士兵格范围
	public bool IsSubOverflow
	{
		get { return x < 0 || y < 0 || x >= SubSize || y >= SubSize; }
	}

	// 限制在士兵格范围内
	public void SubClamp()
	{
		x = x < 0 ? 0 : (x >= SubSize ? SubSize - 1 : x);
		y = y < 0 ? 0 : (y >= SubSize ? SubSize - 1 : y);
	}

	public bool Equals(int x, int y)
	{
		return this.x == x && this.y == y;
	}

	public override bool Equals(object obj)
	{
		MapPos pos = obj as MapPos;
		return !ReferenceEquals(pos, null) && Equals(pos.x, pos.y);
	}

	public override int GetHashCode()
	{
		return (x << 16) ^ y;
	}

	public override string ToString()
	{
		return "(" + x + ", " + y + ")";
	}

	// null 与 MapPos.Null 都表示没有位置
	public static bool operator ==(MapPos a, MapPos b)
	{
		if (ReferenceEquals(a, b))
			return true;
		if (ReferenceEquals(a, null))
			return b.IsNull;
		if (ReferenceEquals(b, null))
			return a.IsNull;
		return a.x == b.x && a.y == b.y;
	}

	bool IsNull
	{
		get { return x == -1 && y == -1; }
	}

	public static bool operator !=(MapPos a, MapPos b)
	{
		return !(a == b);
	}

	public static MapPos operator +(MapPos a, MapPos b)
	{
		return new MapPos(a.x + b.x, a.y + b.y);
	}

	public static MapPos operator -(MapPos a, MapPos b)
	{
		return new MapPos(a.x - b.x, a.y - b.y);
	}
}
