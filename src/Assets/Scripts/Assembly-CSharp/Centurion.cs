/*
 * Melee hero using a Fight attack from its animation's attack point; after each attack completes,
 * its EarthShattering skill checks whether to fire, then base handling runs.
 */
using UnityEngine;

/// <summary>
/// 百夫长
/// </summary>
[RequireComponent (typeof(EarthShattering))]
public class Centurion : Hero
{
    EarthShattering mEarthShattering = null;
    public override void Init(ObjectData data)
    {
        base.Init(data);

        mAttackComponent.Init(this, AttackComponent.AttackType.Fight, mAnim.AttackPoint);

        mEarthShattering = mSkill as EarthShattering;
    }

    protected override void AttackCompleteDelegate()
    {
        mEarthShattering.TriggerCheck();
        base.AttackCompleteDelegate();
    }
}
