/*
 * Melee flying support unit whose attack callback heals around its target and whose
 * attack-complete callback chooses between a fresh seek and following the target.
 */
using UnityEngine;


/// <summary>
/// 外交兵
/// </summary>
public class Angel : AirForce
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

        //治疗周围的英雄
        XCEffectManager.instance.EffectHeal(mTarget.gameObject.transform.position, mAttackComponent.areaRange);
    }

    //攻和动画结束有两种情况
    //1、正常结束，主人已跑到射程以外
    //2、主人打死了，需要重新寻路
    protected override void AttackCompleteDelegate()
    {
        // A pending re-seek takes priority, and the flag is cleared after the Seek request so it
        // fires once.
        if(mNeedReseek)
        {
            MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Seek, this.uID, this.uID);   
            mNeedReseek = false;    
        }
        else
        {
            // If the target is still in range, nothing is sent here.
            if (!EFUtility.InAttackRange(transform.position, mTarget.transform.position, mAttackComponent.range))
            {
                //目标已远，跟踪
                TraceSeek();
            }

        }
                
    }//AttackCompleteDelegate()

}
