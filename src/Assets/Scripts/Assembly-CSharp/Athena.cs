/*
 * Melee hero that fights from its animation's attack point and, on each completed attack, runs a
 * FireStorm trigger check ahead of base completion handling.
 */
using UnityEngine;
/// <summary>
/// 雅典娜
/// </summary>
[RequireComponent (typeof(Aurora))]
public class Athena : Hero
{
    FireStorm mFireStorm = null;
    public override void Init(ObjectData data)
    {
        base.Init(data);

        mAttackComponent.Init(this, AttackComponent.AttackType.Fight, mAnim.AttackPoint);

        mFireStorm = mSkill as FireStorm;
    }

    protected override void AttackCompleteDelegate()
    {
        mFireStorm.TriggerCheck();
        base.AttackCompleteDelegate();
    }
}
