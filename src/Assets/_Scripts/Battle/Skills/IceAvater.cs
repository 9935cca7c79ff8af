/*
 * Freezes nearby targets once initialised. It spawns the ice effect at its own position and sends
 * an ice-state message lasting the upgrade's lastTime to every target the scene manager returns
 * within iceRange. After that time it destroys its own object. OnDestroy then removes the spawned
 * effect and calls UseItemComplete on the active scene manager cast to XCPVPSceneManager.
 */
using UnityEngine;
using System.Collections;
using ValvaTix;
using System.Collections.Generic;

public class IceAvater : MonoBehaviour
{
    public GameObject iceEffect;

    private IcePredefinedData mData;
    private IceUpgradePredefinedData mUpdateData;
    private WorseFloat mIceRange;

    private GameObject mIceEffectObject;

    public void Init(IcePredefinedData data, int level)
    {
        mData = data;
        mUpdateData = mData.GetUpgradeData(level);

        mIceRange = mUpdateData.iceRange;

		// The effect is a separate object, so OnDestroy has to remove it explicitly.
		mIceEffectObject = Instantiate(iceEffect, transform.position, Quaternion.identity) as GameObject;
		
		float lastTime = mUpdateData.lastTime;
		List<EFObject> list = EFCamera.instance.activeSceneManager.GetAvaterSkillTargetList(transform.position, mIceRange);

		foreach (EFObject item in list)
		{
			MessageRouter.instance.SendSetStateIceMessage(item.uID, 0, lastTime);
		}

		StartCoroutine(WaitAndPrint(lastTime));
    }

    IEnumerator WaitAndPrint(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        if(mIceEffectObject != null)
        {
            Destroy(mIceEffectObject);
        }
        mIceEffectObject = null;

		((XCPVPSceneManager)EFCamera.instance.activeSceneManager).UseItemComplete();
    }
}
