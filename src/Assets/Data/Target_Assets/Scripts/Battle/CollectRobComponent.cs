/*
 * Gives a resource collector a rob component on the same GameObject, sized in Init from the
 * collector's capacities. Each Robbed call adds the amount that component returns to the collector
 * data's plundered total. Init must run before Robbed, because mData is assigned only in Init.
 */
using UnityEngine;

public class CollectorRobComponent : MonoBehaviour
{
    private ResourceCollectorData mData;
    private ResourceRobComponent mRob;

    public int robCount
    {
        get { return mRob.robCount; }
    }

    void Awake()
    {
        mRob = gameObject.AddComponent<ResourceRobComponent>();
    }

    public void Init(ResourceCollector collector, int totalRobCount)
    {
        mData = collector.BuildingData as ResourceCollectorData;
        // The ratio is taken in floats and then truncated. For example, totalCapacity 1000,
        // curCapacity 500 and totalRobCount 10 give 1000/500*10 = 20.
        int robCount = (int)((float)collector.totalCapacity / (float)collector.curCapacity * totalRobCount);
        mRob.Init(
             collector.collectResource,
             totalRobCount,
             robCount,
             collector.totalHP,
             collector.anim
             );
    }
    
    public void Clear()
    {
        mRob.Clear();
    }

    public void Robbed(int curHP, int damage)
    {
        mData.plunderedResourceNum += mRob.Robbed(curHP, damage);
    }
}
