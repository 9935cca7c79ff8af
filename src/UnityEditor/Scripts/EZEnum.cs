using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 游戏对象ID
/// </summary>
public enum EFObjectID
{
	ID_None = -1,

	// 建筑物的ID从0 开始
	BID_TownCenter 		= 0,		// 英雄殿堂
	BID_Hut 			= 1,		// 村民小屋
	BID_GoldMine 		= 2,		// 黄金矿
	BID_Farm 			= 3,		// 农场
	BID_GoldStorage 	= 4,		// 黄金仓库
	BID_Barn 			= 5,		// 粮仓
	BID_Barracks 		= 6,		// 兵营
	BID_MilitaryCamp	= 7,		// 军营
	BID_Tavern			= 8,		// 酒馆
	BID_TreasureHouse	= 9,		// 宝物屋
	BID_Laboratory		= 10,		// 研究所
	BID_Shrine			= 11,		// 神殿
	BID_Wall 			= 12,		// 城墙
	BID_EmpireCastle	= 13,		//帝国城堡
	BID_ArcherTower		= 14,		// 箭塔
	BID_FireBombard		= 15,		// 火轰塔 
	BID_IceTower		= 16,		// 冰塔
	BID_RocketDefence	= 17,		// 火箭塔
	BID_VulcanStatue	= 18,		// 火神像
	BID_JupiterStatue	= 19,		// 朱比特雕像（宙斯像）
    BID_BallistaTower   = 20,       // 弩炮塔（巴利斯塔）
	BID_AntiAirTower	= 22,		// 高射炮（防空塔）
	BID_Smithy			= 23,		// 奥林帕斯铜铸（铁匠铺）
    BID_BombTower       = 24,       // 加农炮塔（炸弹塔）
    BID_Temple          = 25,        // 阿耳忒弥斯神庙(航天局)
	BID_RallyPoint      = 97,        // 集结点
    BID_GemBox          = 98,        //宝石盒，用于显示宝石
    BID_SmallCastle     = 99,        // 雅典城堡

    
    // 自然物的ID从100 ~ 119开始
    BID_Obstacle0		= 100,		// 障碍物（自然物） [100, 150]
    NID_NaturalBegin	= 100,
	BID_Natural_Stone	= 100,		// 自然物 (100, 150) 不含两端
	BID_NaturalGround	= 100,		// 自然物 [100, 150]
	NID_CopperMineSmall	= 101,		// 小铜矿
	NID_CopperMineBig	= 102,		// 大铜矿
	NID_SilverMineSmall	= 103,		// 小银矿
	NID_SilverMineBig	= 104,		// 大银矿
	NID_GoldMineSmall	= 105,		// 小金矿
	NID_GoldMineBig		= 106,		// 大金矿
	NID_Bush1			= 107,		// 灌木1
	NID_Bush2			= 108,		// 灌木2
	NID_AppleTree		= 109,		// 苹果树
	NID_OrangeTree		= 110,		// 桔子树
	NID_PeachTree		= 111,		// 蜜桃树
	NID_GoldAppleTree	= 112,		// 金苹果树
	NID_NaturalEnd		= 113,

	// 兵种的ID 从200～255 开始， 兵种和建筑物区分开来
	//	Possible attribute ID is [1, 255]
	AID_Farmer			= 200,
    AID_Worker          = 201,
	IRON				= 202,		// 服务器兵种等级列表的第一个兵种
	AID_Footman			= 202,
	AID_Archer			= 203,
	AID_Thief			= 204,
	AID_Cavalry			= 205,
	AID_BombTrojans		= 206,
    AID_Griffin         = 207,
	AID_Imperian		= 208,
    AID_Flamen          = 209,
    AID_Jakiro          = 210,
    AID_Titan           = 211,
    AID_Minotaur        = 212,
	AID_Centaur			= 213,
	AID_Harpy			= 214,
	AID_End				= 215,
    AID_ALL             = 255,

    // 道具
    IID_SHIELD_DAY      = 2001,                 // 护罩1天
    IID_SHIELD_2DAY     = 2002,                 // 护罩2天
    IID_SHIELD_WEEK     = 2003,                 //  护罩7天

	IID_DIAMOND_LV1		= 310,		// 锡铁宝石
	IID_DIAMOND_LV2		= 311,		// 黄铜宝石
	IID_DIAMOND_LV3		= 312,		// 青铜宝石
	IID_DIAMOND_LV4		= 313,		// 白银宝石
	IID_DIAMOND_LV5		= 314,		// 黄金宝石
	IID_DIAMOND_LV6		= 315,		// 铂金宝石
	IID_DIAMOND_LV7		= 316,		// 钻石宝石
    IID_DIAMOND_LV8     = 317,      // 冰晶宝石
    IID_DIAMOND_LV9     = 318,      // 神石宝石
	IID_DIAMOND_MONTH	= 320,		// 每月宝石
	IID_DIAMOND_MONTH30	= 321,		// 30充值，首次赠送宝石
	IID_DIAMOND_MONTH50	= 322,		// 50充值，首次赠送宝石
	IID_DIAMOND_MONTH100	= 323,		// 100充值，首次赠送宝石
	IID_DIAMOND_WEEK200	= 325,		// 200充值赠送宝石
	IID_DIAMOND_WEEK300	= 326,		// 300充值赠送宝石
	IID_DIAMOND_WEEK500	= 327,		// 500充值赠送宝石

