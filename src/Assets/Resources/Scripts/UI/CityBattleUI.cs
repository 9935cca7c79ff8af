/*
 * Runs the city battle overlay. InitCityBattleUI reads the city's tier data and battle HP from
 * XCPlayerManager, fills the HP bar and the defender's and attacker's names, levels and guild
 * badges, then starts the battle. During play, UpdateHPBar turns a damage percentage into
 * remaining defense, and LateUpdate refreshes the countdown. When time runs out or the player
 * confirms ending, OnCityBattleEnd ends the scene battle, hides this overlay and passes the stats
 * plus the current and starting HP fractions to CityResultUI.
 */
using UnityEngine;


public class CityBattleUI : BattleUI
{   
    public UISlider HPBar; 
    public UILabelEx cityName;
    public UILabelEx cityPercent;


    //========================================================================
    public UILabel txtOwnerName;
    public UILabel txtOwnerLevel;
    public GameObject OwnerGuildObject;
    public UILabel txtOwnerGuildName;
    public UISprite OwnerGuildFlag;

    public UILabel txtAttackName;
    public UILabel txtAttackLevel;
    public GameObject AttackGuildObject;
    public UILabel txtAttackGuildName;
    public UISprite AttackGuildFlag;

    //========================================================================
    public int CityHPMax;
    /// <summary>
    /// Defense at battle start. UpdateHPBar subtracts the loss from this value rather than from
    /// CityHPCur, so each call recomputes from the start instead of stacking on the previous
    /// result.
    /// </summary>
    public int CityHPOrg;
    public int CityHPCur;
    float mOrgPercent;
    CWorseFloat mCurPercent = 0.0f;

