/*
 * Melee hero fighting from its animation's attack point; each completed attack first runs its
 * Aurora skill's trigger check, then the base completion handling.
 */
using UnityEngine;

/// <summary>
/// 剑圣
/// </summary>
[RequireComponent (typeof(Aurora))]
public class Panda : Hero
{
    Aurora mAurora = null;
    public override void Init(ObjectData data)
    {
        base.Init(data);

        mAttackComponent.Init(this, AttackComponent.AttackType.Fight, mAnim.AttackPoint);

        mAurora = mSkill as Aurora;
    }

    protected override void AttackCompleteDelegate()
    {
        mAurora.TriggerCheck();
        base.AttackCompleteDelegate();
    }
}
