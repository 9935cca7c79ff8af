using System.Collections.Generic;
using UnityEngine;

// 村庄里的非战斗单位（农民、工人）：选一个建筑走过去，在旁边劳作一段时间，再换下一个
public class NPC : EFAvatar
{
	public float workTimeMin = 3.0f;
	public float workTimeMax = 8.0f;

	public bool inBattle;		// 战斗开始后不再停留劳作

	// 下一个要去的建筑
	protected virtual EFBuilding ChooseTarget()
	{
		return EFCamera.instance.activeSceneManager.GetFarmerTarget();
	}

	protected override void FindTarget()
	{
		EFBuilding building = ChooseTarget();
		if (building != mTarget)
		{
			target = building;
		}
	}

	public override void StateSeek()
	{
		base.StateSeek();

		if (mTarget == null)
		{
			// 暂时没有目标，稍后再找
			MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Seek, uID, uID, workTimeMin);
			return;
		}

		List<EFObject> targetList = new List<EFObject>();
		targetList.Add(mTarget);
		AStarPath.instance.FindPath(this, targetList);
	}

	// 到达目标建筑后劳作，结束后去下一个建筑
	public virtual void StateWork()
	{
		mCurState = EFStateID.STATE_Idle;

		if (mAnim != null)
		{
			if (mTarget != null)
			{
				mAnim.DirectChange(mTarget.transform.position - transform.position);
			}
			mAnim.ActionChange(inBattle ? AnimationType.Idle : AnimationType.Attack);
		}

		float workTime = inBattle ? 0f : Random.Range(workTimeMin, workTimeMax);
		MessageRouter.instance.SendMessage(EFMessageID.MSG_ChangeState, uID, uID, workTime);
	}
}
