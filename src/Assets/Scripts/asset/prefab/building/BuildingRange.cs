using UnityEngine;

// 建筑的攻击范围底盘（挂在范围显示的面片上）
public class BuildingRange : MonoBehaviour
{
}
