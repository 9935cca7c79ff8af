/*
 * Drives the laboratory research window. Init builds one card per open avatar entry and per open
 * temple entry. A card is enabled when the player's highest idle building level reaches that
 * entry's requirement. Init then shows either the normal view or the progress of research that is
 * already running. GoTOInfoMenu stores the chosen id and swaps the card list for the detail panel,
 * and OnClickResearch starts research on that stored id. Closing destroys every card and hides the
 * window, so each opening needs a fresh Init call.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResearchUI : MonoBehaviour
{
    public GameObject contentRoot;
    public GameObject normalRoot;
    public GameObject isResearchRoot;

    public ResearchInfoUI infoRoot;

    public UILabelEx title;

    public UILabelEx totalTimePrefix;

    public UILabel totalTimeValue;

    public UILabel whatInResearch;

    public UILabel genNeed;

    public UISprite isResearchIcon;

    public UIGrid itemGrid;

    public ResearchItemCard itemCardPrefab;

    //data
    public Laboratory mLab;

    /// <summary>
    /// Init appends to this list without clearing it; OnCloseClick destroys these cards and empties
    /// the list.
    /// </summary>
    List<ResearchItemCard> mItemCardList = new List<ResearchItemCard>();
    /// <summary>
    /// Set by GoTOInfoMenu and read by OnClickResearch; holds its default value until an id has
    /// been chosen.
    /// </summary>
    private EFObjectID mResearchID;
    public void Init(Laboratory lab)
    {
        mLab = lab;
        Barracks barracks = XCLogicManager.instance.mArmyManager.GetHighestLevelBarrack();

        // With no barracks found, Init returns before any card is built or any view is toggled.
        if (barracks == null)
        {
            return;
        }

        infoRoot.gameObject.SetActive(false);
        contentRoot.SetActive(true);

        // Avatar cards are compared against the army data's highest idle level; the magic loop
        // below reuses this variable for the magic data's level.
        int barrackLevel = XCPlayerManager.instance.mArmyData.GetMaxIdleBuildingLevel();
        foreach (AvatarBasePredefinedData resObjData in EFUtility.GetAvatarPredefinedData().GetData().Values)
        {
            if (resObjData.isOpen)
            {
                ResearchItemCard itemCard = CocUIUtility.CreateInstance<ResearchItemCard>(itemCardPrefab, itemGrid.transform);

                if (barrackLevel >= resObjData.barrackLevel)
                {
                    // Enabled cards also receive the lab level; disabled cards receive only the
                    // id.
                    itemCard.Init(this, resObjData.id, mLab.level);
                }
                else
                {
                    itemCard.InitDisabled(this, resObjData.id);
                }
                
                itemCard.name = resObjData.id.ToString(); //name给客户端使用
                mItemCardList.Add(itemCard);
            }
        }

        barrackLevel = XCPlayerManager.instance.mMagicData.GetMaxIdleBuildingLevel();
        foreach (TemplePre resObjData in EFUtility.GetTemplePreData().GetDict().Values)
        {
            if (resObjData.isOpen)
            {
                ResearchItemCard itemCard = CocUIUtility.CreateInstance<ResearchItemCard>(itemCardPrefab, itemGrid.transform);
                if (barrackLevel >= resObjData.templeLevel)
                {
                    itemCard.Init(this, resObjData.magicID, mLab.level, ResearchItemCard.ResearchType.Magic);
                }
                else
                {
                    itemCard.InitDisabled(this, resObjData.magicID, ResearchItemCard.ResearchType.Magic);
                }

                itemCard.name = resObjData.magicID.ToString();
                mItemCardList.Add(itemCard);
            }
        }

        // Lays out the cards just added to the grid.
        itemGrid.Reposition();

        if (mLab.isResearch)
        {
            //显示正在研究的内容
            normalRoot.SetActive(false);
            isResearchRoot.SetActive(true);
            totalTimeValue.text = mLab.researchLeftTimeText;
            genNeed.text = EFUtility.ConvertTimeToGem(mLab.researchLeftTime).ToString();

            int level = 0;
            // Ids above TMID_None are treated as magic and all others as soldiers; the icon lookup
            // below uses the same split.
            if (mLab.researchID > EFObjectID.TMID_None)
            {
                level = XCPlayerManager.instance.Player.GetMagicLevel(mLab.researchID); 
            }
            else
            {
                level = XCPlayerManager.instance.Player.GetSoldierLevel(mLab.researchID); 
            }

            // level + 1 is shown, the level the running research will reach.
            whatInResearch.text = string.Format(COCLocalization.L.ITT_ResearchInfo, CocUIUtility.ConvertToObjectName(mLab.researchID), level + 1);

            if (mLab.researchID > EFObjectID.TMID_None)
            {
                isResearchIcon.spriteName = EFUtility.GetTemplePreData().GetData(mLab.researchID).iconName;
            }
            else
            {
                isResearchIcon.spriteName = EFUtility.GetAvatarPredefinedData().GetData(mLab.researchID).name;
            }
            isResearchIcon.MakePixelPerfect();
        }
        else
        {
            normalRoot.SetActive(true);
            isResearchRoot.SetActive(false);
        }
    }
    /// <summary>
    /// Records the id for OnClickResearch, then hides the card list and fills the detail panel with
    /// the id and cost.
    /// </summary>
    public void GoTOInfoMenu(EFObjectID objectID, Resource upgradeResource, int upgradeCost)
    {
        mResearchID = objectID;
        contentRoot.SetActive(false);
        infoRoot.gameObject.SetActive(true);
        infoRoot.Init(objectID, upgradeCost);
    }

    void OnClickResearch()
    {
        XCBuildSceneManager buildingSceneManager = EFCamera.instance.activeSceneManager as XCBuildSceneManager;
        if (buildingSceneManager != null)
        {
            // Research starts only when the active scene manager is an XCBuildSceneManager, but
            // the window closes in either case.
            buildingSceneManager.Research(mResearchID);
        }

        OnCloseClick();
    }

    void OnFinishNow()
    {
        XCBuildSceneManager buildingSceneManager = EFCamera.instance.activeSceneManager as XCBuildSceneManager;
        if (buildingSceneManager != null)
        {
            buildingSceneManager.FinishNow_Research();
        }

        OnCloseClick();
    }
    private void OnCloseClick()
    {
        foreach (ResearchItemCard item in mItemCardList)
        {
            // Because the cards are destroyed here, Init must run again before the list can be
            // shown.
            Destroy(item.gameObject);
        }
        mItemCardList.Clear();

        gameObject.SetActive(false);
    }

    void OnReturnClick()
    {
        // Returns to the existing card list without rebuilding it; mResearchID keeps the last
        // chosen id.
        contentRoot.SetActive(true);
        infoRoot.gameObject.SetActive(false);
    }

    void Update()
    {
        // Runs every frame while active and relies on mLab having been set by Init.
        if (mLab.isResearch)
        {
            totalTimeValue.text = mLab.researchLeftTimeText;
        }
    }
}
