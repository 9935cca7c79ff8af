/*
 * Ground ranged unit: it sets up a Shoot-type attack on Init and adds nothing to the base attack
 * callback.
 */
using UnityEngine;

/// <summary>
/// 弓箭手
/// </summary>
public class Centaur : Army
{
    //---部分函数--------------------------------------------------------------
    //初始化
    public override void Init(ObjectData data)
    {
        base.Init(data);

        mAttackComponent.Init(this, AttackComponent.AttackType.Shoot, mAnim.AttackPoint);
    }


    //攻击动画回调
    protected override void AttackDelegate()
    {
        base.AttackDelegate();
        
    }
}
