using UnityEngine;

/// <summary>
/// 资源建筑被摧毁时放出的伏兵；伏兵阵亡时扣减建筑剩余的伏兵数量
/// </summary>
public class AmbArmy : MonoBehaviour
{
    public ResourceCollector mBuilding;

    public void StateDestroy()
    {
        if (mBuilding == null)
            return;

        ResourceCollectorData data = mBuilding.BuildingData as ResourceCollectorData;
        if (data != null && data.ambushCount > 0)
        {
            data.ambushCount--;
        }
        mBuilding = null;
    }
}