	IID_DIAMOND_LV4_2	= 330,		// 白银宝石（无首冲）
	IID_DIAMOND_LV5_2	= 331,		// 黄金宝石（无首冲）
	IID_DIAMOND_LV6_2	= 332,		// 铂金宝石（无首充）

    IID_GOLD_LITTLE     = 350,        // 少量黄金
    IID_GOLD_SOME       = 351,		// 大量黄金
    IID_GOLD_MANY       = 352,      // 海量黄金

    IID_FOOD_LITTLE     = 360,        // 少量食物
    IID_FOOD_SOME       = 361,      // 大量食物
    IID_FOOD_MANY       = 362,      // 海量食物

    IID_IOS_DIAMOND_LV1 = 370,
    IID_IOS_DIAMOND_LV2 = 371,
    IID_IOS_DIAMOND_LV3 = 372,
    IID_IOS_DIAMOND_LV4 = 373,
    IID_IOS_DIAMOND_LV5 = 374,
    IID_IOS_DIAMOND_LV6 = 375,
    IID_IOS_DIAMOND_LV7 = 376,
    IID_IOS_DIAMOND_LV4_2 = 383,
    IID_IOS_DIAMOND_LV5_2 = 384,
    IID_IOS_DIAMOND_LV6_2 = 385,

	// 战利品ID
	GID_DIAMOND				= 400,		// 宝石
	GID_GOLD				= 401,		// 黄金
	GID_FOOD				= 402,		// 食物
	GID_RED					= 403,		// 红精华

	// 装饰物ID
	DID_DecorationBegin		= 500,
	DID_Tree01				= 501,		// 原始树01
	DID_Tree02				= 502,		// 原始树02
	DID_Tree03				= 503,		// 原始树03
	DID_Tree04				= 504,		// 原始树04
	DID_FLAG01				= 505,		// 文字01
	DID_FLAG02				= 506,
	DID_FLAG03				= 507,
	DID_FLAG04				= 508,
	DID_FLAG05				= 509,
	DID_FLAG06				= 510,
	DID_FLAG07				= 511,
	DID_FLAG08				= 512,
	DID_FLAG09				= 513,
	DID_FLAG10				= 514,
	DID_FLAG11				= 515,
	DID_FLAG12				= 516,
	DID_Build01				= 517,		// 复古建筑01
	DID_Build02				= 518,		// 复古建筑02
	DID_Build03				= 519,		// 复古建筑03
	DID_Build04				= 520,		// 复古建筑04
	DID_CopperLetterA		= 526,		// 铜瓶字母A
	DID_CopperLetterB		= 527,		// 铜瓶字母B
	DID_CopperLetterC		= 528,		// 铜瓶字母C
	DID_CopperLetterD		= 529,		// 铜瓶字母D
	DID_CopperLetterE		= 530,		// 铜瓶字母E
	DID_CopperLetterF		= 531,		// 铜瓶字母F
	DID_CopperLetterG		= 532,		// 铜瓶字母G
	DID_CopperLetterH		= 533,		// 铜瓶字母H
	DID_CopperLetterI		= 534,		// 铜瓶字母I
	DID_CopperLetterJ		= 535,		// 铜瓶字母J
	DID_CopperLetterK		= 536,		// 铜瓶字母K
	DID_CopperLetterL		= 537,		// 铜瓶字母L
	DID_CopperLetterM		= 538,		// 铜瓶字母M
	DID_CopperLetterN		= 539,		// 铜瓶字母N
	DID_CopperLetterO		= 540,		// 铜瓶字母O
	DID_CopperLetterP		= 541,		// 铜瓶字母P
	DID_CopperLetterQ		= 542,		// 铜瓶字母Q
	DID_CopperLetterR		= 543,		// 铜瓶字母R
	DID_CopperLetterS		= 544,		// 铜瓶字母S
	DID_CopperLetterT		= 545,		// 铜瓶字母T
	DID_CopperLetterU		= 546,		// 铜瓶字母U
	DID_CopperLetterV		= 547,		// 铜瓶字母V
	DID_CopperLetterW		= 548,		// 铜瓶字母W
	DID_CopperLetterX		= 549,		// 铜瓶字母X
	DID_CopperLetterY		= 550,		// 铜瓶字母Y
	DID_CopperLetterZ		= 551,		// 铜瓶字母Z
	DID_FLAG22				= 552,		// 文字21
	DID_FLAG23				= 553,		// 文字22

	DID_LegendBuild01		= 560,		// 庄园雕塑骏马
	DID_LegendBuild02		= 561,		// 庄园雕塑battle
	DID_LegendBuild03		= 562,		// 庄园雕塑魔法镜子
	DID_LegendBuild04		= 563,		// 庄园雕塑宝箱
	DID_LegendBuild05		= 564,		// 庄园雕塑石像
	DID_LegendBuild06		= 565,		// 庄园雕塑沙漏
	DID_LegendBuild07		= 566,		// 庄园雕塑石像2

	DID_DecorationEnd		= 572,

	// 主城ID
	HID_Begin				= 600,
	SR_601_HeroID			= 601,		// 第一个英雄
	HID_Centurion			= 601,		// 军团长
	HID_Athena				= 602,		// 雅典娜
	HID_Panda				= 603,		// 熊猫
	HID_Aphrodite			= 604,		// 阿芙娜
	HID_Spartacus			= 605,		// 斯巴达坎
	HID_Artemis				= 606,		// 阿耳忒弥斯
	HID_Zeus				= 607,		// 宙斯
	HID_End					= 608,
    HID_Unknow              = 698,      // 不明主城皮肤
	HID_ALL                 = 699,      // 全部

