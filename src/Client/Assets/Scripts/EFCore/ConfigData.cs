using UnityEngine;

// 本地设置（保存在 PlayerPrefs）
public class ConfigData
{
	public enum Language
	{
		EN = 0,
		CN,
		TC,
	}

	// 与 Language 对应的本地化名称
	public static readonly string[] LanguageName = { "EN", "CN", "TC" };

	const string KEY = "Config.";

	public Language language;
	public int snowFlag;
	public int rainFlag;
	public int timeFlag;
	public float seVolume;
	public bool disableLocalNotificationBuild;
	public bool disableLocalNotificationTrain;
	public bool taskAutoShowUpdate;
	public bool taskGuideNonCancel;
	public bool autoSelectNextSoldier;
	public bool findNearbyEmptySpace;
	public bool hideItemEnchanceEffect;

	public static Language LoadLanguage()
	{
		int lang = PlayerPrefs.GetInt(KEY + "language", (int)Language.EN);
		return lang >= 0 && lang < LanguageName.Length ? (Language)lang : Language.EN;
	}

	public void Load()
	{
		language = LoadLanguage();
		snowFlag = PlayerPrefs.GetInt(KEY + "snowFlag", 0);
		rainFlag = PlayerPrefs.GetInt(KEY + "rainFlag", 0);
		timeFlag = PlayerPrefs.GetInt(KEY + "timeFlag", 0);
		seVolume = PlayerPrefs.GetFloat(KEY + "seVolume", 1.0f);
		disableLocalNotificationBuild = GetBool("disableLocalNotificationBuild", false);
		disableLocalNotificationTrain = GetBool("disableLocalNotificationTrain", false);
		taskAutoShowUpdate = GetBool("taskAutoShowUpdate", true);
		taskGuideNonCancel = GetBool("taskGuideNonCancel", false);
		autoSelectNextSoldier = GetBool("autoSelectNextSoldier", true);
		findNearbyEmptySpace = GetBool("findNearbyEmptySpace", true);
		hideItemEnchanceEffect = GetBool("hideItemEnchanceEffect", false);
	}

	public void SaveFlags()
	{
		PlayerPrefs.SetInt(KEY + "language", (int)language);
		PlayerPrefs.SetInt(KEY + "snowFlag", snowFlag);
		PlayerPrefs.SetInt(KEY + "rainFlag", rainFlag);
		PlayerPrefs.SetInt(KEY + "timeFlag", timeFlag);
		PlayerPrefs.SetFloat(KEY + "seVolume", seVolume);
		SetBool("disableLocalNotificationBuild", disableLocalNotificationBuild);
		SetBool("disableLocalNotificationTrain", disableLocalNotificationTrain);
		SetBool("taskAutoShowUpdate", taskAutoShowUpdate);
		SetBool("taskGuideNonCancel", taskGuideNonCancel);
		SetBool("autoSelectNextSoldier", autoSelectNextSoldier);
		SetBool("findNearbyEmptySpace", findNearbyEmptySpace);
		SetBool("hideItemEnchanceEffect", hideItemEnchanceEffect);
		PlayerPrefs.Save();
	}

	static bool GetBool(string name, bool def)
	{
		return PlayerPrefs.GetInt(KEY + name, def ? 1 : 0) != 0;
	}

	static void SetBool(string name, bool value)
	{
		PlayerPrefs.SetInt(KEY + name, value ? 1 : 0);
	}
}
