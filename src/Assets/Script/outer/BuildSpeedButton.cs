/*
 * One speed-up item button on the build speed-up panel. Init hides the button, then shows it only
 * if mItemCode names a consumable the player owns, labeling it with the item's time value and
 * remaining count. Clicking asks for confirmation, and on confirm the item is used on the stored
 * building and the panel closes.
 */
using UnityEngine;

public class BuildSpeedButton : MonoBehaviour 
{
    public UILabelEx mNumLeft;
    public UILabelEx mButtonName;
    public string mItemCode;

    private WorseInt mLeftNum;
    private WorseInt mSpeedUpTime;

    private EFBuilding mBuild;

    public void Start()
    {
    }

    public void Init(EFBuilding build)
    {
        mBuild = build;

        // Hidden first, so a non-consumable code or a zero count leaves the button hidden.
        gameObject.SetActive(false);

        ItemConfig cfg = ItemAssets.Instance.getItemConfig(mItemCode);
        if (cfg is ConsumableConfig)
        {
            mLeftNum = XCItemDataManager.Instance.GetItemCount(mItemCode);
            // The speed-up time comes from the first effect's value, truncated to an int.
            mSpeedUpTime = (int)((cfg as ConsumableConfig).effects[0].val);

            mButtonName.text = EFUtility.ConvertToString(mSpeedUpTime) + COCLocalization.L.GetString(cfg.sprite);
            mNumLeft.text = string.Format(COCLocalization.L.ITT_LeftNum, mLeftNum);

            if (mLeftNum > 0)
            {
                gameObject.SetActive(true);
            }
        }
    }

    private void OnSpeedClick()
    {
        EFGlobal.instance.dialogUI.InitComplex(OnSpeedHandle, string.Format(COCLocalization.L.MSG_BuildSpeedUpTips, EFUtility.ConvertToString(mSpeedUpTime)));
    }

    /// <summary>
    /// Only a confirmed dialog acts: it shows the processing mask, pushes a command, uses the item
    /// by its guid on the building's uID, then closes the panel.
    /// </summary>
    private void OnSpeedHandle(bool ret)
    {
        if (ret)
        {
            // mask
            ProcessingMask.Show(null);

            EvtCmdCall cmd = new EvtCmdCall();
            if (cmd.setData(false))
            {
                WorseAgent.PushMessage(cmd);
            }

            ValvaTix.Item item = XCItemDataManager.Instance.GetItemByCode(mItemCode);
            EFGlobal.instance.UseSpeedUpItem(mBuild.uID, item.item_guid);

            BrareVioManager.instance.buildUI.mBuildSpeedUI.SetActive(false);
        }
    }
}
