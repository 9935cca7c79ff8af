/*
 * Hero that shoots from its animation's attack point; when an attack completes, its IceMountain
 * skill checks for a trigger before base handling runs.
 */
using UnityEngine;
/// <summary>
/// 冰雪女神
/// </summary>
public class Artemis : Hero
{
    IceMountain mIceMountain = null;
    public override void Init(ObjectData data)
    {
        base.Init(data);

        mAttackComponent.Init(this, AttackComponent.AttackType.Shoot, mAnim.AttackPoint);

        mIceMountain = mSkill as IceMountain;
    }

    protected override void AttackCompleteDelegate()
    {
        mIceMountain.TriggerCheck();
        base.AttackCompleteDelegate();
    }
}
