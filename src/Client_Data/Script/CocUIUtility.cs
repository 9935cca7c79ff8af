/*
 * Helpers for building UI. They instantiate prefabs under a parent with given local transform
 * values and load UI prefabs from Resources. They map game enums, ids and catalog keys to sprite
 * names or localized strings from L, convert the join-empire requirement between dropdown index,
 * stored value and text, and pack a stroke colour into a label's grayScale and brightness. A few
 * helpers perform actions such as sending a private message or opening the gift window. The
 * shorter CreateInstance and SetLabelColor overloads pass default values to the longer ones.
 */
using COCLocalization;
using UnityEngine;

/// <summary>
/// 和UI相关的工具类，用来从Resources中创建UI的一些类
/// </summary>
public static class CocUIUtility
{
    public const string cBannerPrefix = "ES";

    /// <summary>
    /// Setting transform.parent keeps the clone's world rotation, so its local rotation depends on
    /// the parent; local position and scale are then overwritten. The name is copied from the
    /// prefab so the clone does not keep Unity's "(Clone)" suffix.
    /// </summary>
    public static T CreateInstance<T>(T prefab, Transform parent, Vector3 initPosition, Vector3 initScale) where T : Component
    {
        T result = (T)Object.Instantiate(prefab);

        Transform transform = result.transform;
        transform.parent = parent;
        transform.localPosition = initPosition;
        transform.localScale = initScale;
        result.name = prefab.name;

        return result;
    }

    /// <summary>
    /// Same as the overload above, but local rotation is also set.
    /// </summary>
    public static T CreateInstance<T>(T prefab, Transform parent, Vector3 initPosition, Quaternion initRotation, Vector3 initScale) where T : Component
    {
        T result = (T)Object.Instantiate(prefab);

        Transform transform = result.transform;
        transform.parent = parent;
        transform.localPosition = initPosition;
        transform.localRotation = initRotation;
        transform.localScale = initScale;
        result.name = prefab.name;

        return result;
    }

    public static T CreateInstance<T>(T prefab, Transform parent, Vector3 initPosition) where T : Component
    {
        // Scale defaults to 1.
        return CreateInstance(prefab, parent, initPosition, Vector3.one);
    }

    public static T CreateInstance<T>(this T prefab, Transform parent) where T : Component
    {
        // Position defaults to the parent's origin and scale to 1.
        return CreateInstance(prefab, parent, Vector3.zero, Vector3.one);
    }

    public static T CreateUI<T>(string name = null, Transform parent = null) where T : Component
    {
        // Loads "UI/Prefab/" plus the given name, or the type's name when name is null; for
        // example CreateUI<Foo>() loads "UI/Prefab/Foo". When no prefab is found Resources.Load
        // returns null and the next line throws.
        var prefab = Resources.Load<T>("UI/Prefab/" + (name ?? typeof(T).Name));
        name = prefab.gameObject.name;
        // Only a null reference falls back to the popup root; a destroyed Transform does not,
        // because ?? bypasses Unity's null check.
        prefab = CreateInstance(prefab, parent ?? TutWidgetReference.sInstance.m_RootPop);
        prefab.gameObject.name = name;
        return prefab;
    }

    public static Transform CreateDummy(string name, Transform parent, Vector3 position, params System.Type[] components)
    {
        // The new GameObject gets the listed component types at creation.
        GameObject obj = new GameObject(name, components);
        Transform transform = obj.transform;
        // worldPositionStays is false, so the dummy keeps identity local rotation and unit local
        // scale under the parent.
        transform.SetParent(parent, false);
        transform.localPosition = position;
        return transform;
    }

    //converts resource type
    public static string ConvertResourceType2Constant(Resource resourceType)
    {
        // Returns icon sprite names. Medal has an icon here but no text in ConvertResourceType;
        // any type not listed gets an empty string.
        switch (resourceType)
        {
            case Resource.RESOURCE_Diamond:
                return "V2_IconDiamond";
            case Resource.RESOURCE_Gold:
                return "V2_IconGold";
            case Resource.RESOURCE_Food:
                return "V2_IconApple";
            case Resource.RESOUECE_Red:
                return "V2_IconRuby";
            case Resource.RESOUECE_Medal:
                return "V2-IconMedal1";
        }

        //default 
        return string.Empty;
    }

