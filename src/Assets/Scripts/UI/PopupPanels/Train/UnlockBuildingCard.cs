/*
 * Card showing a building icon, created under m_BuildingIconRoot at zero offset and unit scale,
 * beside a count text that arrives already formatted.
 */
using UnityEngine;

public class UnlockBuildingCard : MonoBehaviour
{
    public Transform m_BuildingIconRoot;
    public UILabel m_Count;
    /// <summary>
    /// 解锁建筑卡
    /// </summary>
    public void Init(EFObjectID buildingId, string count)
    {
        CocUIUtility.CreateBuildingUI(buildingId, m_BuildingIconRoot, Vector3.zero , Vector3.one) ;
        m_Count.text = count;
    }
}