	// 陷阱
	TID_Begin	= 700,
	TID_Trapper	= 701,	// 捕兽夹
	TID_Bomb	= 702,	// 炸弹
	TID_BigBomb = 703,	// 无敌炸弹
	TID_GoldenBomb = 704,	// 黄金炸弹
    TID_FireworkBomb = 705, // 烟花炸弹
    TID_GFireworkBomb = 706, // 黄金烟花炸弹
	TID_End     = 799,

	// 法术ID
	TMID_Begin	= 800,
	TMID_Meteor	= 801,	// 宙斯
	TMID_Frozen	= 802,	// 冰法
	TMID_Rage	= 803,	// 战士
	TMID_Tornado	= 804,	// 哈比
	TMID_End	= 805,

	FID_Begin	= 900,
	FID_Square  = 901,  // 方
	FID_Vector  = 902,  // 三角
	FID_Crane   = 903,  // 鹤阵
	FID_Fly     = 904,  // 鹏阵
    FID_Circle  = 905,  // 圆
	FID_Fish    = 906,  // 鱼阵
	FID_Form07  = 907,  // 七星阵
	FID_Form08  = 908,  // 八卦阵
	FID_End		= 909,

	// 功能开关ID   
	GLID_Type_01	= 1100, //功能引导开关         
	GLID_Type_02	= 1101, //活动引导开关



	// 换装
	AVT_Begin	= 3000,
	AVT_Normal01	= 3001,	//领主头像1
	AVT_Normal02	= 3002,	//领主头像2
	AVT_Normal03	= 3003,	//领主头像3
	AVT_Normal04	= 3004,	//领主头像4
	AVT_Normal05	= 3005,	//领主头像5
	AVT_Normal06	= 3006,	//领主头像6
	AVT_Normal07	= 3007,	//领主头像7
	AVT_Normal08	= 3008,	//领主头像8
	AVT_Normal09	= 3009,	//领主头像9
	AVT_Normal10	= 3010,	//领主头像10
	AVT_Normal11	= 3011,	//领主头像11
	AVT_Normal12	= 3012,	//领主头像12
	AVT_Normal13	= 3013,	//领主头像13
	AVT_Normal14	= 3014,	//领主头像14
	AVT_Normal15	= 3015,	//领主头像15
	AVT_Normal16	= 3016,	//领主头像16
	AVT_Spc01		= 3101,	//自定义头像1
	AVT_Spc02		= 3102,	//自定义头像2
	AVT_Spc03		= 3103,	//自定义头像3
	AVT_Spc04		= 3104,	//自定义头像4
	AVT_Spc05		= 3105,	//自定义头像5
	AVT_Spc06		= 3106,	//自定义头像6
	AVT_Spc07		= 3107,	//自定义头像7
	AVT_Spc08		= 3108,	//自定义头像8
	AVT_Spc09		= 3109,	//自定义头像9
	AVT_Spc10		= 3110,	//自定义头像10
	AVT_Spc11		= 3111,	//自定义头像11
	AVT_Spc12		= 3112,	//自定义头像12
	AVT_Spc13		= 3113,	//自定义头像13
	AVT_Spc14		= 3114,	//自定义头像14
	AVT_Spc15		= 3115,	//自定义头像15
	AVT_Spc16		= 3116,	//自定义头像16
	AVT_Time01		= 3201,	//时间头像1
	AVT_Time02		= 3202,	//时间头像2
	AVT_Time03		= 3203,	//时间头像3
	AVT_Time04		= 3204,	//时间头像4
	AVT_Time05		= 3205,	//时间头像5
	AVT_Time06		= 3206,	//时间头像6
	AVT_Time07		= 3207,	//时间头像7
	AVT_Time08		= 3208,	//时间头像8
	AVT_Time09		= 3209,	//时间头像9
	AVT_Time10		= 3210,	//时间头像10
	AVT_Time11		= 3211,	//时间头像11
	AVT_Time12		= 3212,	//时间头像12
	AVT_Time13		= 3213,	//时间头像13
	AVT_Time14		= 3214,	//时间头像14
	AVT_Time15		= 3215,	//时间头像15
	AVT_Time16		= 3216,	//时间头像16
	AVT_End			= 3217,

	// 活动类型
	WEL_Begin				= 4000,
	WEL_Party01				= 4001,	//专属派对计费开服
	WEL_Party02				= 4002,	//专属派对国庆1
	WEL_Party03				= 4003,	//专属派对国庆2
	WEL_Party04				= 4004,	//专属派对元旦
	WEL_Party05				= 4005,	//专属派对圣诞
	WEL_Party06				= 4006,	//专属派对新春
	WEL_Party07				= 4007,	//专属派对情人节
	WEL_Party08				= 4008,	//专属派对5.1
	WEL_Party09				= 4009,	//专属派对6.1
	WEL_Party10				= 4010,	//专属派对7.1
	WEL_Party11				= 4011,	//专属派对8.1
	WEL_Party12				= 4012,	//专属派对端午
	WEL_Party13				= 4013,	//专属派对活动13
	WEL_Party14				= 4014,	//专属派对活动14
	WEL_Party15				= 4015,	//专属派对活动15
	WEL_PartyEnd				= 4016,
	WEL_Accumulative		= 4100,
	WEL_Back				= 4102,
	WEL_Login				= 4104,
	WEL_CircusRank			= 4105,
	WEL_SLogin				= 4106,
	WEL_Tournament			= 4107,
	WEL_ReputFund			= 4108,
	WEL_FirstPay			= 4109,
    WEL_Month               = 4110,
    WEL_MonthSub30          = 4112,
    WEL_MonthSub50          = 4114,
    WEL_MonthSub100         = 4116,
    WEL_Week                = 4120,
    WEL_WeekSub200          = 4122,
    WEL_WeekSub300          = 4124,
    WEL_WeekSub500          = 4126,
	WEL_Vitality			= 4200,
	WEL_LevelUp				= 4202,
	WEL_Lasting				= 4204,
	WEL_Match				= 4300,
	WEL_Circus				= 4302,
	WEL_City				= 4304,
	WEL_Single				= 4306,
	WEL_End					= 4307,
	WEL_None				= 4308,

