/*
 * Melee flying unit that spawns a tornado object every third attack and registers it with the
 * scene manager as a logic object.
 */
using UnityEngine;

/// <summary>
/// 鸟人
/// </summary>
public class Harpy : AirForce
{
    //攻击计数
    WorseInt AttackCount = (WorseInt)0;

    public GameObject tornadoEffect;

    //---部分函数--------------------------------------------------------------
    //初始化
    public override void Init(ObjectData data)
    {
        base.Init(data);

        //初始化攻击状态
        mAttackComponent.Init(this, AttackComponent.AttackType.Fight, mAnim.AttackPoint);
    }

    protected override void AttackDelegate()
    {
        base.AttackDelegate();
        //每隔三次攻击产生一个旋风
        if ((AttackCount % 3) == 0 && mCurState != EFStateID.STATE_Ice && mCurState != EFStateID.STATE_HitFly)
        {
            GameObject tornado = GameObject.Instantiate(tornadoEffect, transform.position, Quaternion.identity) as GameObject;
            tornado.GetComponent<HarpyTornado>().Init(this, mAnim.gameObject.transform.forward);
            EFCamera.instance.activeSceneManager.AddLogicObject(tornado.GetComponent<HarpyTornado>());
        }
        AttackCount++;
    }
}