    //converts resource type
    public static string ConvertResourceType(Resource resourceType)
    {
        // Returns localized resource names; medal and any unlisted type give an empty string.
        switch (resourceType)
        {
            case Resource.RESOURCE_Diamond:
                return L.RT_DIAMOND;
            case Resource.RESOURCE_Gold:
                return L.RT_GOLD;
            case Resource.RESOURCE_Food:
                return L.RT_FOOD;
            case Resource.RESOUECE_Red:
                return L.RT_RED;
        }

        //default 
        return string.Empty;
    }

    //converts damage type
    public static string ConvertDamageType(DamageType damageType)
    {
        // Unlisted damage types give an empty string.
        switch (damageType)
        {
            case DamageType.DAMAGE_Area:
                return L.DT_AREA;
            case DamageType.DAMAGE_Single:
                return L.DT_SINGLE;
        }

        //default 
        return string.Empty;
    }

    //converts target type
    public static string ConvertTargetType(Targets targetType)
    {
        // Unlisted target types give an empty string.
        switch (targetType)
        {
            case Targets.TARGETS_Air:
                return L.TT_AIR;
            case Targets.TARGETS_Ground:
                return L.TT_GROUND;
            case Targets.TARGETS_GroundAndAir:
                return L.TT_BOTH;
        }

        //default 
        return string.Empty;
    }

    //converts favorite target
    public static string ConvertFavoriteTarget(FavoriteTarget favoriteTarget)
    {
        // Besides the generic categories, some favourite targets are specific units and reuse the
        // unit-name strings.
        switch (favoriteTarget)
        {
            case FavoriteTarget.FTT_Any:
                return L.FT_ANY;
            case FavoriteTarget.FTT_Defense:
                return L.FT_DEFENSE;
            case FavoriteTarget.FTT_Resource:
                return L.FT_RESOURCE;
            case FavoriteTarget.FTT_Wall:
                return L.FT_WALL;
            case FavoriteTarget.FTT_Flamen:
                return L.SN_FLAMEN;
            case FavoriteTarget.FTT_Archer:
                return L.SN_ARCHER;
            case FavoriteTarget.FTT_Titan:
                return L.SN_TITAN;
            case FavoriteTarget.FTT_Minotaur:
                return L.SN_MINOTAUR;
        }

        //default 
        return string.Empty;
    }

