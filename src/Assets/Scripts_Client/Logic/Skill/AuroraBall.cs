/*
 * Projectile spawned by Aurora that moves each logic tick along the stored direction and damages
 * each enemy it passes within range once. Stats are copied from the owning skill in Init, so
 * Aurora must set its direction before calling it.
 */
using System.Collections.Generic;
using UnityEngine;

public class AuroraBall : SkillUpdater
{
    [SerializeField] protected WorseInt mAttackValue;
    [SerializeField] protected WorseFloat mAttackRange;
    [SerializeField] protected WorseFloat mSpeed;
    [SerializeField] protected Vector3 mDir;

    protected Dictionary<int, int> mAttackedList; //攻击过的列表
    protected MapPos mMapPos;
    private Aurora mSkill;
    protected bool mEnterBorder; //当进入地图边缘后，不再有碰撞检测

    public override void Init(Hero hero, EFSkill skill)
    {
        mHero = hero;
        mSkill = (Aurora) skill;

        mAttackValue = mSkill.attackValue;
        mAttackRange = mSkill.attackRange;
        mSpeed = mSkill.speed;
        mDir = mSkill.dir;
        mAttackedList = new Dictionary<int, int>();
        mEnterBorder = false;
    }

    public override void UpdateLogic()
    {
        // Removal is deferred: the tick that leaves the map only sets the flag, and the next tick
        // unregisters the ball from the scene manager and destroys it.
        if (mEnterBorder)
        {
            EFCamera.instance.activeSceneManager.RemoveLogicObject(this);
            Destroy(gameObject);
            return;
        }

        transform.position += mDir*mSpeed*Time.deltaTime;

        mMapPos = EFUtility.WorldPosToMapPos(this.transform.position, ObjectType.OT_Building);
        if (!XCMapManager.instance.CheckMapBorder(mMapPos))
        {
            mEnterBorder = true;
            return;
        }

        List<EFObject> aAreaAttackTargetList = EFCamera.instance.activeSceneManager.GetAreaAttackTargetList(mHero,
            this.transform.position, mAttackRange);

        //先发送溅射的伤害
        foreach (EFObject targetObject in aAreaAttackTargetList)
        {
            // Targets are keyed by uID, so an enemy that stays inside the range over several ticks
            // is damaged only on the first; the check also keeps Add from throwing on a repeated
            // key.
            if (mAttackedList.ContainsKey(targetObject.uID))
            {
                continue;
            }

            MessageRouter.instance.SendAttackMessage(mAttackValue, targetObject.uID, mHero.uID, false,
                this.mHero.objectID);

            mAttackedList.Add(targetObject.uID, targetObject.uID);
        }
    }
}
