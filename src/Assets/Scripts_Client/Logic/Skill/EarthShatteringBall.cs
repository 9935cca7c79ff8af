/*
 * Runs the strikes of one EarthShattering cast. A point starts at the hero's position and, on each
 * interval, steps forward by the configured distance, damages enemies in range and leaves an
 * effect there. Strikes stop once the count runs out. The spawned effects are kept in a list and
 * destroyed together when this object is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class EarthShatteringBall : SkillUpdater
{
    public GameObject effectPrefab;  

    private WorseInt mAttackValue;
    private WorseFloat mAttackRange;
    private WorseInt mAttackCount;
    private WorseFloat mDistance;
    private WorseFloat mInterval;

    private Dictionary<int, int> mAttackedList;
    private EarthShattering mSkill;
    private Vector3 mPosition;
    private float mTimer;
    private Vector3 mDir;
    private List<GameObject> mEffectList; 

    public override void Init(Hero hero, EFSkill skill)
    {
        mHero = hero;
        mSkill = (EarthShattering) skill;

        mAttackCount = mSkill.attackCount;
        mAttackRange = mSkill.attackRange;
        mAttackValue = mSkill.attackValue;
        mInterval = mSkill.interval;
        mDistance = mSkill.distance;
        mPosition = mHero.transform.position;
        mAttackedList = new Dictionary<int, int>();
        // The timer starts full, so the first strike lands on the first update. Example: count 3,
        // interval 0.5 and distance 2 strike at 2, 4 and 6 units ahead at about 0, 0.5 and 1
        // second.
        mTimer = mInterval;
        mDir = mHero.forward;
        mEffectList = new List<GameObject>();
    }

    public override void UpdateLogic()
    {
        if (mAttackCount <= 0)
        {
            return;
        }

        mTimer += Time.deltaTime;
        if (mTimer < mInterval)
        {
            return;
        }

        mPosition += mDir*mDistance;

        List<EFObject> aAreaAttackTargetList = EFCamera.instance.activeSceneManager.GetAreaAttackTargetList(mHero,
            mPosition, mAttackRange); 

        //先发送溅射的伤害
        foreach (EFObject targetObject in aAreaAttackTargetList)
        {
            // An enemy hit by an earlier strike of this cast is skipped.
            if (mAttackedList.ContainsKey(targetObject.uID))
            {
                continue;
            }

            MessageRouter.instance.SendAttackMessage(mAttackValue, targetObject.uID, mHero.uID, false,
                this.mHero.objectID);

            mAttackedList.Add(targetObject.uID, targetObject.uID);
        }

        //创建一个
        GameObject newEffect = Instantiate(effectPrefab, mPosition, Quaternion.identity) as GameObject;
        mEffectList.Add(newEffect);

        mAttackCount--;
        mTimer = 0;
    }

    void OnDestroy()
    {
        foreach (GameObject gameObject in mEffectList)
        {
            // Effects already destroyed elsewhere compare equal to null in Unity and are skipped.
            if (gameObject == null)
                continue; 
            Destroy(gameObject);
        }
        mEffectList.Clear(); 
    }
}