	// 任务枚举类型后台人品字段crystal
	// 系统奖励
	TASK_Begin	= 5000,
	TASK_CostGem			= 5001,	//消耗砖石
	TASK_CostRed			= 5002,	//消耗红精华
	TASK_CostIron			= 5003,
	TASK_CostMeat			= 5004,
	TASK_MatchWin			= 5005,
	TASK_CircusWin			= 5006,
	TASK_VGlobalChat		= 5007,
	TASK_RedBonus			= 5008,
	TASK_GetAchievement		= 5009,
	TASK_SendSoldier		= 5010,
	TASK_MatchAttack		= 5011,
	TASK_CityAttack			= 5012,
	TASK_ForceWar			= 5013,
	TASK_EmpireMelee		= 5014,
	TASK_End				= 5015,

	PRAY_Begin	= 6000,
	PRAY_PrayCopper			= 6001, // 铜币祈愿
	PRAY_PraySilver			= 6002, // 银币祈愿
	PRAY_PrayGold			= 6003, // 金币祈愿
	PRAY_TenPrayCopper		= 6004, // 铜币10次祈愿
	PRAY_TenPraySilver		= 6005, // 银币10次祈愿
	PRAY_TenPrayGold		= 6006, // 金币10次祈愿
	PRAY_PrayTitan			= 6007, // 巨人祈愿
	PRAY_PrayBacchus		= 6008, // 酒神祈愿
	PRAY_PrayRare			= 6009, // 稀有祈愿
	PRAY_PrayEpic			= 6010, // 史诗祈愿
	PRAY_PrayLegend			= 6011, // 传说祈愿
	PRAY_PrayResource		= 6012, // 资源祈愿
	PRAY_TenPrayTitan		= 6013, // 巨人10次祈愿
	PRAY_TenPrayBacchus		= 6014, // 酒神10次祈愿
	PRAY_TenPrayRare		= 6015, // 稀有10次祈愿
	PRAY_TenPrayEpic		= 6016, // 史诗10次祈愿
	PRAY_TenPrayLegend		= 6017, // 传说10次祈愿
	PRAY_TenPrayResource	= 6018, // 资源10次祈愿
	PRAY_ChatInvite			= 6019, // 玩家聊天中邀请帮助
	PRAY_ChatAsk			= 6020, // 玩家聊天中请求帮助
	PRAY_ChatFree			= 6021, // 玩家聊天中使用免费邀请
	PRAY_TenChatFree		= 6022,	// 玩家聊天中使用免费邀请
	PRAY_Wing				= 6023,	// 购买翅膀
	PRAY_ChangeName			= 6024,	// 更改名字
	PRAY_Card				= 6025, // 卡牌祈祷
	PRAY_TenCard			= 6026, // 卡牌十次祈祷
	PRAY_Blood				= 6027, // 血脉
	PRAY_TenBlood			= 6028, // 血脉十次
	PRAY_SpeedUp			= 6029, // 加速卡
	PRAY_TenSpeedUp			= 6030, // 加速卡十连抽
	PRAY_BloodMid			= 6031, // 血脉中
	PRAY_TenBloodMid		= 6032, // 血脉中十次
	PRAY_Binbo				= 6033, // 冰博上阵
	PRAY_Minotaur			= 6034, // 半牛人
	PRAY_LordCoat			= 6035, // 领主徽章上衣
	PRAY_LordHair			= 6036, // 领主徽章头发
	PRAY_LordWrist			= 6037, // 领主徽章护腕
	PRAY_LordBoot			= 6038, // 领主徽章鞋
	PRAY_FightArmour		= 6039, // 武神徽章胸甲
	PRAY_FightHelmet		= 6040, // 武神徽章头盔
	PRAY_FightWrist			= 6041, // 武神徽章护腕
	PRAY_FightBoot			= 6042, // 武神徽章靴子
	PRAY_WarBlood			= 6043,	// 战神血脉
	PRAY_TenWarBlood		= 6044,	// 战神血脉十次
	PRAY_Centaur			= 6045,	// 半马人
	PRAY_Metro				= 6046,	// 半牛人
	PRAY_Kill				= 6047,	// 粉碎卡
	PRAY_Cure				= 6048,	// 治疗卡
	PRAY_Ice				= 6049,	// 冰冻卡
	PRAY_TenMinotaur		= 6050,	// 牛人10连抽
	PRAY_TenCentaur			= 6051,	// 人马10连抽
	PRAY_Guardian			= 6052,	// 守护天使
	PRAY_Phoenix			= 6053,	// 凤凰
	PRAY_LordBox			= 6054,	// 领主魔盒
	PRAY_LordPen			= 6055,	// 领主钢笔
	PRAY_SummerStaff		= 6056,	// 夏日纪念权杖
	PRAY_SummerWing			= 6057,	// 夏日纪念翅膀
	PRAY_SpartacusHammer	= 6058,	// 斯巴达坎皇冠
	PRAY_SpartacusRing		= 6059,	// 斯巴达坎戒子
	PRAY_End				= 6060,

