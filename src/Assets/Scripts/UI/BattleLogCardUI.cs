/*
 * Fills one battle-report card from a replay record and handles its buttons. Init reads the
 * opponent, loot, age, army, stars and battle type to set labels and soldier cards and to decide
 * whether replay, revenge and share are offered. Only mBattleId and the receiving panel are kept,
 * so every click handler looks the record up again in the replay manager, and a record missing
 * there makes replay, revenge and the opponent popup do nothing. Replay and revenge may go through
 * a confirmation dialog whose callback checks again before acting.
 */
using UnityEngine;

public class BattleLogCardUI : InboxCardUI
{
    public UISprite m_LogoIcon;
    public UILabelEx m_EnemyName;
    public UILabel m_EnemyEmpireName;
    public UISprite m_EnemyEmpireBanner;

    public UILabel m_EnemyGotGold;
    public UILabel m_EnemyGotFood;
    public Transform m_MenuIcon;
    public UILabel m_EnemyEP;
    public UISprite m_BtnShare;

    public UILabel m_BattleTimeAgo;
    public SoldierCard_Camp m_SoldierCardPrefab;
    public Transform m_SoldierCardGrid;
    public UISprite m_BattleResultBackground;
    public UILabel m_BattleResult;

    public UILabel m_DestroyPercent;
    public GameObject[] m_Stars;

    public UILabel m_EPDelta;
    public GameObject m_BtnReplay;
    public GameObject m_CannotReplay;
    public GameObject m_BtnRevenge;
    public UILabel m_CannotRevenge;

    EmpireAndRankUI mMessageReceiver;
    string mBattleId;

