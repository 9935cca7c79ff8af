/*
 * Sends analytics sessions and events to a Java-side Flurry bridge through
 * Utility.JavaClass.CallStatic, and does nothing when GameSettingAssets reports Flurry as off. A
 * single component is fetched lazily from GlobalMonoBehaviour. Unity's lifecycle drives the
 * sessions: Start and resume begin one, while pause and destroy end it. LogEvent chooses the
 * parameter key names for each event type and passes them to the bridge with the caller's values,
 * matched by position.
 */
using UnityEngine;

public class FlurryManager : MonoBehaviour
{
    /// <summary>
    /// Cached component that Instance returns; it is filled on the first access.
    /// </summary>
    private static FlurryManager sInstance = null;

    /// <summary>
    /// Calling Init forces the component to be created early, so its Start opens a session without
    /// waiting for a later Instance access.
    /// </summary>
    public static void Init()
    {
        sInstance = Instance;
    }

    public static FlurryManager Instance
    {
        get
        {
            if (null == sInstance)
            {
                sInstance = GlobalMonoBehaviour.GetInstance<FlurryManager>();
            }

            return sInstance;
        }
    }

    private void Start()
    {
        OnStartSession();
    }

    private void OnDestroy()
    {
        OnEndSession();
    }

    private void OnStartSession()
    {
        // Every bridge call checks HasFlurry first and returns silently when it is off.
        if (!GameSettingAssets.Instance.HasFlurry)
            return;

        // The session key comes from the locally stored ServerConfig.
        var myKey = LocalData<ServerConfig>.Instance.flurryKey;
        Utility.JavaClass.CallStatic("FlurryStartSession", myKey);
    }

    private void OnEndSession()
    {
        if (!GameSettingAssets.Instance.HasFlurry)
            return;
        
        Utility.JavaClass.CallStatic("FlurryEndSession");
    }

    /// <summary>
    /// Values in data are matched to the keys by position and must follow their order; for example,
    /// CompleteBuild expects three values in the order building, building level, diamond.
    /// </summary>
    public static void LogEvent(EventType type, params string[] data)
    {
        if (!GameSettingAssets.Instance.HasFlurry)
            return;

        // Event types without a case below, such as SingleBattle, are sent with null keys.
        string[] paramKeys = null;

        switch (type)
        {
            case EventType.SingleChallengeChance:
                paramKeys = new string[1] { "TH" };
                break;
            case EventType.SingleChallenge:
                paramKeys = new string[3] { "Challenge", "IsWin", "TH" };
                break;
            case EventType.Task:
                paramKeys = new string[1] { "Task" };
                break;
            case EventType.Task2:
                paramKeys = new string[1] { "Task2" };
                break;
            case EventType.CompleteBuild:
                paramKeys = new string[3] { "Building", "BuildingLevel", "Diamond" };
                break;
            case EventType.CompleteTrain:
                paramKeys = new string[2] { "TH", "Diamond" };
                break;
            case EventType.CompleteResearch:
                paramKeys = new string[3] { "Avatar", "AvatarLevel", "Diamond" };
                break;
            // Both exchange events share the same three keys.
            case EventType.ExchangeResource:
            case EventType.ExchangeResourceShop:
                paramKeys = new string[3] { "TH", "Type", "Diamond" };
                break;
            case EventType.DiamondConsume:
                paramKeys = new string[2] { "Data", "TH" };
                break;
            case EventType.RecoverHero:
                paramKeys = new string[3] { "Hero", "Diamond", "TH" };
                break;
			case EventType.EmpireTaskUnlock:
                paramKeys = new string[2] { "Data", "TH" };
                break;
            case EventType.EmpireTaskChange:
                paramKeys = new string[3] { "Data", "TH", "Id" };
                break;
            case EventType.EmpireTaskComplete:
                paramKeys = new string[3] { "index", "TH", "Id" };
                break;
            case EventType.ShareWeibo:
                paramKeys = new string[3] { "Id", "Type", "TH" };
                break;
            case EventType.CityWarReward:
                paramKeys = new string[3] { "Count", "Type", "EmpID"};
                break;
        }

        // The enum member's name is sent as the event name, so renaming a member changes the name
        // that gets logged.
        Utility.JavaClass.CallStatic("FlurryLogEvent", type.ToString(), paramKeys, data);
    }

