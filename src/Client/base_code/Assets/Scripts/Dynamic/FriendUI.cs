/*
 * Fills the top panel of another player's base view with the opponent's name, level, achievement
 * points, guild and logo, and handles leaving that view. Init reads
 * XCPlayerManager.instance.Opponent, so that opponent must be set before Init is called. The
 * return click starts a cloud fade, and the switch back to building happens only once the fade
 * ends.
 */
using UnityEngine;

public class FriendUI : MonoBehaviour
{

    #region 玩家信息
    /// 界面上上部显示的信息
    public UILabel NameTxt;
    public UILabel LevelTxt;
    public UILabel ReputePointTxt;
    public GameObject ViewHero;
    public HeroVisitInfoUI ViewHeroUI;
    public GameObject EmpireInfo;
    public UILabel EmpireName;
    public UISprite EmpireBanner;
    public UISprite Logo;
    #endregion

    #region 生命周期
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    #endregion

    public void Init()
    {
        float exp = 0.0f;
        PlayerData player = XCPlayerManager.instance.Opponent;
        NameTxt.text = player.GetNickName();
        exp = player.GetExp();
        float nextExp;
        // The level is derived from experience truncated to int, and the next-level amount
        // returned through nextExp is not used here.
        LevelTxt.text = EFUtility.PlayerExp2Level((int)exp, out nextExp).ToString();
        ReputePointTxt.text = player.GetAcheivePoint().ToString();
        // The view-hero button is shown only when ViewHeroUI reports that a hero is ready.
        if (ViewHeroUI.HasHeroReady())
        {
            ViewHero.SetActive(true);
        }
        else
        {
            ViewHero.SetActive(false);
        }

        if (player.GuildInfo.HasGuild)
        {
            EmpireInfo.gameObject.SetActive(true);
            EmpireName.text = player.GuildInfo.GuildName;
            // The banner sprite name is "ES" followed by the banner id, so banner id 3 selects
            // sprite "ES3".
            EmpireBanner.spriteName = "ES" + player.GuildInfo.BannerId;
        }
        else
        {
            EmpireInfo.gameObject.SetActive(false);
        }

        LogoData.Instance.SetLogoDataIcon(Logo, player.CurLogo);
    }

    void OnClickFriendReturn()
    {
        CloudFadeUI.instance.FadeIn();
        // CloudFadeInEnd is registered as the fade-end callback, so FriendToBuild runs only after
        // the fade-in has played.
        CloudFadeUI.instance.animEndDelegate = CloudFadeInEnd;
    }

    void CloudFadeInEnd()
    {
        BrareVioManager.instance.FriendToBuild();
    }

    void OnClickViewHero()
    {
        ViewHeroUI.Init();
    }
}