    public void InitCityBattleUI()
    {
        CWCityData wcity = XCPlayerManager.instance.CityBattleCityData;
        CityHPMax = wcity.mTierData.m_MaxDefense;
        CityHPCur = XCPlayerManager.instance.CityBattleHP;
        CityHPOrg = XCPlayerManager.instance.CityBattleHP;
        XCBattleSceneManager battleSceneManager = EFCamera.instance.activeSceneManager as XCBattleSceneManager;
        UpdateEnemyResource(battleSceneManager.canRobGoldCount, battleSceneManager.canRobFoodCount);
        UpdateHPBar(0.0f);

        cityName.text = string.Format(COCLocalization.L.IBT_CITY_HPBAR, wcity.TierName, wcity.Name);
        // Starting fraction, taken after the initial bar update; for example, 750 of 1000 gives
        // 0.75. The float cast avoids integer division, and CityResultUI animates from this value.
        mOrgPercent = (float)CityHPCur / CityHPMax;
        mCurPercent = mOrgPercent;
        if (XCPlayerManager.instance.Opponent != null)
        {
            txtOwnerName.text = XCPlayerManager.instance.Opponent.GetNickName();
            txtOwnerLevel.text = EFUtility.PlayerExp2Level(XCPlayerManager.instance.Opponent.GetExp()).ToString();
            if (XCPlayerManager.instance.Opponent.GuildInfo.HasGuild)
            {
                OwnerGuildObject.SetActive(true);
                txtOwnerGuildName.text = XCPlayerManager.instance.Opponent.GuildInfo.GuildName;
                OwnerGuildFlag.spriteName = "ES" + XCPlayerManager.instance.Opponent.GuildInfo.BannerId;
            }
            else
            {
                OwnerGuildObject.SetActive(false);
            }
        }
        if (XCPlayerManager.instance.Player != null)
        {
            txtAttackName.text = XCPlayerManager.instance.Player.GetNickName();
            txtAttackLevel.text = EFUtility.PlayerExp2Level(XCPlayerManager.instance.Player.GetExp()).ToString();
            if (XCPlayerManager.instance.Player.GuildInfo.HasGuild)
            {
                AttackGuildObject.SetActive(true);
                txtAttackGuildName.text = XCPlayerManager.instance.Player.GuildInfo.GuildName;
                AttackGuildFlag.spriteName = "ES" + XCPlayerManager.instance.Player.GuildInfo.BannerId;
            }
            else
            {
                AttackGuildObject.SetActive(false);
            }
        }
   

        m_BattleRemainPrefix.text = COCLocalization.L.IBT_BATTLEENDSIN + ":";
        InternalInit();
        EFGameManager.instance.BattleRealStart();
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    public void LateUpdate()
    {
        // Throttles the countdown refresh to m_UpdateInterval seconds of scaled time. Once the
        // countdown reaches zero the battle ends, and deactivating the object stops further
        // LateUpdate calls.
        float cur = Time.time;
        if (cur - mLastUpdateTime >= m_UpdateInterval)
        {
            mLastUpdateTime = cur;
            m_BattleRemainTimeText.text = EFUtility.ConvertToString((int)EFGameManager.instance.GetBattleCountDownTime());
            if (EFGameManager.instance.GetBattleCountDownTime() <= 0)
            {
                OnCityBattleEnd();
                return;
            }
        }
    }

    /// <summary>
    /// Dialog callback; only a confirmed answer ends the battle.
    /// </summary>
    public void OnConfirmCityBattleEnd(bool ret)
    {
        if (ret == true)
        {
            OnCityBattleEnd();
        }
    }

    public void OnCityBattleEnd()
    {
        // EndBattle runs before the used army and the damage, stars and plunder are read from the
        // scene manager. mCurPercent and mOrgPercent reach CityResultUI.Init as the final and
        // starting HP fractions.
        XCBattleSceneManager battleSceneManager = EFCamera.instance.activeSceneManager as XCBattleSceneManager;
        battleSceneManager.EndBattle();
        this.gameObject.SetActive(false);

        CityResultUI cityResultUI = CityResultUI.instance;

        SoldierCard_Camp[] listSoldiers = CollectUsedArmy(battleSceneManager.military);
        cityResultUI.Init(
            battleSceneManager.overallDamageRatio,
            battleSceneManager.star,
            battleSceneManager.goldPlundered,
            battleSceneManager.foodPlundered,
            listSoldiers,
            mCurPercent,
            mOrgPercent);

    }

    public void OnClickEnd()
    {
        EFGlobal.instance.dialogUI.InitComplex(OnConfirmCityBattleEnd, COCLocalization.L.IBT_ENDBATTLE_DC_MESSAGE, COCLocalization.L.IBT_ENDBATTLE_DC_TITLE);
    }

    public void UpdateHPBar(float damagePercent)
    {       
        // Example: CityHPOrg 800, CityHPMax 1000 and a defense loss of 350 give 450, a fraction of
        // 0.45, the label "45.00%" and the orange sprite. A negative fraction is raised to 0.
        CityHPCur = CityHPOrg - CityWarData.ConvertDamagePercent2DefenseLoss((float)damagePercent);
        HPBar.sliderValue = (float)CityHPCur / CityHPMax;
        if (HPBar.sliderValue < 0)
        {
            HPBar.sliderValue = 0;
        }

        // mCurPercent takes the clamped bar value, which is the value the result panel later
        // receives.
        mCurPercent = HPBar.sliderValue;

        cityPercent.text = string.Format("{0:F2}%", (float)mCurPercent * 100);

        // Sprite thresholds: below 0.3 is brown, below 0.5 is orange, and anything else is blue.
        if (HPBar.sliderValue < 0.3f)
        {
            HPBar.foreground.gameObject.GetComponent<UISprite>().spriteName = "V2-ProgressBrown";
        }
        else if (HPBar.sliderValue < 0.5f)
        {
            HPBar.foreground.gameObject.GetComponent<UISprite>().spriteName = "V2-ProgressOrage";
        }
        else
        {
            HPBar.foreground.gameObject.GetComponent<UISprite>().spriteName = "V2-ProgressBlue";
        }
    }
}
