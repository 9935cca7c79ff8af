/*
 * Melee army unit: after the shared army setup, its attack component starts in Fight mode from the
 * animation's attack point.
 */
using UnityEngine;

/// <summary>
/// 巨魔
/// </summary>
public class Footman : Army
{
    //---部分函数--------------------------------------------------------------
    //初始化
    public override void Init(ObjectData data)
    {
        base.Init(data);

        //初始化攻击状态
        mAttackComponent.Init(this, AttackComponent.AttackType.Fight, mAnim.AttackPoint);
    }

}
