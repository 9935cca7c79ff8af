/*
 * Air-force unit that shoots: after the base setup, its attack component starts in Shoot mode from
 * the animation's attack point.
 */
using UnityEngine;

/// <summary>
/// 角斗师兵种
/// </summary>
public class Griffin : AirForce
{
    //---部分函数--------------------------------------------------------------
    //初始化
    public override void Init(ObjectData data)
    {
        base.Init(data);

        //初始化攻击状态
        mAttackComponent.Init(this, AttackComponent.AttackType.Shoot, mAnim.AttackPoint);
    }
}
