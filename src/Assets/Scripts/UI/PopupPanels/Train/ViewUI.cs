/*
 * Army overview panel that rebuilds its troop, spell, hero and castle card grids from player and
 * building data every time it is enabled, with a capacity caption for each group. The same enable
 * step binds the panel to the empire castle and sets up a three-state request-troops button (Full,
 * InInterval, Request). Update counts down the request interval and unlocks the button when it
 * expires. The click handler reads that state before sending a request and restarting the
 * countdown.
 */
using UnityEngine;

public class ViewUI : MonoBehaviour
{
    public UIGrid troopCardRoot;
    public UIGrid heroCardRoot;
    public UIGrid spellCardRoot;
    public UIGrid castleCardRoot;
    public UILabelEx lblTroop;
    public UILabelEx lblHero;
    public UILabelEx lblSpell;
    public UILabelEx lblCastle;
    public UILabel txtGem;
    public SoldierCard_View cardPrefab;
    public SoldierCard_ViewHero heroPrefab;

    private void OnEnable()
    {
        // OnEnable runs every time the panel is shown, so each grid is passed to ClearChildren
        // before new cards are added to it.
        Utility.ClearChildren(troopCardRoot.transform);
        Utility.ClearChildren(heroCardRoot.transform);
        Utility.ClearChildren(spellCardRoot.transform);
        Utility.ClearChildren(castleCardRoot.transform);

        foreach (ArmyData avatarData in XCPlayerManager.instance.mArmyData.storageList)
        {
            var card = CocUIUtility.CreateInstance<SoldierCard_View>(this.cardPrefab, this.troopCardRoot.transform);
            card.Init((EFObjectID)avatarData.avatar_id, avatarData.num, (int)avatarData.level, SoldierCard_View.CardType.Solider);
        }
        Training train = EFGameManager.instance.armyTrain;
        lblTroop.text = string.Format(COCLocalization.L.IET_ArmyViewTroops, train.GetCurStorageCapacity(), train.GetMaxStorageCapacity());
        troopCardRoot.Reposition();

        foreach (ArmyData avatarData in XCPlayerManager.instance.mMagicData.storageList)
        {
            var card = CocUIUtility.CreateInstance<SoldierCard_View>(this.cardPrefab, spellCardRoot.transform);
            card.Init((EFObjectID)avatarData.avatar_id, avatarData.num, (int)avatarData.level, SoldierCard_View.CardType.Spell);
        }
        train = EFGameManager.instance.magicTrain;
        lblSpell.text = string.Format(COCLocalization.L.IET_ArmyViewSpells, train.GetCurStorageCapacity(), train.GetMaxStorageCapacity());
        spellCardRoot.Reposition();

        // Only heroes with a nonzero slotAttackIndex get a card and are counted, so the caption
        // reads e.g. 2/3 when two of three attack slots are filled.
        int heroCount = 0;
        foreach (HeroData heroData in XCPlayerManager.instance.Player.heroDict.Values)                                                            
        {
            if (heroData.slotAttackIndex != 0)
            {
                var card = CocUIUtility.CreateInstance<SoldierCard_ViewHero>(heroPrefab, heroCardRoot.transform);
                card.Init((EFObjectID)heroData.objectID, (int)heroData.level);
                heroCount++;
            }
        }
        if (EFCamera.instance.buildSceneManager.shrine != null)
        {
            int heroSlotCount = EFCamera.instance.buildSceneManager.shrine.GetHeroAttackCount();
            lblHero.text = string.Format(COCLocalization.L.IET_ArmyViewHeroes, heroCount, heroSlotCount);
        }
        else
        {
            // Without a shrine in the build scene the slot count is unavailable, so the caption
            // shows 0/0 even if heroes were counted above.
            lblHero.text = string.Format(COCLocalization.L.IET_ArmyViewHeroes, 0, 0);
        }
        heroCardRoot.Reposition();

        // mCastle must be assigned before InitRequestArmy, which reads it and registers the
        // full-castle handler on it.
        mCastle = EFCamera.instance.buildSceneManager.empireCastle;
        InitRequestArmy();
        var militaryList = mCastle.militaryList;
        for (int i = 0; i < militaryList.Count; i++)
        {
            var data = militaryList[i];
            var card = CocUIUtility.CreateInstance<SoldierCard_View>(cardPrefab, castleCardRoot.transform);

            card.Init((EFObjectID)data.avatar_id, data.num, (int)data.level, SoldierCard_View.CardType.Castle);
        }

        lblCastle.text = string.Format(COCLocalization.L.IET_ArmyViewCastal, EFCamera.instance.buildSceneManager.empireCastle.curHoursed, EFCamera.instance.buildSceneManager.empireCastle.housingSpace);

        castleCardRoot.Reposition();
    }