	SUIT_Begin		= 7000,
	SUIT_SoilderGood,
	SUIT_SoilderEpic,
	SUIT_SoilderLegend,
	SUIT_GeneralEpic,
	SUIT_GeneralLegend,
	SUIT_ConsulEpic,
	SUIT_ConsulLegend,
	SUIT_WPBrazilLegend,
	SUIT_WPGermanyLegend,
	SUIT_WPArgentinaLegend,
	SUIT_WPNetherlandLegend,
	SUIT_Summer,
	SUIT_Fight,
	SUIT_Lord,
	SUIT_Godness,
	SUIT_Hero,
	SUIT_Xmas,		// 圣诞主题
	SUIT_Moon,		// 月饼主题
	SUIT_Thunder,	// 雷神主题
	SUIT_End,

	CHAT_Begin	= 8000,
	CHAT_01ChatInvite			= 8001,
	CHAT_02ChatAsk				= 8002,
	CHAT_End					= 8003,

	CRYSTAL_Begin	= 9000,
	CRYSTAL_Wine			= 9001,	// 一次酒神祈愿
	CRYSTAL_WineTen			= 9002,	// 十次酒神祈愿
	CRYSTAL_Resource		= 9003,	// 一次资源祈愿
	CRYSTAL_ResourceTen		= 9004,	// 十次资源祈愿
	CRYSTAL_ChatTen			= 9005,	// 十次聊天祈愿
	CRYSTAL_PureGold		= 9006,	// 纯金祈愿
	CRYSTAL_Wing			= 9007,	// 购买翅膀
	CRYSTAL_ChangeName		= 9008,	// 更改名字
	CRYSTAL_Spc				= 9009,	// 特产祈愿
	CRYSTAL_Blood			= 9010,	// 血脉
	CRYSTAL_TenBlood		= 9011,	// 十次血脉
	CRYSTAL_SpeedUp			= 9012,	// 加速卡
	CRYSTAL_TenSpeedUp		= 9013,	// 加速卡十连抽
	CRYSTAL_BloodMid		= 9014,	// 血脉中
	CRYSTAL_TenBloodMid		= 9015,	// 十次血脉中
	CRYSTAL_Binbo			= 9016,	// 冰博
	CRYSTAL_Minotaur		= 9017,	// 半牛人
	CRYSTAL_LordCoat		= 9018,	//单抽上衣
	CRYSTAL_LordHair		= 9019,	//单抽头发
	CRYSTAL_LordWrist		= 9020,	//单抽护腕
	CRYSTAL_LordBoot		= 9021,	//单抽鞋
	CRYSTAL_Centaur			= 9022,	// 半马人
	CRYSTAL_TenMinotaur		= 9023,	// 牛人10连抽
	CRYSTAL_TenCentaur		= 9024,	// 人马10连抽
	CRYSTAL_End				= 9025,

	MEDAL_Begin	= 9500,
	MEDAL_FightArmour	= 9501,	// 武神胸甲
	MEDAL_FightHelmet	= 9502,	// 武神头盔
	MEDAL_FightWrist	= 9503,	// 武神护腕
	MEDAL_FightBoot		= 9504,	// 武神靴子
	MEDAL_Card			= 9505, // 卡牌祈祷单抽
	MEDAL_TenCard		= 9506, // 卡牌十次祈祷
	MEDAL_WarBlood		= 9507,	// 战神血脉
	MEDAL_TenWarBlood	= 9508,	// 战神血脉十连抽
	MEDAL_Metro			= 9509,	// 半牛人
	MEDAL_Kill			= 9510,	// 粉碎卡
	MEDAL_Cure			= 9511,	// 治疗卡
	MEDAL_Ice			= 9512,	// 冰冻卡
	MEDAL_End			= 9513,

	FCID_NONE = 9999,
	FCID_BASE           = 10000 ,            // 0阵前端         ,
	FCID_ONE                                 ,            // 1阵              ,
	FCID_TWO                                 ,            // 2               ,
	FCID_THREE                               ,            // 3　             ,
	FCID_NPC                                 ,            // 4 NPCs

	ESP_Item00	= 11000,//充值-熊猫雕像       
	ESP_Item01	= 11001,//充值-雅典娜雕像     
	ESP_Item02	= 11002,//充值-hrcentor       
	ESP_Item03	= 11003,//充值-hrcentor       
	ESP_Item04	= 11004,//充值-hrcentor       
	ESP_Item05	= 11005,//充值-hrcentor       
	ESP_Item06	= 11006,//充值-hrcentor       
	ESP_Item07	= 11007,//充值-hrcentor       
	ESP_Item08	= 11008,//充值-hrcentor       
	ESP_Item09	= 11009,//充值-hrcentor
	ESP_Item10	= 11010,//充值-hrcentor
	ESP_Item11	= 11011,//充值-hrcentor
	ESP_Item12	= 11012,//充值-hrcentor
	ESP_Item13	= 11013,//充值-hrcentor
	ESP_Item14	= 11014,//充值-hrcentor
	ESP_Item15	= 11015,//充值-hrcentor
	ESP_Item16	= 11016,//充值-hrcentor
	ESP_Item17	= 11017,//充值-hrcentor
	ESP_Item18	= 11018,//充值-hrcentor
	ESP_Item19	= 11019,//充值-hrcentor

