/*
 * Hero that shoots from its animation's attack point; after every completed attack its ThunderBolt
 * skill runs a trigger check before the base completion handling.
 */
using UnityEngine;

/// <summary>
/// 雷电女王
/// </summary>
[RequireComponent (typeof(ThunderBolt))]
public class Aphrodite : Hero
{
    ThunderBolt mThunder = null;
    public override void Init(ObjectData data)
    {
        base.Init(data);

        mAttackComponent.Init(this, AttackComponent.AttackType.Shoot, mAnim.AttackPoint);

        mThunder = mSkill as ThunderBolt;
    }

    protected override void AttackCompleteDelegate()
    {
        mThunder.TriggerCheck();
        base.AttackCompleteDelegate();
    }
}
