/*
 * Spiral attack that winds outward from the hero. After a short wind-up it advances its angle each
 * frame and places itself at a growing radius around the hero's current position. It hits each
 * area target once. It removes and destroys itself once the sweep from the skill is used up or it
 * has left the map border.
 */
using UnityEngine;
using System.Collections.Generic;
using ValvaTix;

public class TornadoBall : SkillUpdater
{
    // 技能的参数，从 mSkill 里获取
    [SerializeField]
    protected WorseInt mAttackValue;
    [SerializeField]
    protected WorseFloat mAttackRange;
    [SerializeField]
    protected WorseFloat mAttackDistance;
    [SerializeField]
    protected WorseFloat mSpeed;
    [SerializeField]
    protected Vector3 mDir;
    
    protected Dictionary<int, int> mAttackedList;
    protected MapPos mMapPos;

    private Tornado mSkill;

    protected bool mEnterBorder;
    
    public float singTime = 0.3f;

    public Hero hero
    {
        get { return mHero; }
    }

    public override void Init(Hero hero, EFSkill skill)
    {
		mHero = hero;
        mSkill = skill as Tornado;

        mAttackValue = mSkill.attackValue;
        mAttackRange = mSkill.attackRange;
        mAttackDistance = mSkill.attackDistance;

        mSpeed = mSkill.speed;
        mDir = mSkill.dir;

        mAttackedList = new Dictionary<int, int>();

        mEnterBorder = false;
        
        time = 0f;

        // The start angle is the hero model's yaw in radians, so the spiral starts along the
        // model's facing.
        startAngle = mHero.gameObject.GetComponentInChildren<AnimControl>().transform.eulerAngles.y * Mathf.Deg2Rad;
        rotateAngle = startAngle;
    }

	float time, rotateAngle, startAngle;
    public override void UpdateLogic()
    {
        if (mEnterBorder || rotateAngle > (startAngle + mAttackDistance))
        {
            EFCamera.instance.activeSceneManager.RemoveLogicObject(this);
            Destroy(gameObject);
            return;
        }
        
        time += Time.deltaTime;
        if(time < singTime)
            return; 
        
        rotateAngle += Time.deltaTime * 2.5f;
        // The angle grows at 2.5 rad/s and the radius at 0.8 per radian; for example, after 1 s of
        // motion the angle is +2.5 and the radius 2.0, and a sweep of 5 lasts 2 s and ends at
        // radius 4.
        float radius = 0.8f * (rotateAngle - startAngle);

        transform.position = mHero.transform.position + new Vector3(radius * Mathf.Sin(rotateAngle), 0, radius * Mathf.Cos(rotateAngle));

        mMapPos = EFUtility.WorldPosToMapPos(transform.position, ObjectType.OT_Building);
        if (!XCMapManager.instance.CheckMapBorder(mMapPos))
        {
            // The ball is only flagged here; it is removed at the start of the next update.
            mEnterBorder = true;
            return;
        }


        //伤害为群体
        List<EFObject> objList = EFCamera.instance.activeSceneManager.GetAreaAttackTargetList(
            mHero, transform.position, mAttackRange);
        foreach (EFObject obj in objList)
        {
            if (mAttackedList.ContainsKey(obj.uID))
                continue;

            MessageRouter.instance.SendAttackMessage(mAttackValue, obj.uID, mHero.uID);
            mAttackedList.Add(obj.uID, obj.uID);
        }
    }
}
