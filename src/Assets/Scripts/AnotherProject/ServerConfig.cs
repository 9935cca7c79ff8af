using UnityEngine;

[ResourceName("ServerConfig")]
public class ServerConfig : LocalData<ServerConfig>
{
	/*------------------------------------------------------------------------*
	 *   订单服务器和游戏服务器的请求                                         *
	 *------------------------------------------------------------------------*/
	public string	mainDomain;			// 服务器域名
	public string	mainUrl;			// 服务器入口URL
	public int		mainTimeout;		// 请求超时 - 秒

	/*------------------------------------------------------------------------*
	 *   游戏服务器的聊天                                                    *
	 *------------------------------------------------------------------------*/
	public string	socketDomain;		// Sokect 服务器域名
	public int		socketPort;			// Sokect 服务器端口
	public string	socketName;			// Sokect请求的名称

	// 平台类型
	public SiteId 	siteId;
	
	// 游戏版本号
	[HideInInspector]
	public string	version;

	public string	orderUrl;			// 订单服务器URL
	public string	gameDataUrl;		// GameData URL
	public string	openIdUrl;			// 获取OpenId的URL

	public string	ACRAUrl;			// 错误日志记录URL

	// flurry 统计的key
	public string	flurryKey;
}
