/*
 * Works like the collector version but is fed from a garage's storage capacities. Robbed forwards
 * the hit to the rob component and does not use the amount it returns.
 */
using UnityEngine;

public class GarageRobComponent : MonoBehaviour
{
    private ResourceRobComponent mRob;

    public int robCount
    {
        get { return mRob.robCount; }
    }

    void Awake()
    {
        mRob = gameObject.AddComponent<ResourceRobComponent>();
    }

    public void Init(ResourceGarage garage, int totalRobCount)
    {
        // With totalStorageCapacity 2000, curStorageCapacity 1000 and totalRobCount 5, this gives
        // 10 after truncation to int.
        int robCount = (int)((float)garage.totalStorageCapacity / (float)garage.curStorageCapacity * totalRobCount);
        mRob.Init(
            garage.storageResource,
            totalRobCount,
            robCount,
            garage.totalHP,
            garage.anim
            );
    }

    public void Clear()
    {
        mRob.Clear();
    }

    public void Robbed(int curHP, int damage)
    {
        mRob.Robbed(curHP, damage);
    }
}
