/*
 * Melee ground unit whose public isThroughWall field is copied into the inherited throughWall
 * value during Init, after base initialisation.
 */
using UnityEngine;

/// <summary>
/// 城墙破坏者
/// </summary>
public class Titan : Army
{

    public bool isThroughWall;
    //---部分函数--------------------------------------------------------------
    //初始化
    public override void Init(ObjectData data)
    {
        base.Init(data);

        //初始化攻击状态
        mAttackComponent.Init(this, AttackComponent.AttackType.Fight, mAnim.AttackPoint);

        throughWall = isThroughWall;
    }
}
