/*
 * Melee ground unit that plays an attack effect below its attack point on each attack callback.
 */
using UnityEngine;

/// <summary>
/// 牛头人
/// </summary>
public class Minotaur : Army
{
    //---部分函数--------------------------------------------------------------
    //初始化
    public override void Init(ObjectData data)
    {
        base.Init(data);

        //初始化攻击状态
        mAttackComponent.Init(this, AttackComponent.AttackType.Fight, mAnim.AttackPoint);
    }

    //攻击回调
    protected override void AttackDelegate()
    {
        base.AttackDelegate();

        Vector3 effectPos = mAnim.AttackPoint.position;
        // Only the height is replaced, fixing the effect at 0.01 under the attack point.
        effectPos.y = 0.01f;
        XCEffectManager.instance.EffectMinotaurAttack(effectPos);
    }
}
