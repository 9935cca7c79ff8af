/*
 * Tornado released by an Army that travels in a fixed direction and damages each enemy it touches
 * once. Init reads the stats from the harpy tornado data at the owner's level, and it must run
 * before any update. On each logic tick the tornado checks its travel limit and the map border,
 * moves, and hits new targets within its attack range.
 */
using ValvaTix;
using System.Collections.Generic;
using UnityEngine;

public class HarpyTornado : AbstractLogicBehaviour
{ 
    protected Vector3 mDir; 
    protected WorseFloat mDistance;
    protected WorseFloat mAttackRange;
    protected float mMoveSpeed; 
    protected WorseFloat mflyTime; 
    protected WorseInt mAttackValue; 
    protected Dictionary<int, int> mAttackedList; 
    protected MapPos mMapPos;
    protected bool mEnterBorder;

    protected Vector3 startPos;
    protected Army mOwner;

    public void Init(Army owner, Vector3 dir)
    {
        HarpyTornadoPredefinedData data = EFUtility.GetSkillPreData().harpTornado;
        // The owner's level is used directly as the upgrade index.
        HarpyTornadoUpgradePredefinedData upgradeData = data.GetUpgradeData(owner.level);

        mDir = dir;
        startPos = transform.localPosition;
        mAttackedList = new Dictionary<int, int>();
        mEnterBorder = false;

        mMoveSpeed = data.moveSpeed;
        mDistance = upgradeData.distance;
        mAttackRange = upgradeData.attackRange; 
        mflyTime = upgradeData.flyTime;
        mAttackValue = upgradeData.damage;

        mOwner = owner;

        mAttackedList.Clear(); 
    }
    
    public override void UpdateLogic()
    {
        float distance = Vector3.Distance(transform.localPosition, startPos);
        // Travel is measured from the position recorded in Init; a border flag set on one tick
        // leads to destruction on the next.
        if (mEnterBorder || distance > mDistance)
        {
            Destroy(gameObject);
            return;
        }

        transform.position += mDir * mMoveSpeed * Time.deltaTime;
        mMapPos = EFUtility.WorldPosToMapPos(this.transform.position, ObjectType.OT_Building);
        if (!XCMapManager.instance.CheckMapBorder(mMapPos))
        {
            mEnterBorder = true;
            return;
        }

        List<EFObject> aAreaAttackTargetList = EFCamera.instance.activeSceneManager.GetAreaAttackTargetList(mOwner, this.transform.position, mAttackRange);

        //先发送溅射的伤害
        foreach (EFObject targetObject in aAreaAttackTargetList)
        {
            if (mAttackedList.ContainsKey(targetObject.uID))
            {
                continue;
            }

            MessageRouter.instance.SendAttackMessage(mAttackValue, targetObject.uID, mOwner.uID, false, mOwner.objectID);
            // Each new target gets the damage message and a hit-fly message that carries mflyTime.
            MessageRouter.instance.SendSetStaHitFlyMessage(targetObject.uID, 0, mflyTime);
            mAttackedList.Add(targetObject.uID, targetObject.uID); 
        }
    }
}