	// 按类型划分ID的范围边界（取未使用的值，或与已有ID相同）
	BID_MainBuilding	= -2,		// 建筑ID下界（不含）
	BID_DarkElixirStorage	= 2,		// 资源建筑 [金矿, 粮仓]
	BID_ElixirCollector	= 5,
	DID_TutMin			= 13,		// 防御塔 (帝国城堡, 铁匠铺) 不含两端
	BID_XBowTower		= 21,		// 未使用的防御塔ID
	BID_CrystalTower	= 22,		// 防御塔上界（含）
	DID_TutMax			= 23,
	BID_BoundaryCastle	= 96,		// 边境要塞（未使用）
	BID_NaturalTreeMushroom	= 150,
	BID_Obstacle13		= 150,
	BID_Natural_Cage	= 150,
	BID_Max				= 150,		// 建筑ID上界（不含）
	AID_Warrior			= 199,		// 兵种下界：AID_Footman 之前（农民、工人另行处理）
	AID_SoldierBegin	= 199,
	BID_Warrior			= 199,
	UID_Soldier01		= 202,
	AID_Friend			= 216,		// 兵种上界（不含）
	AID_SoldierEnd		= 216,
	BID_Warlock			= 216,
	BID_Decoration_BG	= 499,		// 装饰物 (499, 573) 不含两端
	BID_Decoration_TG	= 573,
	AID_Enemy_Giant		= 598,		// 英雄 (598, 610) 不含两端
	AID_HeroBegin		= 598,
	BID_Undecided		= 598,
	HID_Start			= 598,
	HID_AbleCommander	= 598,
	HTH_A				= 598,
	AID_Enemy_Friend	= 610,
	AID_HeroEnd			= 610,
	BID_WarKingAltar	= 610,
	HID_Last			= 610,
	HID_RoyalGuard		= 610,
	HTH_D				= 610,
	TID_Poison			= 650,		// 陷阱 (650, 799) 不含两端
	TMID_None			= 798,		// 法术 (798, 806) 不含两端
	Magic_Begin			= 798,
	MMID_MagicStart		= 798,
	TID_Start			= 798,
	HTH_Close			= 798,
	HERO_HALL			= 798,
	WARRIOR				= 801,		// 服务器法术等级列表的第一个法术
	TMID_Max			= 806,
	Magic_End			= 806,
	MMID_MagicEnd		= 806,
	TID_Last			= 806,
	TMP_AssassinMagic	= 806,
	HERO_COUNT			= 806,
	ID_ForceEmpire		= 10001,	// 第一个势力 FCID_ONE
}
/// <summary>
/// 状态ID   
/// </summary>
public enum EFStateID
{
    STATE_Gobal = 0,
    STATE_Idle,
    STATE_Attack,
    STATE_Seek,
    STATE_Destroy,
    STATE_Build,
    STATE_Move,
    STATE_Collect,
    STATE_Produce,
    STATE_Upgrade,
    STATE_Skill,
    STATE_Failure,
    STATE_Ice,
    STATE_HitFly,
    STATE_Instance = STATE_Gobal,	// 全局状态
};

/// <summary>
/// 消费类型
/// </summary>
public enum EFPurchaseType
{
	Gem = 0,
	Gold,
	Food,
	Red,
	Medal,
    Donate,
};

/// <summary>
/// 资源类型
/// </summary>
public enum EFResType
{
	None = 0,
	Bugle, 
	Trap, 
	Hero,
	Building,
	Decoration, // 装饰物
};

/// <summary>
/// 技能枚举
/// </summary>
public enum EFSkillID
{
	Aurora = 0, // 宙斯技能： 极光
	EarthShattering, // 巴巴罗萨：从大地
	FireStorm, // Spartacus：火风暴
	IceBall, // 冰球  
	Tornado, // 龙卷风，也用作武器名
	FireRain, // 哈比: 火雨
	ShockWave, // 冲击波，也用作武器名
	IceMountain, // 冰山，也用作武器名
	ChainLightning, // 连环电
	HarpTornado, //　哈比: 刀片风暴
};

// 游戏模式
public enum GameMode
{
	MODE_Build = 0,			// 在家里
	MODE_Battle,			// 打野的战斗
	MODE_CITY_Battle,		// 打加农城的战斗
	MODE_Friend,			// 回放朋友的回放
	MODE_Replay,			// 回放战报
	MODE_PVP,				// 进入某人家中（竞技场、复仇、朋友）
	MODE_WAR,				// 城市战争
	MODE_FORMEDIT,
	Resolution = MODE_Build,	// 回到家园
};

public enum EmpireTeckType
{
	TeckNone = 0,
	TeckFood,
	TeckGood,
	TeckRob,
	TeckTrain,
	TeckShop,
	TeckDonate,
	TeckAttack,
	TeckDefence,
};

[System.Serializable]
public enum Enum_Vip_Pack
{
	Pack_LegionBannerDebris,
	Pack_equipment,
    Pack_horn,
    Pack_specialTrap,

};

public enum Enum_Vip_Pack_ItemType
{
	Diamond = 0,
	Horn = 1,
	Gold = 2,
	Food = 3,

};

public enum Enum_Vip_Structure_Type
{
	Wall = 0,
	Trap,
	VipTrap,
	VipDeco,
	VipStructure
};

