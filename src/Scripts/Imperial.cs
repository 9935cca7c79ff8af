/*
 * Ground ranged unit that only sets up a Shoot-type attack from its animation's attack point on
 * Init.
 */
using UnityEngine;

/// <summary>
/// 射手
/// </summary>
public class Imperial : Army
{
    //---部分函数--------------------------------------------------------------
    //初始化
    public override void Init(ObjectData data)
    {
        base.Init(data);

        mAttackComponent.Init(this, AttackComponent.AttackType.Shoot, mAnim.AttackPoint);
    }
}
