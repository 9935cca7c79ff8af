/*
 * Defines a map obstacle's static data: its footprint and collider size, the resource, time and
 * cost needed to clear it, and up to two resource rewards.
 */
using UnityEngine;

[System.Serializable]
public class NaturalBasePredefinedData
{
	public int id;   // 地表物id
    public string name;

	public float uiYOffset;
	
	public int buildingWidth;
	public int buildingHeight;
	public int colliderWidth;
	public int colliderHeight;
	
	//在这个类型里面要直接使用资源类型名字
	public Resource clearResource;
	public int clearTimeHour;
	public int clearTimeMinute;
	public int clearTimeSecond;
	public CWorseInt m_clearCost;
	/// <summary>
	/// Returns the stored CWorseInt as a plain int through its implicit conversion.
	/// </summary>
	public int clearCost { get { return m_clearCost; } }
	
	//在这个类型里面要直接使用资源类型名字
	public Resource lootResource1;
	public CWorseInt m_lootCount1;
	public int lootCount1 { get { return m_lootCount1; } }
	public Resource lootResource2;
	public int lootCount2;
}
