/*
 * Lets the player speed up a hero's recovery either with consumable items or with gems.
 * HeroRecoverUI passes the hero and its state to each HeroRecoverButton, repositions its grid
 * after a short delay, and refreshes the remaining-time label about once a second. Each
 * HeroRecoverButton is bound to one item code, stays visible only when that item is a consumable
 * the player owns at least one of, and on confirmation uses one such item on the hero.
 */
using UnityEngine;
using ValvaTix;
using System.Collections;

public class HeroRecoverButton : MonoBehaviour
{
    public UILabelEx mNumLeft;
    public UILabelEx mButtonName;
    /// <summary>
    /// Item code assigned in the inspector; it picks the config, count and item this button uses.
    /// </summary>
    public string mItemCode;
    WorseInt mLeftNum;
    WorseInt mSpeedUpTime;
    EFObjectID mHeroID;

    public void Start()
    {

    }

    public void Init(EFObjectID heroID, HeroState state)
    {
        // The button is hidden first, so it stays hidden if the item is not a consumable or the
        // count is zero.
        this.gameObject.SetActive(false);

        mHeroID = heroID;
        ItemConfig config = ItemAssets.Instance.getItemConfig(mItemCode);
        if (config is ConsumableConfig)
        {
            mLeftNum = (WorseInt)XCItemDataManager.Instance.GetItemCount(mItemCode);
            // The speed-up amount comes from the first effect's val, and any fractional part is
            // dropped by the int cast.
            mSpeedUpTime = (WorseInt)(int)(float)((config as ConsumableConfig).effects[0].val);
            // The button label is the formatted amount followed by a localized string whose key is
            // the config's sprite.
            mButtonName.text = EFUtility.ConvertToString((int)mSpeedUpTime)+COCLocalization.L.GetString(config.sprite);
            mNumLeft.text = string.Format(COCLocalization.L.ITT_LeftNum, mLeftNum);
            if ((int)mLeftNum > 0)
            {
                this.gameObject.SetActive(true);
            }
        }
    }

    //使用时间类加速道具
    void OnSpeedClick()
    {
        EFGlobal.instance.dialogUI.InitComplex(OnSpeedHandle, string.Format(COCLocalization.L.MSG_HeroRecoverTips, EFUtility.ConvertToString((int)mSpeedUpTime)));
    }

    /// <summary>
    /// Runs only on confirmation. It pushes the command message, uses the item by its guid on the
    /// hero, and hides HeroUI's recover panel if HeroUI exists.
    /// </summary>
    void OnSpeedHandle(bool ret)
    {
        if (ret)
        {
            ProcessingMask.Show();

            EvtCmdCall cmd = new EvtCmdCall();
            // The message is pushed only when setData(false) succeeds.
            if (cmd.setData(false))
            {
                WorseAgent.PushMessage(cmd);
            }

            Item speedupItem = XCItemDataManager.Instance.GetItemByCode(mItemCode);
            EFGlobal.instance.UseHeroRecoverItem(mHeroID, speedupItem.item_guid);

            if (!HeroUI.isNull())
            {
                HeroUI.instance.recoverUI.gameObject.SetActive(false);
            }
        }
    }
}

public class HeroRecoverUI : MonoBehaviour
{
    public HeroRecoverButton[] btnSpeedUps;
    public UIGrid mGridRoot;
    public UILabel mLeftTime;
    private EFObjectID mHeroID;
    private HeroState mState;
    private float time;

    public void Init(EFObjectID heroID, HeroState state)
    {
        foreach(var item in btnSpeedUps)
        {
            item.Init(heroID, state);
        }
        // Each button sets its own visibility during Init, and the grid is repositioned 0.3 s
        // later by WaitAndPrint.
        StartCoroutine(WaitAndPrint());
        mHeroID = heroID;
        mState = state;
    }

    IEnumerator WaitAndPrint()
    {
        yield return new WaitForSeconds(0.3f);

        mGridRoot.Reposition();
    }

    void OnClickClose()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides the panel and turns the remaining recover time into a gem cost. Both the discounted
    /// cost and the base cost are passed to the gem prompt.
    /// </summary>
    void OnClickUseDiamond()
    {
        this.gameObject.SetActive(false);
        int baseTime = EFUtility.ConvertTrainTimeToGem(mState.recoverTime);
        int realTime = XCPlayerManager.instance.GetHeroDiscoverDiscount(mHeroID, baseTime);
        BrareVioManager.instance.gemPrompUI.RecoverHeroHP(mHeroID, realTime, baseTime);
    }

    void Update()
    {
        // Delta time is accumulated and the label is refreshed once the total passes 1 s. For
        // example, at 1.02 s the label refreshes and the total is reset to 0, so the 0.02 s
        // overshoot is dropped.
        time += Time.deltaTime;
        if (time > 1)
        {
            UpdateLeftTime();
            time = 0;
        }
    }

    void UpdateLeftTime()
    {
        mLeftTime.text = EFUtility.ConvertToString(mState.recoverTime);
    }
}
