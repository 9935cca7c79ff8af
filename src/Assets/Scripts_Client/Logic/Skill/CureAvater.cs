/*
 * Runs a timed healing area: Init derives the duration, radius and per-second amount from the
 * level's upgrade data and starts a matching effect. Update heals every skill target inside the
 * radius about once a second until the duration passes, then destroys this object. OnDestroy
 * removes the effect and reports completion when the active scene manager is a PVP one.
 */
using ValvaTix;
using System.Collections.Generic;
using UnityEngine;

public class CureAvater : MonoBehaviour
{
    public GameObject cureEffect; 

    private CurePredefinedData mData; 
    private CureUpgradePredefinedData mUpdateData;

    private WorseInt mCureLastSecond;//治疗的持续时间
    private WorseFloat mCureRange;//治疗范围
    private WorseInt mCureValuePreSecond;//每秒恢复的数值

    private float mLastTime;
    private float mTrigTime;
    private bool mHasTrig;
    private GameObject mCureEffectObject;

    public void Init(CurePredefinedData data, int level)
    {
        mData = data;
        mUpdateData = mData.GetUpgradeData(level);

        // The level bonus is truncated separately from the base, so a base of 5 with a bonus of
        // 0.5 at level 3 gives 5 + (int)1.5 = 6 seconds.
        mCureLastSecond = (int) mUpdateData.cureLastSecond + (int) (mUpdateData.upCureLastSecond*(float) level);
        mCureRange = mUpdateData.cureRange;
        mCureValuePreSecond = (int) mUpdateData.cureValuePreSecond +
                              (int) (mUpdateData.upCureValuePreSecond*(float) level);

        mCureEffectObject = Instantiate(cureEffect, transform.position, Quaternion.identity) as GameObject;
        mCureEffectObject.GetComponent<EffectTimeScale>().Play((int)mCureLastSecond/1f); 

        mLastTime = 0;
        mTrigTime = 0;
        // Update does nothing until this flag is set, so no time is counted and no healing happens
        // before Init runs.
        mHasTrig = true;
    }

    void Update()
    {
        if (mHasTrig)
        {
            mLastTime += Time.deltaTime;
            mTrigTime += Time.deltaTime;

            //将里面所有的英雄部队都治疗, 不会攻击这个 
            if (mLastTime > mCureLastSecond)
            {
                mHasTrig = false;
                Destroy(gameObject);
            }
            else if (mTrigTime > 1.0f)
            {
                // A tick fires once more than one second has gathered. Resetting the counter to
                // zero drops the overshoot, so ticks drift slightly later than whole seconds.
                List<EFObject> aAreaAttackTargetList = EFCamera.instance.activeSceneManager.GetAvaterSkillTargetList(
                    transform.position,
                    mCureRange, false);

                foreach (EFObject targetObject in aAreaAttackTargetList)
                {
                    // The heal is sent through the attack message with the per-second amount
                    // negated.
                    MessageRouter.instance.SendAttackMessage(-mCureValuePreSecond, targetObject.uID, 0, false,
                        targetObject.objectID);
                }

                mTrigTime = 0;
            }
        }
    }

    void OnDestroy()
    {
        if (mCureEffectObject != null)
        {
            Destroy(mCureEffectObject);
        }
        mCureEffectObject = null;

        if (EFCamera.instance.activeSceneManager is XCPVPSceneManager)
        {
            (EFCamera.instance.activeSceneManager as XCPVPSceneManager).UseItemComplete();
        }
    }
}
