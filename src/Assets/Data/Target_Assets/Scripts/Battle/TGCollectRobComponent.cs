/*
 * Gives a town center two robbing trackers, gold and food, that share one HP total. Each hit is
 * forwarded to both, so they lose resources in step.
 */
using UnityEngine;

public class TownCenterRobComponent : MonoBehaviour
{
    private ResourceRobComponent mGoldRob;
    private ResourceRobComponent mFoodRob;

    public int goldRobCount
    {
        get { return mGoldRob.robCount; }
    }

    public int foodRobCount
    {
        get { return mFoodRob.robCount; }
    }

    void Awake()
    {
        // The trackers are created in Awake, which must run before Init, Clear, Robbed or the
        // count getters.
        mGoldRob = gameObject.AddComponent<ResourceRobComponent>();
        mFoodRob = gameObject.AddComponent<ResourceRobComponent>();
    }

    public void Init(int totalGoldRobCount, int totalFoodRobCount, int totalHP)
    {
        mGoldRob.Init(
             Resource.RESOURCE_Gold,
             totalGoldRobCount,
             totalHP
             );
        mFoodRob.Init(
            Resource.RESOURCE_Food,
             totalFoodRobCount,
             totalHP
             );
    }

    public void Clear()
    {
        mGoldRob.Clear();
        mFoodRob.Clear();
    }

    public void Robbed(int curHP, int damage)
    {
        mGoldRob.Robbed(curHP, damage);
        mFoodRob.Robbed(curHP, damage);
    }
}
