/*
 * ScriptableObject asset holding three API name strings set in the inspector.
 */
using UnityEngine;

public class WWWApiConstant : ScriptableObject
{
	public string	kPostHeartBeat;				// 发送心跳

	public string	kLoginDevice;				// 设备登录

	public string	kGetVirtualServers;			// 跨服

}