    //converts an EFObjectID to the stored building name 
    public static string ConvertToObjectName(this EFObjectID id)
    {
        // Unlike the other converters, the fallback is L.IRT_NONE, not an empty string. The PRAY_
        // ids share the text of their AID_ counterparts, and the TMID_ ids use the INTRO_ strings.
        switch (id)
        {
            case EFObjectID.BID_TownCenter:
                return L.BN_TOWNCENTER;

            case EFObjectID.BID_Hut:
                return L.BN_HUT;

            case EFObjectID.BID_GoldMine:
                return L.BN_GOLDMINE;

            case EFObjectID.BID_Farm:
                return L.BN_FARM;

            case EFObjectID.BID_GoldStorage:
                return L.BN_GOLDSTORAGE;

            case EFObjectID.BID_Barn:
                return L.BN_BARN;

            case EFObjectID.BID_Barracks:
                return L.BN_BARRACK;

            case EFObjectID.BID_MilitaryCamp:
                return L.BN_MILLITARYCAMP;

            case EFObjectID.BID_Laboratory:
                return L.BN_LABORATORY;

            case EFObjectID.BID_Shrine:
                return L.BN_SHRINE;

            case EFObjectID.BID_Wall:
                return L.BN_WALL;

            case EFObjectID.BID_EmpireCastle:
                return L.BN_EMPIRECASTLE;

            case EFObjectID.BID_ArcherTower:
                return L.BN_ARCHERTOWER;

            case EFObjectID.BID_FireBombard:
                return L.BN_FIREBOMB;

            case EFObjectID.BID_VulcanStatue:
                return L.BN_VULCANSTATUE;

            case EFObjectID.BID_JupiterStatue:
                return L.BN_JUPITERSTATUE;

            case EFObjectID.BID_BallistaTower:
                return L.BN_BALLISTA;

            case EFObjectID.BID_AntiAirTower:
                return L.BN_ANTIAIRTOWER;

            case EFObjectID.BID_BombTower:
                return L.BN_BombTower;

            case EFObjectID.BID_RallyPoint:
                return L.BN_RallyPoint;

            case EFObjectID.NID_CopperMineSmall:
                return L.BN_CopperMineSmall;

            case EFObjectID.NID_CopperMineBig:
                return L.BN_CopperMineBig;

            case EFObjectID.NID_SilverMineSmall:
                return L.BN_SilverMineSmall;

            case EFObjectID.NID_SilverMineBig:
                return L.BN_SilverMineBig;

            case EFObjectID.NID_GoldMineSmall:
                return L.BN_GoldMineSmall;

            case EFObjectID.NID_GoldMineBig:
                return L.BN_GoldMineBig;

            case EFObjectID.NID_Bush1:
                return L.BN_Bush1;

            case EFObjectID.NID_Bush2:
                return L.BN_Bush2;

            case EFObjectID.NID_AppleTree:
                return L.BN_AppleTree;

            case EFObjectID.NID_OrangeTree:
                return L.BN_OrangeTree;

            case EFObjectID.NID_PeachTree:
                return L.BN_PeachTree;

            case EFObjectID.NID_GoldAppleTree:
                return L.BN_GoldAppleTree;

            case EFObjectID.AID_Worker:
                return L.MM_WORKER;

            case EFObjectID.AID_Footman:
                return L.SN_FOOTMAN;

            case EFObjectID.AID_Archer:
                return L.SN_ARCHER;

            case EFObjectID.AID_Thief:
                return L.SN_THIEF;

            case EFObjectID.AID_Cavalry:
                return L.SN_CAVALRY;

            case EFObjectID.AID_BombTrojans:
                return L.SN_TROJAN;

            case EFObjectID.AID_Griffin:
                return L.SN_GRIFFIN;

            case EFObjectID.AID_Imperian:
                return L.SN_IMPERIAN;

            case EFObjectID.AID_Flamen:
                return L.SN_FLAMEN;

            case EFObjectID.AID_Jakiro:
                return L.SN_JAKIRO;

            case EFObjectID.AID_Titan:
                return L.SN_TITAN;

            case EFObjectID.AID_Minotaur:
            case EFObjectID.PRAY_Minotaur:
                return L.SN_MINOTAUR;

            case EFObjectID.AID_Centaur:
            case EFObjectID.PRAY_Centaur:
                return L.SN_CENTAUR;

            case EFObjectID.HID_Centurion:
                return L.HM_Centurion;

            case EFObjectID.AID_Harpy:
                return L.SN_HARPY;

            case EFObjectID.HID_Athena:
                return L.HM_Athena;

            case EFObjectID.HID_Panda:
                return L.HM_Panda;

            case EFObjectID.HID_Aphrodite:
                return L.HM_Aphrodite;

            case EFObjectID.HID_Spartacus:
                return L.HM_Spartacus;

            case EFObjectID.HID_Artemis:
                return L.HM_Artemis;

            case EFObjectID.TID_Trapper:
                return L.BN_Trapper;

            case EFObjectID.TID_Bomb:
                return L.BN_Bomb;

            case EFObjectID.TID_BigBomb:
                return L.BN_BigBomb;

            case EFObjectID.TID_GoldenBomb:
                return L.BN_GoldenBomb;

            case EFObjectID.TID_FireworkBomb:
                return L.BN_FireWorkBomb;

            case EFObjectID.TID_GFireworkBomb:
                return L.BN_GFireWorkBomb;

            case EFObjectID.BID_IceTower:
                return L.BN_IceTower;

            case EFObjectID.TMID_Meteor:
                return L.INTRO_TMID_Meteor;

            case EFObjectID.TMID_Frozen:
                return L.INTRO_TMID_Frozen;

            case EFObjectID.TMID_Rage:
                return L.INTRO_TMID_Rage;

            case EFObjectID.TMID_Tornado:
                return L.INTRO_TMID_Tornado;

            default:
                return L.IRT_NONE;
        }
    }

    //convert shop catelog to string
    public static string ConvertShopCatalog(string catalog)
    {
        // Keys must match exactly, including case; a null or unknown catalog falls to the empty
        // string without throwing.
        switch (catalog)
        {
            case "Shop":
                return L.IST_SHOP;

            case "Treasure":
                return L.IST_TREASURE;

            case "Resources":
                return L.IST_RESOURCES;

            case "Shield":
                return L.IST_SHIELD;

            case "Army":
                return L.IST_ARMY;

            case "Defenses":
                return L.IST_DEFENSES;

            case "Decorations":
                return L.IST_DECORATIONS;

            case "Market":
                return L.IST_MARKET;

            case "Exchange":
                return L.IST_EXCHANGE;

            case "ExchangeMedal":
                return L.IST_EXCHANGEMedal;
        }

        return string.Empty;
    }

