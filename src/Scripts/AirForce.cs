/*
 * Flying units that ignore ground paths: after loading a flight height from predefined data, they
 * move along a two-point path from their own position straight to the target's attack position.
 * Target search and re-seek both end by sending a change-state message to the unit itself, or an
 * attack-state message when the target is already in range.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// 飞行兵种
/// </summary>
public abstract class AirForce : Army
{
    /// <summary>
    /// Set from predefined data in InitWithPredefinedData and applied by Init through InitHeight.
    /// </summary>
    protected float mFlightHeight;         //飞行高度

    //初始化
    protected override void InitWithPredefinedData()
    {
        base.InitWithPredefinedData();

        //从预定义数据取数据初始化
        AvatarBasePredefinedData preData = EFUtility.GetAvatarPredefinedData().GetData(objectID);
        mFlightHeight = preData.flightHeight;
    }

    //初始化
    public override void Init(ObjectData data)
    {
        base.Init(data);

        //高度初始化    
        InitHeight(mFlightHeight);
    }


    //状态 追击
    public override void StateMove()
    {
        //第一次执行
        if (mPathList == null)
        {
            //路径赋值一次即可
            mPathList = new List<Vector3>();
            Vector3 direction = mTarget.GetAttackPosition(this);
            mPathList.Add(transform.position);
            mPathList.Add(direction);

            // Index 1 is the second point, the target position, so movement heads directly there
            // from the start.
            mPathIndex = 1;//从终点开始，飞行兵种无视路径
        }

        //调用基类接口，沿路径移动
        base.StateMove();

        //如果目标是英雄，需要实时更新路径
        if (mTarget is EFAvatar)
        {
            // Clearing the path makes the next call rebuild it from the hero's current attack
            // position.
            mPathList = null;
        }
    }

    protected override void TraceSeek()
    {
        mCurState = EFStateID.STATE_Seek;

        //删除路径
        mPathList = null;

        if (target != null && target.State != EFStateID.STATE_Destroy)
        {
            MessageRouter.instance.SendMessage(EFMessageID.MSG_ChangeState, uID, uID,0);
        }

    }

    protected override void FindTarget()
    {
        XCSceneManager sceneMng = EFCamera.instance.activeSceneManager;

        if (sceneMng is XCHighLimitSceneManger)
        {
            List<EFObject> pTraversalCandidate = sceneMng.GetPotentialTargetList(this); ;

            //如果找到候选目标
            if (pTraversalCandidate.Count != 0)
            {
                // Only the first candidate is used; with no candidates the previous target is
                // kept.
                target = pTraversalCandidate[0];

                //是否在攻击范围以内
                Vector3 vDirection = target.GetAttackPosition(this);
                if (EFUtility.InAttackRange(transform.position, vDirection, attackComponent.range))
                {
                    //攻击
                    MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Attack, uID, uID, 0);
                    return;
                }

            }
        }
        else
        {
            target = sceneMng.GetObjectFromID(campID);
        }

        if(target != null && target.State != EFStateID.STATE_Destroy)
        { 
            MessageRouter.instance.SendMessage(EFMessageID.MSG_ChangeState, uID, uID, 0);  
        }
    }
}
