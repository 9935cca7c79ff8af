using UnityEngine;

// 场景管理器可创建的地图对象预制体列表
public class Prefabs : MonoBehaviour
{
	public EFObject[] prefabs = new EFObject[0];
}
