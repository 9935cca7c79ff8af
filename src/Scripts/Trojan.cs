/*
 * Melee ground unit that destroys itself on its first attack callback, spawns an explosion effect
 * when destroyed, and hands its target candidates to the A* pathfinder when searching.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 特洛伊木马
/// </summary>
public class Trojan : Army
{
    //---部分函数--------------------------------------------------------------
    //初始化
    public override void Init(ObjectData data)
    {
        base.Init(data);

        //初始化攻击状态
        mAttackComponent.Init(this, AttackComponent.AttackType.Fight, mAnim.AttackPoint);
    }


    //攻击动画回调
    protected override void AttackDelegate()
    {
        base.AttackDelegate();

        //投递，销毁自己
        MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Destroy, uID, uID);
    }



    //消灭
    public override void StateDestory(int senderID)
    {
        base.StateDestory(senderID);

        //创建爆炸特效
        XCEffectManager.instance.EffectTrojanExplosion(transform.position);

    }

    //寻找目标
    protected override void FindTarget()
    {
        XCSceneManager sceneMng = EFCamera.instance.activeSceneManager;

        List<EFObject> potentialTargetList = new List<EFObject>();

        //要塞战斗模式
        if (mStateMachine is ArmyStateMachine_BuildMode)
        {            
            // In build mode the only candidate is the object found by campID.
            target = sceneMng.GetObjectFromID(campID);
            potentialTargetList.Add(target);

            //调用寻路函数
            AStarPath.instance.FindPath(this, potentialTargetList);

            // Returning skips the candidate lookup used in other modes.
            return;
        }

        //根据类型获取潜在的攻击目标，用于查找最近路径
        potentialTargetList = sceneMng.GetPotentialTargetList(this);
        AStarPath.instance.FindPath(this, potentialTargetList);
    }
}
