using UnityEngine;

/// <summary>
/// 设置界面（含礼品码）
/// </summary>
public class OptionUI : CocUIBase
{
    public GiftCodeUI mGiftCodeUI;

    private static OptionUI _instance = null;
    public static OptionUI instance
    {
        get
        {
            if (null == _instance)
            {
                if (TutWidgetReference.sInstance == null)
                {
                    return null;
                }
                _instance = CocUIUtility.CreateUI<OptionUI>();
            }
            return _instance;
        }
    }

    void OnDestroy()
    {
        _instance = null;
    }

    public void Display()
    {
        Open(true);
    }

    void OnCloseClick()
    {
        Close();
    }

    // 语言按钮以语言名命名（ConfigData.LanguageName），界面上的本地化文本随之切换
    void OnLanguageClick(GameObject button)
    {
        ConfigData config = XCSaveDataManager.instance.configData;
        config.language = (ConfigData.Language)System.Array.IndexOf(ConfigData.LanguageName, button.name);
        config.SaveFlags();
        COCLocalization.L.SetLanguage(button.name);
    }

    // 反馈界面常驻于全局UI，打开后提交反馈或查看答复
    void OnFeedBackClick()
    {
        Close();
        EFGlobal.instance.feedBack.SetActive(true);
    }

    // 登录 Game Center，把账号绑定到当前游戏
    void OnGameCenterClick()
    {
        Social.localUser.Authenticate(OnAuthenticated);
    }

    void OnAuthenticated(bool success)
    {
        if (success)
        {
            EFLoginManager.instance.OnClickSnsLoginOK(Social.localUser.id, (int)SiteId.GAME_CENTER);
        }
    }
}
