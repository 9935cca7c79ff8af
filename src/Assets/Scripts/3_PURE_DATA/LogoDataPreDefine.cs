/*
 * Stores avatar logo definitions in three lists (fixed, event and time-limited) along with display
 * colors, in an asset that Instance loads once through GameDataLoader and caches. GetLogoData
 * finds a logo by ID across the lists, and both SetLogoDataIcon overloads put the found sprite
 * name onto a UI sprite through Utility.
 */
using System;
using UnityEngine;

[Serializable]
public class LogoDataPreDefineData
{
    public EFObjectID logoID;		//标识
	public string spriteIcon;	// 美术资源名字,拿art icon sprite 打包名字
	public string desp;			// 描述
	public LogoType logoType;	// 图标类型, 头像logo	分大Logo远程同步列表logo(待字段) 	分小 LogoPicCount 	目前可以随便用,会有新的规划
	public TipsType tipType;	// logo类型，用于弹框获取  活动弹框使用
	public bool isOpen;			// 是否开启
	public int startTime;		// 时间戳 如 1386835757
	public int endTime;			// 同上
	public GroupIDs groupID;
}

public class LogoData : ScriptableObject
{
	public const string NAME = "LogoData";
	const string PATH = "Assets/Resources/LogoData.asset";
	
	//固定logo数据
	public LogoDataPreDefineData[] NormalLogo;
	
	//活动logo数据
	public LogoDataPreDefineData[] SpcLogo;
	
	//禁忌logo数据
	public LogoDataPreDefineData[] TimeLogo;

	//自定义颜色
	public Color BoyColor = Color.white;
	public Color GirlColor = Color.white;
	public Color TimeColor = Color.white;
	public Color SpcColor = Color.white;

	public static LogoData s_CachedInstance = null;
	public static LogoData Instance
	{
		get
		{
			if (s_CachedInstance == null)
			{
				s_CachedInstance = GameDataLoader.Load<LogoData>(NAME);
			}

			return s_CachedInstance;
		}
	}
	
	// 根据logoID获取LogoDataPreDefineData
	public LogoDataPreDefineData GetLogoData(EFObjectID logoID)
	{
		// Searches the cached Instance rather than this object, checking NormalLogo, then
		// TimeLogo, then SpcLogo, so the first match in that order wins.
		for (int i = 0; i < Instance.NormalLogo.Length; i++)
		{
			if (logoID == Instance.NormalLogo[i].logoID)
			{
				return Instance.NormalLogo[i];
			}
		}

		for (int i = 0; i < Instance.TimeLogo.Length; i++)
		{
			if (logoID == Instance.TimeLogo[i].logoID)
			{
				return Instance.TimeLogo[i];
			}
		}

		for (int i = 0; i < Instance.SpcLogo.Length; i++)
		{
			if (logoID == Instance.SpcLogo[i].logoID)
			{
				return Instance.SpcLogo[i];
			}
		}

		// An unknown ID falls back to the first TimeLogo entry instead of null. This throws if
		// TimeLogo is empty.
		return Instance.TimeLogo[0];
	}

	public void SetLogoDataIcon(UISprite logoIcon, EFObjectID logoID)
	{
		LogoDataPreDefineData data = GetLogoData(logoID);
		Utility.SetSpriteName(logoIcon, data != null ? data.spriteIcon : "HeadPic000");
	}

    /// <summary>
    /// Static variant that goes through Instance and limits the sprite to maxSize.
    /// </summary>
    public static void SetLogoDataIcon(UISprite logoIcon, EFObjectID logoID,float maxSize)
    {
        LogoDataPreDefineData data = Instance.GetLogoData(logoID);
        Utility.SetSpriteNameMaxSize(logoIcon, data != null ? data.spriteIcon : "HeadPic000", maxSize, false);
    }

}
