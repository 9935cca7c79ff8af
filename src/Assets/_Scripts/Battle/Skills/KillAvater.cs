/*
 * Destroys up to the upgrade's kill count of non-hero targets in range after a fixed two-second
 * delay. Init spawns the effect and computes range and count. The coroutine then sends
 * Destroy-state messages and destroys its own object. OnDestroy removes the effect and, only in
 * PvP, reports the item use as complete.
 */
using UnityEngine;
using System.Collections;
using ValvaTix;
using System.Collections.Generic;

public class KillAvater : MonoBehaviour
{
    public GameObject killEffect;

    private KillPredefinedData mData;
    private KillUpgradePredefinedData mUpdateData;
    private WorseFloat mKillRange;
    private WorseInt mKillNum;

    private GameObject mKillEffectObject;

    public void Init(KillPredefinedData data, int level)
    {
        mData = data;
        mUpdateData = mData.GetUpgradeData(level);

        mKillRange = mUpdateData.killRange;
        // The cast truncates only the growth term; for example, killNum 5, upKillNum 1.5 and level
        // 3 give 5 + 4 = 9.
        mKillNum = mUpdateData.killNum + (int)(mUpdateData.upKillNum * level);

        mKillEffectObject = Instantiate(killEffect, transform.position, Quaternion.identity) as GameObject;

        StartCoroutine(WaitAndPrint(2.0f));
    }

    IEnumerator WaitAndPrint(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        List<EFObject> list = EFCamera.instance.activeSceneManager.GetAvaterSkillTargetList(transform.position, mKillRange);

        int num = 0;
        foreach (EFObject item in list)
        {
            // Heroes and armies already in the Destroy state are skipped and do not count toward
            // the limit.
            if (item is Hero)
            {
                continue;
            }
            else if ((item as Army).State == EFStateID.STATE_Destroy)
            {
                continue;
            }
            else
            {
                MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Destroy, item.uID, item.uID);
                num++;
                // The loop stops once num reaches mKillNum, but the check follows the first send,
                // so a count of 0 or less still destroys one target.
                if (num > (mKillNum - 1))
                    break;
            }
        }

        Destroy(gameObject);
    }

    void OnDestroy()
    {
        if (mKillEffectObject != null)
        {
            Destroy(mKillEffectObject);
        }
        mKillEffectObject = null;

		if (EFCamera.instance.activeSceneManager is XCPVPSceneManager)
			(EFCamera.instance.activeSceneManager as XCPVPSceneManager).UseItemComplete();
    }
}
