// 系统配置
public enum EFSystemConfig
{
	MAPSIZE = 44,	// 地图边长（建筑格）
}