    public void Init(EmpireAndRankUI root, ValvaTix.Replay.Record data)
    {
        mMessageReceiver = root;
        mBattleId = data.Id;

        var enemy = data.Opponent;

        LogoData.SetLogoDataIcon(m_LogoIcon, enemy.Head, 50);
        m_EnemyName.text = enemy.Name;

        if (enemy.HasUnion)
        {
            m_EnemyEmpireName.text = enemy.Union.Name;
            m_EnemyEmpireBanner.gameObject.SetActive(true);
            Utility.SetSpriteNameMaxSize(m_EnemyEmpireBanner, "ES" + enemy.Union.Banner);
        }
        else
        {
            m_EnemyEmpireName.text = string.Empty;
            m_EnemyEmpireBanner.gameObject.SetActive(false);
        }

        var pos = m_MenuIcon.localPosition;
        var nameTF = m_EnemyName.cachedTransform;
        // Places the menu icon 20 units to the right of the end of the rendered enemy name,
        // whatever its length.
        pos.x = nameTF.localPosition.x + nameTF.localScale.x * m_EnemyName.relativeSize.x + 20;
        m_MenuIcon.localPosition = pos;

        m_EnemyEP.text = enemy.AP.ToString();
        m_EnemyGotGold.text = data.Gold.ToString();
        m_EnemyGotFood.text = data.Food.ToString();

        // Age of the battle as server time minus record time; it is used again below for the
        // replay cutoff.
        int timeDs = (int)(EFGlobal.ServerTimeStamp - data.Time);
        m_BattleTimeAgo.text = string.Format(COCLocalization.L.IET_BATTLETIMEAGO, EFUtility.ConvertToString(timeDs));

        // Any class other than Attack is shown from the defender's side.
        bool isDefence = data.Class != ValvaTix.Replay.ResultClass.Attack;

        // At most 14 army cards are shown; the castle card below takes a slot only when fewer than
        // 14 are shown.
        var II = Mathf.Min(14, data.Army.Length);

        var avatarPreData = EFUtility.GetAvatarPredefinedData();
        var templePreData = EFUtility.GetTemplePreData();

        for (int i = 0; i != II; ++i)
        {
            var unit = data.Army[i];
            var id = unit.ID;

            // Ids strictly between the hero bounds get a hero icon with no count or level, ids
            // strictly between the temple bounds use temple data, and every other id is looked up
            // as an avatar.
            if (id > EFObjectID.HID_Start && id < EFObjectID.HID_Last)
            {
                CreateCard(EFUtility.GetHeroIconName(id), 0, 0);
                continue;
            }

            if (id > EFObjectID.TID_Start && id < EFObjectID.TID_Last)
            {
                CreateCard(templePreData.GetData(id).iconName, unit.Count, unit.Level);
                continue;
            }

            CreateCard(avatarPreData.GetData(id).iconName, unit.Count, unit.Level);
        }

        if (II < 14 && data.Castle)
        {
            // When defending, the castle shows the enemy union's banner, or banner 0 if the enemy
            // has no union; when attacking, it shows the local player's guild banner.
            CreateCard("ES" + (isDefence ? (enemy.HasUnion ? enemy.Union.Banner : 0) : XCPlayerManager.Me.GuildInfo.BannerId));
        }

        m_SoldierCardGrid.GetComponent<UIGrid>().repositionNow = true;

        // isSuccess means the defender held: zero stars, or exactly one star in a Challenge
        // battle. For example, an attack with 2 stars shows the attack-win text.
        bool isSuccess = (0 == data.Star);
        if (ValvaTix.Replay.BattleType.Challenge == data.Type && 1 == data.Star)
        {
            isSuccess = true;
        }

        m_BattleResult.text = isSuccess ? (isDefence ? COCLocalization.L.IET_DEFENSERESULTWIN : COCLocalization.L.IET_ATTACKRESULTDEFEAT) : (isDefence ? COCLocalization.L.IET_DEFENSERESULTDEFEAT : COCLocalization.L.IET_ATTACKRESULTWIN);
        // Light gray when the viewer's side won (success while defending, or failure while
        // attacking), and a reddish tint otherwise.
        m_BattleResultBackground.color = (isSuccess == isDefence) ? new Color(0.94f, 0.94f, 0.94f) : new Color(0.94f, 0.86f, 0.86f);

        m_DestroyPercent.text = data.Destroy + "%";

        int starCount = data.Star;

        // The post-decrement lights the first Star entries; e.g. Star 2 with three star objects
        // shows two.
        foreach (var iter in m_Stars)
        {
            iter.SetActive(starCount-- > 0);
        }

        m_EPDelta.text = enemy.APChange.ToString();

        // Replay is offered only for battles less than 14*24*60*60 = 1,209,600 seconds old, which
        // is fourteen days.
        bool canReplay = timeDs < 14 * 24 * 60 * 60;
        m_BtnReplay.SetActive(canReplay);     
        m_CannotReplay.SetActive(!canReplay);
        
        // Own attacks never offer revenge; the label names the battle type, or is hidden for any
        // other type.
        if (!isDefence)
        {
            m_BtnRevenge.SetActive(false);
            switch (data.Type)
            {
                case ValvaTix.Replay.BattleType.Revenged:
                    m_CannotRevenge.text = COCLocalization.L.IET_Revenged;
                    break;

                case ValvaTix.Replay.BattleType.Citywar:
                    m_CannotRevenge.text = COCLocalization.L.IBT_CITYWAR;
                    break;

                case ValvaTix.Replay.BattleType.Challenge:
                    m_CannotRevenge.text = COCLocalization.L.IET_Challenge;
                    break;

                case ValvaTix.Replay.BattleType.Friend:
                    m_CannotRevenge.text = COCLocalization.L.IET_TryBattle;
                    break;
                default:
                    m_CannotRevenge.gameObject.SetActive(false);
                    break;
            }
        }
        else if (data.Type == ValvaTix.Replay.BattleType.Match || data.Type == 0)
        {
            // Defences of type Match or type 0 are the only case that shows the revenge button.
            m_BtnRevenge.SetActive(true);
            m_CannotRevenge.gameObject.SetActive(false);
        }
        else
        {
            // Other defences show a reason in place of the button, with the generic cannot-revenge
            // text for types not listed.
            switch (data.Type)
            {
                case ValvaTix.Replay.BattleType.Revenged:
                    m_CannotRevenge.text = COCLocalization.L.IET_Revenged;
                    break;

                case ValvaTix.Replay.BattleType.Citywar:
                    m_CannotRevenge.text = COCLocalization.L.IBT_CITYWAR;
                    break;

                case ValvaTix.Replay.BattleType.Challenge:
                    m_CannotRevenge.text = COCLocalization.L.IET_Challenge;
                    break;

                case ValvaTix.Replay.BattleType.Friend:
                    m_CannotRevenge.text = COCLocalization.L.IET_TryBattle;
                    break;
                default:
                    m_CannotRevenge.text = COCLocalization.L.IET_CANNOT_REVENGE;
                    break;
            }
            
            m_BtnRevenge.SetActive(false);
            m_CannotRevenge.gameObject.SetActive(true);
        }

        // 没有socket和旧版本的战报，禁止分享
        SetShareButtonEnable(XCSocketMessageCenter.instance.mStatus == XCSocketMessageCenter.SK_STATUS.normal && mBattleId.Length == 16);

        // Lets the card scroll with the draggable panel two levels up.
        GetComponent<UIDragPanelContents>().draggablePanel = transform.parent.parent.GetComponent<UIDraggablePanel>();
    }