    /// <summary>
    /// A pause ends the session and a resume starts a new one, so each session covers one stretch
    /// of foreground time.
    /// </summary>
    private void OnApplicationPause(bool isPause)
    {
        if(isPause)
        {
            OnEndSession();
        }
        else
        {
            OnStartSession();
        }
    }

    /// <summary>
    /// Each member's name is used as the logged event name, and its key list is chosen in
    /// LogEvent's switch.
    /// </summary>
    public enum EventType
    {
        /// <summary>
        /// TH:玩家单人挑战层数
        /// </summary>
        SingleChallengeChance,

        /// <summary>
        /// Challenge:多人挑战者id
        /// IsWin:结果是否胜利
        /// TH:玩家单人挑战层数
        /// </summary>
        SingleChallenge,

        /// <summary>
        /// Task:完成的任务Id
        /// </summary>
        Task,

        /// <summary>
        /// 升级建筑
        /// </summary>
        CompleteBuild,

        /// <summary>
        /// 兵营升级
        /// TH:玩家单人挑战层数
        /// Diamond:玩家剩余钻石
        /// </summary>
        CompleteTrain,

        /// <summary>
        /// 研究院升级
        /// Avatar:升级的Avatar类型
        /// AvatarLevel:当前Avatar等级
        /// Diamond:玩家剩余钻石
        /// </summary>
        CompleteResearch,

        /// <summary>
        /// 采集厂采集资源
        /// TH:玩家单人挑战层数
        /// Type:资源类型
        /// Diamond:玩家剩余钻石
        /// </summary>
        ExchangeResource,

        /// <summary>
        /// 钻石消耗
        /// TH:玩家单人挑战层数
        /// </summary>
        DiamondConsume,

        /// <summary>
        /// 恢复英雄
        /// Hero:英雄id
        /// TH:玩家单人挑战层数
        /// </summary>
        RecoverHero,

        /// <summary>
        /// 帝国
        /// 帝国任务解锁
        /// Data:解锁该任务需花费的钻石数
        /// TH:玩家单人挑战层数
        /// </summary>
        EmpireTaskUnlock,

        /// <summary>
        /// 帝国
        /// 帝国任务更换
        /// Data:更换任务需花费的钻石数
        /// TH:玩家单人挑战层数
        /// Id:新任务的Id
        /// </summary>
        EmpireTaskChange,

        /// <summary>
        /// 帝国
        /// 帝国任务完成
        /// index:完成的任务是类型，1:活动，2:商城折扣，3:每日摇奖（加完成时间）
        /// 改为4:免费更换（将第三类任务提前完成）
        /// TH:玩家单人挑战层数
        /// Id:完成的任务Id
        /// </summary>
        EmpireTaskComplete,

        /// <summary>
        /// 体验商城兑换资源
        /// TH:玩家单人挑战层数
        /// Type:资源类型
        /// Diamond:玩家剩余钻石
        /// </summary>
        ExchangeResourceShop,

        /// <summary>
        /// 分享到微博
        /// ID：分享的类型
        /// Type：（0:摇奖祈福，1:成就获取）
        /// TH:玩家单人挑战层数
        /// </summary>
        ShareWeibo,

        /// <summary>
        /// 城战奖励
        /// Count：获取的数量
        /// Type：（0:英雄碎片，1:神器碎片，2:橙装碎片，3:药剂）
        /// EmpID ：领取奖励的大本等级
        /// </summary>
        CityWarReward,

        /// <summary>
        /// 玩家完成的任务2
        /// Task:完成的任务Id
        /// </summary>
        Task2,

        /// <summary>
        /// 单人战役结算：关卡_难度，是否获得星星，主城等级
        /// </summary>
        SingleBattle
    }
}
