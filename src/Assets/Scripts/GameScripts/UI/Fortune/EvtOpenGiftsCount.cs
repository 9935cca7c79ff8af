using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 查询今天已经打开的礼包数，得出剩余祈祷次数后打开祈祷界面
/// </summary>
public class EvtOpenGiftsCount : WWWMessage
{
	private const string api_name = "item.getOpenGiftsCount";

	public override void encode()
	{
		base.encode();
		AddData("api_name", api_name);
	}

	public override void decode()
	{
		base.decode();
		if (Convert.ToInt32(RecvData["code"]) != 0)
			return;

		int opened = GetInteger("count");
		XCPlayerManager.instance.ParyRemaintTimes = Mathf.Max(0, (int)GameSettingAssets.Instance.GiftMaxPerDay - opened);
		if (UIFortune.instance != null)
		{
			UIFortune.instance.ShowFortuneCallBack();
		}
	}
}