    /// <summary>
    /// Full and InInterval only show a tip. A request is sent only in the Request state and with a
    /// castle present. It then stamps lastRequestTime with the server time and switches to
    /// InInterval, so the countdown starts from the full requestInterval.
    /// </summary>
    private void OnRequestArmyClick()
    {
        if (mState == BORequestArmy.State.Full)
        {
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.SCM_CASTLEFULL);
            return;
        }
        if (mState == BORequestArmy.State.InInterval)
        {
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.SCM_WAITFORDONATE);
            return;
        }
        if (mCastle != null)
        {
            EFGlobal.instance.RequestArmy(mCastle.curHoursed, mCastle.housingSpace);
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.SCM_TROOPREQUEST);
            mCastle.lastRequestTime = (int)EFGlobal.ServerTimeStamp;
            NextRequest();
            mCastle.ClearHint();
        }
    }

    /// <summary>
    /// This checks the shrine on activeSceneManager, unlike OnEnable, which reads
    /// buildSceneManager. Without a shrine it closes the army UI and opens the build UI's bag
    /// instead of the hero UI.
    /// </summary>
    private void OnHeroConfigClick()
    {
        if (EFCamera.instance.activeSceneManager.shrine != null)
        {
            HeroUI.Init(EFObjectID.ID_None);
        }
        else
        {
            ArmyUI.instance.OnCloseClick();
            BrareVioManager.instance.buildUI.OnBagClick();
        }
    }

    private void OnTriConfigClick()
    {
        PvPArrangeUI.instance.Show(false);
    }

    private EmpireCastle mCastle;
    private BORequestArmy.State mState;
    public UILabelEx lblInfo;
    public UILabelEx lblNext;
    public UILabelEx lblTime;
    public UISprite btnBG;
	
	
	/// <summary>
	/// Runs after OnEnable has set mCastle. The gem label is refreshed every frame, whatever the
	/// state.
	/// </summary>
	void Update ()
    {
        if (mState == BORequestArmy.State.InInterval)
        {
            // Seconds left. E.g. interval 600, last request at 1000, now 1450 gives 150. At 1600
            // or later t is at most 0 and the button unlocks.
            int t = mCastle.requestInterval - ((int)EFGlobal.ServerTimeStamp - mCastle.lastRequestTime);
            lblTime.text = EFUtility.ConvertToString(t);
            if (t <= 0)
            {
                CanRequest();
            }
        }
        txtGem.text = XCPlayerManager.instance.Player.GetGem().ToString(); 
	}

    /// <summary>
    /// Chooses the initial state. Full takes precedence, then an unexpired interval, otherwise
    /// requesting is allowed.
    /// </summary>
    public void InitRequestArmy()
    {
        // Assigned only when no handler is set, so enabling the panel again does not replace an
        // existing one.
        if (mCastle.castleFullEventHandler == null)
        {
            mCastle.castleFullEventHandler = new EmpireCastle.CastleFullEventHandler(CastleFullEventHandler);
        }

        if (mCastle.fullHoused)
        {
            CastleFull();
        }
        else
        {
            if (((int)EFGlobal.ServerTimeStamp - mCastle.lastRequestTime) < mCastle.requestInterval)
            {
                NextRequest();
            }
            else
            {
                CanRequest();
            }
        }
    }

    /// <summary>
    /// Shows the "next request" caption and timer, hides the info label and greys the button. The
    /// timer text itself is filled in by Update.
    /// </summary>
    private void NextRequest()
    {
        lblInfo.gameObject.SetActive(false);
        lblNext.gameObject.SetActive(true);
        lblTime.gameObject.SetActive(true);
        lblNext.localizationId = "PM_NEXTREQUEST";
        mState = BORequestArmy.State.InInterval;

        btnBG.grayScale = 1;
    }

    /// <summary>
    /// Greys the button and shows the castle-full message. OnRequestArmyClick then answers clicks
    /// with a tip.
    /// </summary>
    private void CastleFull()
    {
        lblInfo.gameObject.SetActive(true);
        lblNext.gameObject.SetActive(false);
        lblTime.gameObject.SetActive(false);
        lblInfo.localizationId = "PM_CASTLEFULL";
        mState = BORequestArmy.State.Full;

        btnBG.grayScale = 1;
    }

    /// <summary>
    /// The only state that leaves the button in colour (grayScale 0).
    /// </summary>
    private void CanRequest()
    {
        lblInfo.gameObject.SetActive(true);
        lblNext.gameObject.SetActive(false);
        lblTime.gameObject.SetActive(false);
        lblInfo.localizationId = "PM_REQUESTARMY";
        mState = BORequestArmy.State.Request;

        btnBG.grayScale = 0;
    }

    /// <summary>
    /// Registered on the castle in InitRequestArmy, letting the castle switch this panel to the
    /// Full state while it is open.
    /// </summary>
    private void CastleFullEventHandler()
    {
        CastleFull();
    }
}
