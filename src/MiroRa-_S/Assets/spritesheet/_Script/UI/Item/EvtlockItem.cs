using System;
using UnityEngine;

/// <summary>
/// 锁定/解锁装备：锁定的装备不能丢弃、分解或作为融合材料。回调参数为道具的新位置(place)
/// </summary>
public class EvtlockItem : CommonWWWEvent
{
	Action<int> mCallback;

	public EvtlockItem(string item_guid, Action<int> callback)
		: base("item.lockItem")
	{
		AddData("item_guid", item_guid);
		mCallback = callback;
		ProcessingMask.Show();
	}

	protected override void response(int code)
	{
		ProcessingMask.Hide();
		if (code == 0)
		{
			if (IsValidCallback(mCallback))
			{
				mCallback(GetInteger("place"));
			}
		}
		else if (code < 0)
		{
			EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_ActionFailure, Color.red);
		}
	}
}
