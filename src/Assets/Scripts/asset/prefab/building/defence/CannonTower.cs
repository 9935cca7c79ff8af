using UnityEngine;

// 炮塔：开火前把炮管转向目标
public class CannonTower : Defence
{
	public override void AttackDelegate()
	{
		BallistaAnim anim = mAnim as BallistaAnim;
		if (anim != null && mTarget != null)
		{
			anim.SetDirect(mTarget.transform.position - transform.position);
		}
		base.AttackDelegate();
	}
}