public enum Enum_Vip_Special_Type
{
	VipShield,
	VipHero,
	VipEmpireIcon,
	VipFlag,
	VipRecourceTime,
	VipDoubleReturn,
}

public enum Enum_Vip_Gain_Type
{
	ReduceReinforceCD, // 缩短增援兵种准备时间长度
	SpeedUpProduct, // 训练速度加快
	AddExp, // 增加经验值打败野外的获得
	FreeSearch, // 搜索次数免费使用
	AddSingleRaidTime, // 增加野外征服的次数
	AddEmpireWarTime, // 增加帝国争霸的次数
	AddBeAttackedSheildTime, // 被攻击后达到一定时间后，可获得的护盾
	AddLotteryBonus, // 抽奖获得额外红精华奖励
}

public enum Enum_Vip_Display_Type
{
	VipIDSignal,
	VipNicknameColor,
}

public enum Enum_Vip_Daily
{
	VipDailyAward,
}

/// <summary>
/// 宠爱信息类型
/// </summary>
public enum FavoriteTarget
{
    FTT_Any = 0,     // 任意
    FTT_Resource = 1,    // 资源
    FTT_Defense = 2,     // 防御建筑
    FTT_Wall = 3,     // 墙
    FTT_Footman = 4,     // 士兵
    FTT_Archer = 5,      // 弓箭手
    FTT_Thief = 6,       // 飞贼
    FTT_Cavalry = 7,     // 骑士
    FTT_BombTrojans = 8,   // 炸弹人
    FTT_Griffin = 9,         // 狮鹫
    FTT_Imperian = 10,      // 元老
    FTT_Flamen = 11,     // 火神
    FTT_Jakiro = 12,     // 双头龙
    FTT_Titan = 13,      // 巨人
    FTT_Minotaur = 14,      // 半牛人
};

public enum ForceStatus
{
    normal = 1,     // 进入，退出正常
    fail = -1,      // 征战过程退出 
};

public enum GroupIDs
{
    none = 0,    //无
    qixi = 1,    //七夕
};

public enum GuildOperate
{
    GetGuildList = 0,  //获取公会列表
    GetGuildMemberList = 1, //获取公会成员列表
    JoinGuild = 2,     // 加入任意公会
    LeaveGuild = 3,    // 离开当前公会
    CreateGuild = 4,   // 创建公会
    DismissGuild = 5,   // 退散公会
    SetGuildInfo = 6,   //  设置公会信息
    FindGuild = 7,      //  查找公会
    KickNumber = 8,     // 踢除玩家
    UpdateMemberJob = 9, // 设置成员信息
    SearchGuild = 10,    //搜索公会
    GetPlayerList = 11,  //获取公会申请玩家列表

    GetCanJoinGuildList = 12,   //获取可加入的公会
    GetInvitePlayerList = 13,   //获取可邀请玩家
    GetTopEmpiresAwardsDetail = 14, // 获取帝国前三胜利奖励
    GetChallengeList = 15,          // 获取挑战榜
    GetChallengeLog = 16,           // 获取挑战记录
    GetActieveList = 17,            // 获取活跃度排行榜
}

public enum HealthBarType
{
    Building = 0,   // 建筑物
    FreindArmy,     // 自己的单位
    EnemyArmy       // 对方的单位
};

public enum HeroPos
{
    Front = 0,
    Tail = 1,
    Head = 2,
};

public interface ILogicObject
{
	int LogicState { get; }
	void UpdateLogic();
	void OnLogicClear();
	int MangerIndex { get; set; }
}

[System.Serializable]
public enum LogoType
{
	boy = 0, girl, spc, time
}

public enum ObjectType
{
	OT_Building = 0,
	OT_Avatar
};

public enum ObjectUIType
{
    HealthBar = 0,
    UpgradeBar,
    TrainingBar,
    BriefInfo,
    BuildOrNot,
    TargetArrow,
    ResearchBar,
    CollectResource,
    OperateHint, // 操作提示，用于防御战斗中，提示用户攻击目标
    EmpireBadge,  // 奥林匹斯城搜索出来的目标帝国的图标
	ResourceCount,//资源计数
	CallBar,//英雄技能读条
    HeroName,       // 主角呢称 
    BombIcon,     // 炸弹倒计时
    FightTips,      // 战斗提示
    FormEditCancel, // 阵型编辑界面拖动的兵身上的取消按钮
    _End
};

public struct RecordData
{
    public AvatarData data;
    public int ReleaseTime;
}

public enum ResLevel
{
    High = 0,
    Low
};

public enum Resource
{
	RESOURCE_Gold = 0, RESOURCE_Food, RESOURCE_Diamond, RESOUECE_Red, RESOUECE_Medal, RESOURCE_None,
	RESOURCE_Deposit = 9,	// 收取资源时上报的原因
};

public enum SiteId
{
  NONE                  = 0,
  ND91		            = 1,		// 91惰性
  GAME_CENTER		    = 2,		// irid 游戏中心
  DUO_KU		        = 3,		// 多酷
  G_FAN		            = 4,		// 21G玩
  WAN_DOU_JIA	        = 5,
  QH360		            = 6,		// 360奇虎
  HUAWEI		        = 7,		// 华为
  UC			        = 8,		// UC
  Tecent	            = 9,		// 腾讯
  XiaoMi                = 10,	    // 小米
  MeiZu		            = 11,	    // 魅族
  IOS_25PP		        = 12,		// 25PP（IPhone版本）
  Lenovo		        = 13,		// 联想
  DANGLE                = 15,      // 当乐

