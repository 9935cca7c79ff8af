using UnityEngine;
using ValvaTix;

/// <summary>
/// 一次祈祷（打开）多个同种礼包
/// </summary>
public class EvtOpenGifts : EvtInvUseItems
{
	private Item mGift;
	private int mStack;

	public void setTargetAndGuid(Item gift, int count)
	{
		mGift = gift;
		mStack = gift.stack;
		setTargetAndGuid(ToWhat.Gift, gift, count);
	}

	public override void decode()
	{
		base.decode();
		if (Code != 0)
			return;

		// 打开的礼包数计入帝国任务和今日剩余祈祷次数
		int opened = mStack - mGift.stack;
		if (opened > 0)
		{
			EmpireTaskExtraData.UpdateTask((int)ETaskTarget.BoxOpen, opened);
			XCPlayerManager.instance.ParyRemaintTimes = Mathf.Max(0, XCPlayerManager.instance.ParyRemaintTimes - opened);
		}
	}
}
