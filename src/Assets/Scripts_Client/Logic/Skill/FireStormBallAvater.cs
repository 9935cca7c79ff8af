/*
 * Drops a shower of meteors: Init derives the meteor count from the level and scatters that many
 * hidden meteors above a square around this object. Update moves them all along one direction each
 * frame and shows each one as it nears the ground. When a meteor is about to cross height zero,
 * Update explodes it and damages the skill targets around it. When no meteors remain the object
 * destroys itself, and OnDestroy removes leftover explosions and reports completion to the scene
 * manager.
 */
using System.Collections.Generic;
using ValvaTix;
using UnityEngine;

public class FireStormBallAvater : MonoBehaviour
{
    public GameObject explosionPrefab;
    public GameObject cannonShoot;

    private MetroPredefinedData mData;
    private MetroUpgradePredefinedData mUpdateData;

    private WorseInt mAttackValue;
    private WorseFloat mMetroRange;
    private WorseInt mMetroNum;
    private WorseFloat mDamageRange;
    private Vector3 mDir;
    private float mRadian; 
    private List<GameObject> mExplosionList;
    private List<GameObject> mMetroList; 

    private static readonly float SPEED = 8;

    public void Init(MetroPredefinedData data, int level, Vector3 dir, float radian)
    {
        mData = data;
        mUpdateData = mData.GetUpgradeData(level);

        mAttackValue = mUpdateData.attackDamage;
        mMetroRange = mUpdateData.metroRange;
        // For example, a base of 3 with a bonus of 1.5 at level 2 gives 3 + (int)3 = 6 meteors.
        mMetroNum = (int) mUpdateData.metroNum + (int) (mUpdateData.upMetroNum*level);
        mDamageRange = mUpdateData.damageRange; 

        mDir = dir;
        mRadian = radian;

        mExplosionList = new List<GameObject>();
        mMetroList = new List<GameObject>();
        for (int i = 0; i < mMetroNum; ++i)
        {
            GameObject newMetro = Instantiate(cannonShoot, transform.position, Quaternion.identity) as GameObject;
            mMetroList.Add(newMetro);
            newMetro.transform.gameObject.SetActive(false); 

            Vector3 pos = new Vector3();
            pos.x = transform.position.x + Random.Range(-(float)mMetroRange/2f, (float)mMetroRange/2f);
            pos.z = transform.position.z + Random.Range(-(float)mMetroRange/2f, (float)mMetroRange/2f);
            // The integer overload of Random.Range excludes its maximum, so the extra height is a
            // whole number from 0 to 9.
            pos.y = transform.position.y + Random.Range(0, 10); 
            newMetro.transform.position = pos; 
        }  
    }

    void Update()
    {
        float distance = SPEED*Time.deltaTime;

        //检测每一个流星
        for (int i = mMetroList.Count - 1; i >= 0; --i)
        {
            // Walking the list backwards lets a meteor be removed inside the loop without skipping
            // the next one.
            GameObject metro = mMetroList[i];
            metro.transform.Translate(mDir*distance);

            if (metro.transform.position.y > 0)
            {
                // The height after the next step is estimated as y minus distance times
                // sin(mRadian). With SPEED 8 and a 0.02 s frame, distance is 0.16, and with a sine
                // of 0.5 the drop is 0.08, so a meteor at y 0.05 explodes this frame.
                if (metro.transform.position.y - distance*Mathf.Sin(mRadian) < 10)
                {
                    metro.transform.gameObject.SetActive(true);
                }
            }

            if (metro.transform.position.y > 0)
            {
                if (metro.transform.position.y - distance*Mathf.Sin(mRadian) < 0)
                {
                    GameObject newExplosion = Instantiate(explosionPrefab, metro.transform.position, Quaternion.identity) as GameObject;
                    mExplosionList.Add(newExplosion);

                    mMetroList.Remove(metro);
                    Destroy(metro);

                    // Unity defers Destroy to the end of the frame, so the destroyed meteor's
                    // position can still be read here.
                    List<EFObject> aAreaAttackTargetList = EFCamera.instance.activeSceneManager.GetAvaterSkillTargetList(
                        metro.transform.position,
                        mDamageRange, true);
                    foreach (EFObject targetObject in aAreaAttackTargetList)
                    {
                        MessageRouter.instance.SendAttackMessage(mAttackValue, targetObject.uID, 0, false,
                            targetObject.objectID);
                    } 
                }
            }
        }

        if (mMetroList.Count == 0)
        {
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        foreach (GameObject gameObject in mExplosionList)
        {
            if (gameObject == null)
                continue; 
            Destroy(gameObject);
        }
        mExplosionList.Clear();

        ((XCPVPSceneManager)EFCamera.instance.activeSceneManager).UseItemComplete(); 
    }
}