  ZhangYu               = 16, //掌娱
  CHANGMENG             = 17, //长梦

  OPPO                  = 28,

  VIVO                  = 32, // vivo
  DEVELOP			    = 255,   // 360
  TEST			        = 1000,  // 测试服
  YiJie               = 9999,  // 渠道细分
};

public enum SpriteType
{
    None = 0,
    HP,
    TotalSpace,
    DamPerSec,
    GoldCap,
    GoldProRate,
    FoodCap,
    FoodProRate,
    RearmTrapCost,
    RedCap,
    Diamond,
}

public enum Targets
{
	TARGETS_Ground,
	TARGETS_Air,
	TARGETS_GroundAndAir,
};


public enum TaskStatus
{
    Not = 0,
    Get = 1,
}

public enum TextureType
{
	MainMenu = 0,
	Building,
	Avatar,
}

public enum TileState
{
	UNOCCUPIED = 0,
	OCCUPANCY
};

public enum TipsType
{
    none = 0,
    limit = 1,
    shutdown = 2,
}

public enum UnionActType
{
    Add = 0,
    Quit = 1,
    Kick = 2,
    Get = 3,
}

public enum WallDirect
{
    Center = 0,
    DirR = 1,
    DirRE = 2,
    DirL = 3,
    DirLE = 4,
    DirRL = 5,
};

public enum WelFareStatus
{
    Waiting = 0,
    Ready = 1,
    Invalid = -1,	// 未参加或已失效
    Normal = 2,		// 未购买
};

public enum WelFareUIType
{
	Normal = 0,
	CurShop,
	AllShop,
	NeedJoin,
    CardMain,
    First,       // 特殊类型的"首充"
    CardSub,     // 替代CurShop_left
    CircleRank,  // 跨服竞技排行榜
};

public enum _ShootEffectType
{
	Projectile = 0,
	Bomb = 1,
	Missile = 2,
	Beam = 3,
	Effect = 4,
	FallBomb = 5,
};

internal struct LongPressData
{
    public UILongPressButton Sender;
    public bool IsLongPress;
};

/// <summary>
/// 兵种统一接口
/// </summary>
public interface IArmyBasePredata
{
	int housingSpace { get; }
	int trainingDur	{ get; }
	int constructLevel { get; }
	string constructName { get; }
	string iconName { get; }
	Resource trainingResType { get; }
	IArmyUpgradePredata[] upgradePredata { get; }
	bool isAvailable { get; }
}
/// <summary>
/// 兵种升级统一接口
/// </summary>
public interface IArmyUpgradePredata
{
	int trainingPrice { get; }
};

[System.Serializable]
public struct RewardData
{
	public CWorseInt require;
	public string title;
	public List<LevelData> levelData;
}

[System.Serializable]
public struct TownCenterWeight
{
	public CWorseInt levelDiff;
	public CWorseFloat weight;
}

[System.Serializable]
public struct LevelData
{
	public CWorseInt goldNum;
	public CWorseFloat foodPercent;
};

namespace ValvaTix.Replay
{
	public enum BattleType
	{
		Undefined, // 未定义
		Revenged, // 已经被复仇过的？

		Match, // 寻宝赛
		Revenge, // 复仇
		Citywar, // 城市战争
		Challenge, // 挑战战斗
		Friend, // 好友
		MatchWatch,
	}

	public enum ResultClass
	{
		Defence,
		Attack,
		Other,
		Defend = Defence,
	}

	public interface IReplayerCallback
	{
		void OnReplayStart();
		void OnReplayUpdate(int remainSeconds);
		void OnReplayEnd();
	}
}

namespace AnimationOrTween
{
	public enum Trigger
	{
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
		OnSelectTrue,
		OnSelectFalse,
	}

	public enum Direction
	{
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}

	public enum EnableCondition
	{
		DoNothing = 0,
		EnableThenPlay,
	}

	public enum DisableCondition
	{
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
}

namespace ValvaTix
{
	public static class Layer
	{
		public const int Default         = 0;
		public const int TransparentFX   = 1;
		public const int IgnoreRaycast   = 2;
		public const int Water           = 4;
		public const int Ground          = 8;
		public const int Obstacles       = 9;
		public const int UI              = 10;
		public const int GlobalMessage   = 11;
		public const int Pop             = 12;
		public const int Chat            = 13;
        public const int ObjectUI        = 14;
		public const int CloudUI         = 15;
	}

	public static class Mask
	{
		public const int Default         = 1 << Layer.Default;
		public const int TransparentFX   = 1 << Layer.TransparentFX;
		public const int IgnoreRaycast   = 1 << Layer.IgnoreRaycast;
		public const int Water           = 1 << Layer.Water;
		public const int Ground          = 1 << Layer.Ground;
		public const int Obstacles       = 1 << Layer.Obstacles;
		public const int UI              = 1 << Layer.UI;
		public const int GlobalMessage   = 1 << Layer.GlobalMessage;
		public const int Pop             = 1 << Layer.Pop;
		public const int Chat            = 1 << Layer.Chat;
        public const int ObjectUI        = 1 << Layer.ObjectUI;
		public const int CloudUI         = 1 << Layer.CloudUI;
	}
}


namespace tk2dRuntime
{
	public interface ISpriteCollectionForceBuild
	{
		// Checks to see whether given texture can already be found in this particular sprite collection
		bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection);
		void ForceBuild();
	}
}
