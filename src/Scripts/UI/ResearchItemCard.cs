/*
 * Drives one card in the research list for either a troop or a spell. Init or InitDisabled reads
 * the player's current level and the predefined data for the object. It then shows exactly one of
 * three panels: upgradable with a cost, locked with a reason, or max level. It also sets the icon,
 * level text, background colour and shine. The chosen state lives in which panel is active, plus
 * mTapTip, mUpgradeResource and mUpgradeCost. OnClick reads that state later, so one of the two
 * init methods must run before a tap.
 */
using UnityEngine;

public class ResearchItemCard : MonoBehaviour
{
    public UISprite icon;
    public UISprite resourceIcon;

    public GameObject enableRoot;
    public GameObject disableRoot;
    public GameObject maxLevelRoot;

    public UILabelEx disableTip;

    public UILabel enableResNum;

    public UILabelEx maxLevelTip;

    public Color enableColor;
    public GameObject shineRoot;
    public UISprite bg;
    public UILabel txtLevel;
    public enum ResearchType
    {
        Army,
        Magic
    }

    public ResearchType researchType;

    /// <summary>
    /// The owning list UI, used both to check whether its lab is already researching and to open
    /// the info menu.
    /// </summary>
    private ResearchUI mRoot;
    private EFObjectID mObjectID;
    /// <summary>
    /// Message shown when a locked or max-level card is tapped; the upgradable branches leave it
    /// unchanged because OnClick does not read it in that state.
    /// </summary>
    private string mTapTip;

    /// <summary>
    /// Written only in the upgradable branches; for locked or maxed cards these may still hold
    /// values from an earlier Init, but OnClick forwards them only when neither the disabled nor
    /// the max-level panel is active.
    /// </summary>
    private Resource mUpgradeResource;
    private int mUpgradeCost;

