/*
 * Tower animation that forwards its state changes to an inner 2D controller set to RandomRound, so
 * the turret swivels while idle. SetAttack starts an attack cycle on the inner controller that
 * fires at once and completes after the tower's cooldown. The inner controller's callbacks are
 * relayed to this tower's own attack delegates. Idle, destroy and update states return the inner
 * controller to idle.
 */
using UnityEngine;

public class BallistaAnim : TowerAnim
{
    public AnimControl2D attackAnimControl;

    public void Start()
    {
        attackAnimControl.animControlType = AnimationControlType.RandomRound;
    }

    public override void UpdateLogic()
    {
        // Only the inner controller is stepped here; the base UpdateLogic is not called.
        attackAnimControl.UpdateLogic();
    }

    public void SetDirect(Vector3 dir)
    {
        attackAnimControl.DirectChange(dir);
    }

    public override void SetAttack()
    {
        base.SetAttack();
        // A zero delay makes the action callback fire on the first update with a positive frame
        // time.
        attackAnimControl.AttackDelayTime = 0;
        attackAnimControl.AttackActionCompleteTime = AttackCoolDownTime;
        // An already-attacking controller keeps its running timer; only the durations and
        // callbacks change.
        attackAnimControl.ActionChange(AnimationType.Attack);
        attackAnimControl.attackActionDelegate = AnimationEventAttack;
        attackAnimControl.attackCompleteDelegate = AnimationEventComplete;
    }

    void AnimationEventComplete()
    {
        if (attackCompleteDelegate != null)
        {
            attackCompleteDelegate();
        }
    }

    void AnimationEventAttack()
    {
        if (attackActionDelegate != null)
        {
            attackActionDelegate();
        }
    }

    public override void SetIdle()
    {
        base.SetIdle();
        attackAnimControl.ActionChange(AnimationType.Idle);
    }

    public override void SetDestory()
    {
        base.SetDestory();
        attackAnimControl.ActionChange(AnimationType.Idle);
    }

    public override void SetInUpdate()
    {
        base.SetInUpdate();
        attackAnimControl.ActionChange(AnimationType.Idle);
    }

    public override void SetLevel(int level)
    {
        base.SetLevel(level);
        // The inner controller forces an idle reload at the new level.
        attackAnimControl.LevelChange(level);
    }
}
