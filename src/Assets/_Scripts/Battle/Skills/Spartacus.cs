/*
 * Hero that sets up a Fight attack at its animation attack point and, after each attack completes,
 * runs its Tornado skill's probability check before the base handling.
 */
using UnityEngine;
using ValvaTix;

//斯巴达克大师

[RequireComponent(typeof(Tornado))]
public class Spartacus : Hero
{
    private Tornado mTornado;

    public override void Init(ObjectData data)
    {
        base.Init(data);

        mAttackComponent.Init(this, AttackComponent.AttackType.Fight, mAnim.AttackPoint);

        mTornado = mSkill as Tornado;
    }

    protected override void AttackCompleteDelegate()
    {
        mTornado.TriggerCheck();
        base.AttackCompleteDelegate();
    }
}
