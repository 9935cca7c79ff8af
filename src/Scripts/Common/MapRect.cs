// 地图矩形：左上角格子与宽高
public class MapRect
{
	public MapPos leftTop;
	public int width;
	public int height;

	public MapRect()
	{
		leftTop = new MapPos();
	}

	public MapRect(MapPos leftTop, int width, int height)
	{
		this.leftTop = new MapPos(leftTop);
		this.width = width;
		this.height = height;
	}

	public MapRect(MapRect rect)
		: this(rect.leftTop, rect.width, rect.height)
	{
	}

	public bool Contain(MapPos pos)
	{
		return pos.x >= leftTop.x && pos.x < leftTop.x + width
			&& pos.y >= leftTop.y && pos.y < leftTop.y + height;
	}
}