    /// <summary>
    /// Picks one of three states from the level table: max level, laboratory too low, or
    /// upgradable. The troop and spell branches differ only in where level, icon and table come
    /// from.
    /// </summary>
    public void Init(ResearchUI root, EFObjectID obejectID, int laboratoryLevel, ResearchItemCard.ResearchType type = ResearchType.Army)
    {
        mRoot = root;
        mObjectID = obejectID;
        researchType = type;
        if (type == ResearchType.Army)
        {
            int level = XCPlayerManager.instance.Player.GetSoldierLevel(obejectID);
            txtLevel.text = level.ToString();
            AvatarBasePredefinedData dataPre = EFUtility.GetAvatarPredefinedData().GetData(obejectID);
            // Indexed by level minus one, so level must be between 1 and the table length; at the
            // top level this reads the last entry, which the max-level branch then ignores.
            AvatarUpgradePredefinedData data = dataPre.upgradeData[level - 1];

            icon.spriteName = dataPre.name;
            icon.MakePixelPerfect();
            resourceIcon.spriteName = CocUIUtility.ConvertResourceType2Constant(dataPre.upgradeResource);
            resourceIcon.MakePixelPerfect();

            // With a table of 10 entries and level 10, the card shows the max-level panel.
            if (level == dataPre.upgradeData.Length) //等级达到上限
            {
                enableRoot.SetActive(false);
                disableRoot.SetActive(false);
                maxLevelRoot.SetActive(true);
                maxLevelTip.text = COCLocalization.L.LAB_MAXLEVEL;
                mTapTip = COCLocalization.L.LAB_MAXLEVELWARING;
                // A maxed card stays enabled and highlighted like an upgradable one; only the
                // panel and the tap tip differ.
                GetComponent<UIDisabled2>().Enable();

                bg.color = enableColor;
                shineRoot.SetActive(true);
            }
            else if (laboratoryLevel < data.laboratoryLevel) //实验室等级不足
            {
                // Reached when the current level's entry needs a higher lab: with lab level 4 and
                // data.laboratoryLevel 5, both the card tip and the tap tip show 5.
                enableRoot.SetActive(false);
                disableRoot.SetActive(true);
                maxLevelRoot.SetActive(false);
                disableTip.text = string.Format(COCLocalization.L.LAB_REQUIREHIGHLEVEL, data.laboratoryLevel);
                GetComponent<UIDisabled2>().Disable();
                mTapTip = string.Format(COCLocalization.L.LAB_REQUIREHIGHLEVELWARING, data.laboratoryLevel);

                bg.color = Color.white;
                shineRoot.SetActive(false);
            }
            else //可升级
            {
                enableRoot.SetActive(true);
                disableRoot.SetActive(false);
                maxLevelRoot.SetActive(false);

                // Kept for OnClick, which passes them on to the info menu.
                mUpgradeResource = dataPre.upgradeResource;
                mUpgradeCost = data.upgradeCost;
                enableResNum.text = mUpgradeCost.ToString();
                GetComponent<UIDisabled2>().Enable();

                bg.color = enableColor;
                shineRoot.SetActive(true);
            }
        }
        else
        {
            int level = XCPlayerManager.instance.Player.GetMagicLevel(obejectID);
            txtLevel.text = level.ToString();
            TemplePreData dataPreData = EFUtility.GetTemplePreData();
            TemplePre dataPre = dataPreData.GetData(obejectID);
            TempleUpgradeData data = dataPre.upgradeData[level - 1];

            resourceIcon.spriteName = CocUIUtility.ConvertResourceType2Constant(dataPre.upgradeResource);
            resourceIcon.MakePixelPerfect();
            icon.spriteName = dataPre.iconName;
            icon.MakePixelPerfect();

            // This branch compares with >= where the troop branch uses ==; when level equals the
            // table length, both take the max-level path.
            if (level >= dataPre.upgradeData.Length) //等级达到上限
            {
                enableRoot.SetActive(false);
                disableRoot.SetActive(false);
                maxLevelRoot.SetActive(true);
                maxLevelTip.text = COCLocalization.L.LAB_MAXLEVEL;
                mTapTip = COCLocalization.L.LAB_MAXLEVELWARING;
                GetComponent<UIDisabled2>().Enable();

                bg.color = enableColor;
                shineRoot.SetActive(true);
            }
            else if (laboratoryLevel < data.laboratoryLevel) //实验室等级不足
            {
                enableRoot.SetActive(false);
                disableRoot.SetActive(true);
                maxLevelRoot.SetActive(false);
                disableTip.text = string.Format(COCLocalization.L.LAB_REQUIREHIGHLEVEL, data.laboratoryLevel);
                GetComponent<UIDisabled2>().Disable();
                mTapTip = string.Format(COCLocalization.L.LAB_REQUIREHIGHLEVELWARING, data.laboratoryLevel);

                bg.color = Color.white;
                shineRoot.SetActive(false);
            }
            else //可升级
            {
                enableRoot.SetActive(true);
                disableRoot.SetActive(false);
                maxLevelRoot.SetActive(false);

                mUpgradeResource = dataPre.upgradeResource;
                mUpgradeCost = data.upgradeCost;
                enableResNum.text = mUpgradeCost.ToString();
                GetComponent<UIDisabled2>().Enable();

                bg.color = enableColor;
                shineRoot.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Sets up a card for an object not yet unlocked. It reads no upgrade entry, so it also works
    /// at level 0. The tip names the required barracks or temple level and its building.
    /// </summary>
    public void InitDisabled(ResearchUI root, EFObjectID objectID, ResearchItemCard.ResearchType type = ResearchType.Army)
    {
        mRoot = root;
        mObjectID = objectID;
        researchType = type;

        int level = 0;

        if (type == ResearchType.Army)
        {
            level = XCPlayerManager.instance.Player.GetSoldierLevel(objectID);
        }
        else
        {
            level = XCPlayerManager.instance.Player.GetMagicLevel(objectID);
        }

        txtLevel.text = level.ToString();
        if (researchType == ResearchType.Army)
        {
            AvatarBasePredefinedData dataPre = EFUtility.GetAvatarPredefinedData().GetData(objectID);
            icon.spriteName = dataPre.name;
            icon.MakePixelPerfect();
            disableTip.text= string.Format(COCLocalization.L.ITT_LEVELLIMIT, dataPre.barrackLevel, dataPre.constructName);
        }
        else
        {
            TemplePre dataPre = EFUtility.GetTemplePreData().GetData(objectID);
            icon.spriteName = dataPre.iconName;
            icon.MakePixelPerfect();
            disableTip.text = string.Format(COCLocalization.L.ITT_LEVELLIMIT, dataPre.templeLevel, dataPre.constructName);
        }

        enableRoot.SetActive(false);
        disableRoot.SetActive(true);
        maxLevelRoot.SetActive(false);

        GetComponent<UIDisabled2>().Disable();
        // The tap reuses the same text shown on the card.
        mTapTip = disableTip.text;

        bg.color = Color.white;
        shineRoot.SetActive(false);
    }

    void OnClick()
    {
        // Checked first, so while the lab is researching, every card, whether upgradable, locked
        // or maxed, shows only this message.
        if (mRoot.mLab.isResearch)
        {
            PopupTips.Push(COCLocalization.L.MSG_InResearchNow); //已经开始升级了
            return;
        }
        // The state comes from which panel Init or InitDisabled activated, not from a separate
        // flag.
        if (disableRoot.activeSelf || maxLevelRoot.activeSelf)
        {
            EFGlobal.instance.popupTips.PushTip(mTapTip);
        }
        else
        {
            if (mRoot != null)
            {
                mRoot.GoTOInfoMenu(mObjectID, mUpgradeResource, mUpgradeCost);               
            }
        }
    }
}
