/*
 * Describes VIP privileges for each VIP level as plain serialized data. The structure, special,
 * gain and display lists each pair a typed enum with a count, and each list sits beside its intro
 * text. The daily data adds gold, food and gem bonuses plus packages.
 */
using UnityEngine;

[System.Serializable]
public class VipPrevilegeStructureData
{
	public Enum_Vip_Structure_Type type;
	public int count;
}

[System.Serializable]
public class VipPrevilegeSpecialData
{
	public Enum_Vip_Special_Type type;
	public int count;
}

[System.Serializable]
public class VipPrevilegeGainData
{
	public Enum_Vip_Gain_Type type;
	public int count;
}

[System.Serializable]
public class VipPrevilegeDisplayData
{
	public Enum_Vip_Display_Type type;
	public int count;
}

[System.Serializable]
public class VipPrevilegeDailyData
{
	public int goldPlus = 0;
	public int foodPlus = 0;
	public int gemPlus = 0;
	
	public string goldIntro = "金币";
	public string foodIntro = "粮食";
	public string gemIntro = "钻石";
	/// <summary>
	/// Empty by default, so a fresh entry has no packages rather than null.
	/// </summary>
	public VipPrevilegePackage[] list_package = new VipPrevilegePackage[0];
}

[System.Serializable]
public class VipPrevilegePackage
{
	public Enum_Vip_Pack packType;
}

[System.Serializable]
public class VipPrevilegePredefineData : ScriptableObject
{
    /// <summary>
    /// Starts with one unfilled slot for a single VIP level.
    /// </summary>
    public VipLevelPrevilegePredefineData[] Vip = new VipLevelPrevilegePredefineData[1];
}

[System.Serializable]
public class VipLevelPrevilegePredefineData
{
    public int VipLevel = 0;

    public string StructureIntro = "建筑相关特权";
    public VipPrevilegeStructureData[] list_structure = new VipPrevilegeStructureData[0];

    public string SpecialIntro = "特殊商品";
    public VipPrevilegeSpecialData[] list_special = new VipPrevilegeSpecialData[0];

    public string GainIntro = "数值增益";
    public VipPrevilegeGainData[] list_gain = new VipPrevilegeGainData[0];

    public string DisplayIntro = "特殊显示";
    public VipPrevilegeDisplayData[] list_display = new VipPrevilegeDisplayData[0];

    public string DailyIntro = "每日升级奖励";
    /// <summary>
    /// Created up front so that daily is not null on new entries.
    /// </summary>
    public VipPrevilegeDailyData daily = new VipPrevilegeDailyData();
}