    bool IsReplayCompatible
    {
        get
        {
            // Compatible only when the stored record exists and its version equals the current
            // Config.Version converted by ToIntVersion.
            var record = ValvaTix.Replay.Manager.GetRecord(mBattleId);
            return record != null && record.Version == ValvaTix.Replay.Record.ToIntVersion(Config.Version);
        }
    }


    void OnReplayClick()
    {
        if (IsReplayCompatible)
        {
            GoReplayHandle(true);
        }
        else
        {
            // For an incompatible or missing record the player is asked first, and GoReplayHandle
            // fades in only on confirmation.
            EFGlobal.instance.dialogUI.InitComplex(GoReplayHandle, COCLocalization.L.MSG_CannotReplayTips);
        }
    }

    void GoReplayHandle(bool ret)
    {
        if (ret)
        {
            CloudFadeUI.FadeIn(CloudFadeInEnd);
        }
    }

    void CloudFadeInEnd()
    {
        var record = ValvaTix.Replay.Manager.GetRecord(mBattleId);
        // After the fade, replay starts only if the record holds detail data: the battle id is
        // stored for the replay and the panel is asked to close. Otherwise the fade is reversed.
        if (record != null && record.IsDetail)
        {
            XCPlayerManager.instance.battleData.BattleID = mBattleId;
            BrareVioManager.instance.BuildToReplay();
            mMessageReceiver.SendMessage("OnCloseClick", SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            CloudFadeUI.instance.FadeOut();
        }
    }

    void OnRevengeClick()
    {
        var record = ValvaTix.Replay.Manager.GetRecord(mBattleId);
        if (record == null) return;

        // Revenge needs a record whose Class is 0; OnClickRevenageContinue repeats this test
        // because it may run later from a dialog.
        if (record.Class != 0) return;

        if (!EFCamera.instance.buildSceneManager.HasArmy)
        {
            PopupTips.Push(COCLocalization.L.SCM_NOARMY);
        }
        else if (XCPlayerManager.instance.Player.GetShieldTime() > EFGlobal.ServerTimeStamp)
        {
            // An active shield, ending after the server's current time, makes the player confirm
            // losing it first; with no army only a tip is shown.
            EFGlobal.instance.dialogUI.InitComplex(OnClickRevenageContinue, COCLocalization.L.GetString("WM_LOSTSHIELD"), COCLocalization.L.GetString("WM_SHIELDACTIVE"));
        }
        else
        {
            OnClickRevenageContinue(true);
        }
    }

    void OnClickRevenageContinue(bool ret)
    {
        if (!ret) return;

        var record = ValvaTix.Replay.Manager.GetRecord(mBattleId);
        if (record != null && record.Class == 0)
        { 
            // The opponent ID is converted with GUID_BA2S(…, 32) and passed along with the battle
            // id.
            EFGameManager.instance.AttackPlayerWithID(ValvaTix.Replay.Manager.GUID_BA2S(record.Opponent.ID, 32), mBattleId);
        }
    }

    void OnClick()
    {        
        var record = ValvaTix.Replay.Manager.GetRecord(mBattleId);
        if (record != null)
        {
            // Stores the card position for the popup before asking the panel to show the opponent.
            EmpirePopupUI.sClickPosition = transform.position;
            mMessageReceiver.SendMessage("OnShowPopup", record.Opponent);
        }
    }

    void OnDrag()
    {
        mMessageReceiver.SendMessage("HidePopup", SendMessageOptions.DontRequireReceiver);
    }

    void OnShareClick()
    {
        // The same two checks that grey out the share button, reported here as tips; when both
        // pass, the panel's share UI gets the battle id.
        if (mBattleId.Length != 16)
        {
            PopupTips.Push(COCLocalization.L.MSG_ReplayVersionNotCamp);
            return;
        }

        if (XCSocketMessageCenter.instance.mStatus != XCSocketMessageCenter.SK_STATUS.normal)
        {
            PopupTips.Push(COCLocalization.L.CT_NoSocket);
            return;
        }

        mMessageReceiver.shareLogUI.Init(mBattleId);
    }

    void SetShareButtonEnable(bool enable)
    {
        if (enable)
        {
            // Only changes the button's look; OnShareClick runs its own checks.
            m_BtnShare.spriteName = "V2-ProgressBlue";
            m_BtnShare.color = Color.white;
        }
        else
        {
            m_BtnShare.spriteName = "V2-ProgressGray";
            m_BtnShare.color = new Color(0.66f, 0.66f, 0.66f);
        }
    }

    void CreateCard(string icon, int count = 0, int level = 0)
    {
        // Instantiates a soldier card under the grid; Init repositions the grid once after all
        // cards are added.
        CocUIUtility.CreateInstance(m_SoldierCardPrefab, m_SoldierCardGrid).Init(count, level, icon);
    }
}
