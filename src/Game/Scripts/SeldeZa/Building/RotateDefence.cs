/*
 * Turns the ballista animation toward the current target on each attack-state update and again
 * just before each attack fires.
 */
using UnityEngine;

public class RotateDefence : Defence {

	public override void StateAttack ()
	{
        base.StateAttack();

        if (mTarget == null) { return; }

        Vector3 d = mTarget.transform.position - transform.position;
        (mAnim as BallistaAnim).SetDirect(d);
	}
	
    public override void AttackDelegate()
    {
        if (mTarget == null) { return; }

        Vector3 d = mTarget.transform.position - transform.position;
        (mAnim as BallistaAnim).SetDirect(d);


        base.AttackDelegate();
    }

}