    public static string ConvertRank2RankBackground(int rank)
    {
        // Ranks 1 to 3 get gold, silver and copper backgrounds; every other value, including 0 and
        // negatives, gets gray.
        switch (rank)
        {
            case 1:
                return "BgRankGolden";

            case 2:
                return "BgRankSilver";

            case 3:
                return "BgRankCopper";

            default:
                return "BgRankGray";
        }
    }

    //convert player authority to string
    public static string ConvertJob(int job)
    {
        // job is the integer form of EmpireJob; values outside the five listed give an empty
        // string.
        switch (job)
        {
            case (int)EmpireJob.Member:
                return L.IET_JOB_MEMBER;

            case (int)EmpireJob.Elder:
                return L.IET_JOB_ELDER;

            case (int)EmpireJob.Praetor:
                return L.IET_JOB_PRAETOR;

            case (int)EmpireJob.Caesar:
                return L.IET_JOB_CAESAR;

            case (int)EmpireJob.Goddess:
                return L.IET_JOB_GODDESS;
        }

        return string.Empty;
    }

    public static int GetJoinEmpireRequirementCount()
    {
        // Number of options, with indexes 0..6, that ConvertJoinEmpireRequirement and its inverse
        // map.
        return 7;
    }

    /// <summary>
    /// 将 join empire 选项转换为具体的值
    /// </summary>
    public static int ConvertJoinEmpireRequirement(int selectedId)
    {
        // Maps an option index to the stored value: 1→-2 (invite only), 2..5→thresholds 800, 1000,
        // 1500, 2200, 6→-3 (closed). Index 0 and any other index give -1, which
        // ConvertJoinEmpireRequirementText shows as open to anyone.
        switch (selectedId)
        {
            case 1:
                return -2;

            case 2:
                return 800;

            case 3:
                return 1000;

            case 4:
                return 1500;

            case 5:
                return 2200;

            case 6:
                return -3;
        }

        return -1;
    }

    /// <summary>
    /// 将 join empire 选项转换为具体的值
    /// </summary>
    public static int ConvertJoinEmpireRequirementInv(int joinReq)
    {
        // Reverses ConvertJoinEmpireRequirement; for example 1500→4→1500. A value not in the
        // table, such as 900, maps to option 0.
        switch (joinReq)
        {
            case -1:
                return 0;

            case -2:
                return 1;

            case 800:
                return 2;

            case 1000:
                return 3;

            case 1500:
                return 4;

            case 2200:
                return 5;

            case -3:
                return 6;
        }

        return 0;
    }

    /// <summary>
    /// 将 join empire 值转换为可读文本
    /// </summary>
    public static string ConvertJoinEmpireRequirementText(int joinReq)
    {
        switch (joinReq)
        {
            case -1:
                return L.IET_REQ_ANYONE;

            case -2:
                return L.IET_REQ_INVITE;

            case -3:
                return L.IET_REQ_CLOSED;
        }

        // Other positive values become a formatted threshold text; 0 and negatives other than
        // -1..-3 read as closed.
        return joinReq > 0 ? string.Format(L.IET_REQ_EPN, joinReq) : L.IET_REQ_CLOSED;
    }

    //tool for setting color with border
    public static void SetLabelColor(UILabel label, Color textColor, Color strokeColor)
    {
        label.color = textColor;
        // Each stroke channel is floored to two decimals and capped at 0.99. Channel pairs are
        // then packed as first + second/100: red and green into grayScale, blue and alpha into
        // brightness. The second term stays below 0.01, so it never overlaps the first channel's
        // two digits. Example: stroke (0.5, 0.257, 1, 1) gives 0.5, 0.25, 0.99, 0.99, so grayScale
        // 0.5025 and brightness 0.9999.
        float[] data = new float[4];
        for (int i = 0; i != 4; ++i)
        {
            float c = strokeColor[i];
            if (c >= 1)
            {
                data[i] = 0.99f;
            }
            else
            {
                data[i] = Mathf.FloorToInt(c * 100) / 100f;
            }
        }

        label.grayScale = data[0] + data[1] / 100f;
        label.brightness = data[2] + data[3] / 100f;
    }

    //tool for setting color with border
    public static void SetLabelColor(UILabelEx label, Color textColor, Color strokeColor)
    {
        label.color = textColor;

        // Same packing as the UILabel overload.
        float[] data = new float[4];
        for (int i = 0; i != 4; ++i)
        {
            float c = strokeColor[i];
            if (c >= 1)
            {
                data[i] = 0.99f;
            }
            else
            {
                data[i] = Mathf.FloorToInt(c * 100) / 100f;
            }
        }

        label.grayScale = data[0] + data[1] / 100f;
        label.brightness = data[2] + data[3] / 100f;
    }

