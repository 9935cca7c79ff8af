using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 本地存档：设置、各类时间戳、已读反馈等，保存在 PlayerPrefs
public class XCSaveDataManager : MonoBehaviour
{
	public enum SAVETIMESTAMP
	{
		News = 0,
		Mail,
		BattleLog,
		SendBattleLog,
	}

	const string KEY_TIMESTAMP = "TimeStamp.";
	const string KEY_READ_REPORT = "ReadReport";
	const string KEY_LAST_STAGE = "LastPlayedStage";
	const string KEY_QT_TEAMS = "QTTeams";
	const string KEY_TUTORIAL = "Tutorial";

	static XCSaveDataManager sInstance;

	public ConfigData configData;
	public Hashtable htSendSoldierData = new Hashtable();	// 聊天消息ID -> 已捐兵次数

	public static XCSaveDataManager instance
	{
		get
		{
			if (sInstance == null)
			{
				GameObject go = new GameObject("XCSaveDataManager");
				DontDestroyOnLoad(go);
				go.AddComponent<XCSaveDataManager>().Init();
			}
			return sInstance;
		}
	}

	void Awake()
	{
		Init();
	}

	void Init()
	{
		sInstance = this;
		if (configData == null)
		{
			configData = new ConfigData();
			configData.Load();
		}
	}

	public static ConfigData.Language GetLanguage()
	{
		return sInstance != null ? sInstance.configData.language : ConfigData.LoadLanguage();
	}

	public static int LastPlayedStage
	{
		get { return PlayerPrefs.GetInt(KEY_LAST_STAGE, 0); }
		set { PlayerPrefs.SetInt(KEY_LAST_STAGE, value); PlayerPrefs.Save(); }
	}

	public static string QTTeams
	{
		get { return PlayerPrefs.GetString(KEY_QT_TEAMS, string.Empty); }
		set { PlayerPrefs.SetString(KEY_QT_TEAMS, value); PlayerPrefs.Save(); }
	}

	// 新手引导进度：写入玩家数据（同步到服务器）并保存在本地
	public void SaveTutorialData(int tutorial)
	{
		XCPlayerManager.instance.Player.SetTutorial(tutorial);
		PlayerPrefs.SetInt(KEY_TUTORIAL, tutorial);
		PlayerPrefs.Save();
	}

	public void SaveTimeStamp(SAVETIMESTAMP type, int timeStamp)
	{
		PlayerPrefs.SetInt(KEY_TIMESTAMP + type, timeStamp);
		PlayerPrefs.Save();
	}

	public int LoadTimeStamp(SAVETIMESTAMP type)
	{
		return PlayerPrefs.GetInt(KEY_TIMESTAMP + type, 0);
	}

	// 把保存的已读状态应用到反馈列表
	public void LoadReadReportData()
	{
		HashSet<string> read = new HashSet<string>(PlayerPrefs.GetString(KEY_READ_REPORT, string.Empty).Split(','));
		foreach (FeedbackData fd in XCPlayerManager.instance.feedbackDataList)
		{
			if (fd.isDealed && read.Contains(fd.id))
				fd.isRead = true;
		}
	}

	// 保存已读的反馈，返回剩余未读数量
	public int SaveReadReportData()
	{
		List<string> read = new List<string>();
		int unread = 0;
		foreach (FeedbackData fd in XCPlayerManager.instance.feedbackDataList)
		{
			if (fd.isRead)
				read.Add(fd.id);
			else if (fd.isDealed)
				unread++;
		}
		PlayerPrefs.SetString(KEY_READ_REPORT, string.Join(",", read.ToArray()));
		PlayerPrefs.Save();
		return unread;
	}
}
