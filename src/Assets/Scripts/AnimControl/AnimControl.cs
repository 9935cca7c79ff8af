/*
 * Provides the base animation controller for a unit. It holds the current action type, facing,
 * zero-based level and attack timings. UpdateLogic runs a two-phase timer for attacks and special
 * attacks: after the delay it fires the action callback, and after the completion time it calls
 * the subclass hook and then the completion callback. It then restarts the cycle from zero.
 * Subclasses decide how actions and facings are shown. The timings come from SetSpeedScale or are
 * set directly by the caller.
 */
using UnityEngine;
using System;
public abstract class AnimControl : MonoBehaviour
{
    public Transform AttackPoint;
    public Transform OrgPoint;
    internal float AttackDelayTime;
    internal float AttackActionCompleteTime;
    internal float AttackSDelayTime;
    internal float AttackSCompleteTime;
    /// <summary>
    /// Zero-based level index; LevelChange stores the caller's level minus one.
    /// </summary>
    protected int _level = 0;
    protected Vector3 _forward;
    internal AnimationType ActType;
    public Action attackActionDelegate;
    public Action attackCompleteDelegate;
    public Action s_attackActionDelegate;
    public Action s_attackAllCompleteDelegate;

	/// <summary>
	/// Base frames per second; SetSpeedScale multiplies it by the speed scale to turn trigger
	/// frames into seconds.
	/// </summary>
	public static readonly int frameRate = 8;

    protected int mUID;
    /// <summary>
    /// Pre means the action callback has not fired yet in this cycle; Post means it has and the
    /// cycle waits for completion.
    /// </summary>
    protected ActionState mActionState = ActionState.Pre;
    protected float mTimer = 0;

    public Vector3 Forward { get { return _forward; } }

    public int uID
    {
        set
        {
            mUID = value;
        }
    }

    protected virtual void Awake()
    {
        mTimer = 0;
        mActionState = ActionState.Pre;
        ActionChange(AnimationType.Idle);
    }

    public virtual void UpdateLogic()
    {
        if (ActType == AnimationType.Attack)
        {
            // The timer runs across both phases, so the completion time is measured from the start
            // of the cycle, not from the action callback.
            mTimer += Time.deltaTime;
            switch (mActionState)
            {
                case ActionState.Pre:
                    if (mTimer > AttackDelayTime)
                    {
                        if (attackActionDelegate != null)
                            attackActionDelegate();
                        mActionState = ActionState.Post;
                    }
                    break;
                case ActionState.Post:
                    if (mTimer > AttackActionCompleteTime)
                    {
                        // The subclass hook runs before the external completion callback, so the
                        // callback sees the replayed or switched animation.
                        AttackComplete();
                        if (attackCompleteDelegate != null)
                            attackCompleteDelegate();
                        // Resetting to Pre at zero repeats the attack cycle for as long as ActType
                        // stays Attack.
                        mActionState = ActionState.Pre;
                        mTimer = 0f;
                    }
                    break;
            }
        }
        else if (ActType == AnimationType.SAttack)
        {
            mTimer += Time.deltaTime;
            switch (mActionState)
            {
                case ActionState.Pre:
                    if (mTimer > AttackSDelayTime)
                    {
                        if (s_attackActionDelegate != null)
                            s_attackActionDelegate();
                        mActionState = ActionState.Post;
                    }
                    break;
                case ActionState.Post:
                    if (mTimer > AttackSCompleteTime)
                    {
                        SAttackComplete();
                        if (s_attackAllCompleteDelegate != null)
                            s_attackAllCompleteDelegate();
                        mActionState = ActionState.Pre;
                        mTimer = 0f;
                    }
                    break;
            }
        }
    }

    public void LevelChange(int level)
    {
        // For example, level 1 becomes index 0.
        _level = level - 1;
        // needReset forces the idle clips for the new level to load even when the controller is
        // already idle.
        ActionChange(AnimationType.Idle, true);
    }

    public abstract void ActionChange(AnimationType actType, bool needReset = false);
    public abstract void DirectChange(Vector3 dir);

    protected abstract void AttackComplete();
    protected abstract void SAttackComplete();

    public virtual float SetSpeedScale(float scale, AttackComponent atkc)
    {
        // For example, scale 1.5 gives countrate 12; triggerTime 12 then gives a 1 s delay, and
        // interval 3 gives a 2 s completion time. The 2D subclass uses the returned countrate as
        // clip fps.
        float countrate = scale * frameRate;
        AttackDelayTime = atkc.triggerTime / countrate;
        AttackActionCompleteTime = atkc.interval / scale;
        return countrate;
    }
}