    public static void SetLabelColor(UILabel label, Color textColor)
    {
        Color strokeColor = textColor;
        // The default stroke is the text colour at half brightness with the same alpha: (1, 0.6,
        // 0.2, 1) gives (0.5, 0.3, 0.1, 1).
        for (int i = 0; i != 3; ++i)
        {
            strokeColor[i] *= 0.5f;
        }

        SetLabelColor(label, textColor, strokeColor);
    }

    public static void SetLabelColor(UILabelEx label, Color textColor)
    {
        Color strokeColor = textColor;
        for (int i = 0; i != 3; ++i)
        {
            strokeColor[i] *= 0.5f;
        }

        SetLabelColor(label, textColor, strokeColor);
    }

    /// <summary>
    /// 获取建筑图标
    /// </summary>
    public static GameObject CreateBuildingUI(EFObjectID id, Transform parent, Vector3 pos, Vector3 scale)
    {
        // Loads "NGUIBuildings/NGUI_" plus the enum member name and returns null when no such
        // prefab exists. Unlike CreateInstance, this keeps Unity's default clone name.
        Object obj = Resources.Load("NGUIBuildings/NGUI_" + id.ToString(), typeof(GameObject));
        if (obj != null)
        {
            GameObject go = (GameObject)GameObject.Instantiate(obj);
            Transform trans = go.transform;
            trans.parent = parent;
            trans.localPosition = pos;
            trans.localScale = scale;

            return go;
        }
        return null;
    }

    /// <summary>
    /// 
    /// 为（部分）建筑设置拖动面板，使之能够响应 UIDraggablePanel 的事件
    /// 
    /// </summary>
    public static void SetDraggablePanel(this GameObject root, UIDraggablePanel dp)
    {
        // Reuses an existing UIDragPanelContents on the root object only, not on its children, and
        // adds one otherwise.
        UIDragPanelContents ctx = root.GetComponent<UIDragPanelContents>();
        if (ctx == null)
        {
            ctx = root.AddComponent<UIDragPanelContents>();
        }
        ctx.draggablePanel = dp;
    }

    public static void SetDraggablePanel(this Component root, UIDraggablePanel dp)
    {
        // Same as the GameObject overload, with the component added to the component's own
        // GameObject.
        UIDragPanelContents ctx = root.GetComponent<UIDragPanelContents>();
        if (ctx == null)
        {
            ctx = root.gameObject.AddComponent<UIDragPanelContents>();
        }
        ctx.draggablePanel = dp;
    }

    public static void ShowPrivateMessageDialog(DialogUI.deResultSubmit handler)
    {
        // Opens the shared input dialog for a private message; handler receives the dialog's
        // result.
        EFGlobal.instance.dialogUI.InitInput(handler, L.CT_Private, string.Empty, L.PM_SEND, L.PM_CANCEL, true, 50);
    }

    //发送私信通用函数
    public static bool FilterAndSendPrivateMessage(string id, string name, string text)
    {
        // Only space characters are removed, so text made only of other whitespace still passes.
        // Text that is empty after removal sends nothing and returns false.
        string alter = text.Replace(" ", string.Empty);

        if (alter == string.Empty)
        {
            return false;
        }

        EFGlobal global = EFGlobal.instance;

        // When banned words are found, the filtered text is built from the space-stripped copy, so
        // it is sent without spaces. Otherwise the original text is sent unchanged.
        if (global.FindBanString(alter) != string.Empty)
        {
            text = global.CheckBanString(alter);
        }

        XCSocketMessageCenter.instance.SendPChatMessage(id, name, text);
        return true;
    }

    public static bool SendGift(string id, string name)
    {
        PlayerData data = XCPlayerManager.Me;
        // Two gates come before the gift window: at least 1000 achievement points and a town
        // center of level 5 or more. Each failure shows its own tip and returns false.
        if (data.GetAcheivePoint() < 1000)
        {
            EFGlobal.instance.popupTips.PushTip(L.CT_SendGiftAPWarn);
            return false;
        }

        if (EFCamera.instance.activeSceneManager.townCenter.level < 5)
        {
            EFGlobal.instance.popupTips.PushTip(L.CT_SendGiftHomeWarn);
            return false;
        }

        SendGiftUI.instance.Init(id, name);
        return true;
    }
}
