/*
 * Moves a falling fire projectile along the FireStorm direction at a fixed 8 units per second and
 * detects ground contact for itself and its active children. Contact by the ball itself sends
 * splash damage. Contact by a child spawns an explosion effect and hides that child. Spawned
 * explosions are destroyed with this object.
 */
using System.Collections.Generic;
using UnityEngine;

public class FireStormBall : SkillUpdater
{
    public GameObject explosionPrefab;

    private FireStorm mSkill;
    private WorseInt mAttackValue;
    private WorseFloat mAttackRange;
    private Vector3 mDir;
    private List<GameObject> mEffectList; 

    private static readonly float SPEED = 8;
    
    public override void Init(Hero hero, EFSkill skill)
    {
        mHero = hero;
        mSkill = skill as FireStorm;

        mAttackValue = mSkill.attackValue;
        mAttackRange = mSkill.attackRange;
        mDir = mSkill.dir;
        mEffectList = new List<GameObject>();
    }

    /// <summary>
    /// 检测逻辑
    /// </summary>
    public override void UpdateLogic()
    {
        float distance = SPEED*Time.deltaTime;
        // Translate works in local space, and the ball is spawned with identity rotation, so this
        // follows the world direction.
        transform.Translate(mDir*distance);

        //本身碰撞检测
        if (transform.position.y > 0)
        {
            // distance times sin(radian) is the height lost per step, so this fires while the ball
            // is above ground but one more equal step would take it below. Example: a step of 0.16
            // and a sine of 0.6 fire when y is between 0 and 0.096.
            if (transform.position.y - distance*Mathf.Sin(mSkill.radian) < 0)
            {
                List<EFObject> aAreaAttackTargetList = EFCamera.instance.activeSceneManager.GetAreaAttackTargetList(mHero,
                    transform.position, mAttackRange);
                foreach (EFObject targetObject in aAreaAttackTargetList)
                {
                    MessageRouter.instance.SendAttackMessage(mAttackValue, targetObject.uID, mHero.uID, false,
                this.mHero.objectID);
                }
            }
        }

        for (int i = 0; i < transform.childCount; i++)
        {
            Transform childTransform = transform.GetChild(i);

            // Hidden children have already exploded and are skipped.
            if (!childTransform.gameObject.activeSelf) continue; 

            if (childTransform.position.y > 0)
            {
                // Same ground test as for the ball itself; hiding the child afterwards keeps it
                // from spawning another explosion.
                if (childTransform.position.y - distance*Mathf.Sin(mSkill.radian) < 0)
                {
                    GameObject newEffect = Instantiate(explosionPrefab, childTransform.position, Quaternion.identity) as GameObject;
                    mEffectList.Add(newEffect); 
                    childTransform.gameObject.SetActive(false); 
                }
            } 
        }
    }

    void OnDestroy()
    {
        foreach (GameObject gameObject in mEffectList)
        {
            if (gameObject == null)
                continue; 
            Destroy(gameObject);
        }
        mEffectList.Clear(); 
    }
}
