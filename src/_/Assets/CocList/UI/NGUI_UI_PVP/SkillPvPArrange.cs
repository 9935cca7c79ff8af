/*
 * One of the three skill target slots. Dropping a list slot here appends that skill's code to the
 * player's arranged list and shows its sprite, level, experience bar, description and remaining
 * count. RemoveArrange takes the code back out. Both paths end in PvPSkillArrange.DragInfoUpdate,
 * so the list hides or shows the matching slot.
 */
using UnityEngine;

public class SkillPvPArrange : MonoBehaviour
{
    public UISprite skillBG;
    public UILabel lblLevel;
    public UILabelEx lblLeftNum;
    public UILabelEx lblDesp;
    public UIScrollBar barExp;
    public GameObject mSkillPart;

    PvPSkillArrange mSkillArrange;
    public SkillConfig mSkillConfigData;
    public int mExp;

    public void Init(bool isArrange, string itemCode, PvPSkillArrange skillArrange)
    {
        mSkillArrange = skillArrange;
        if (isArrange)
        {
            mSkillPart.SetActive(true);
            SetDisplayInfo(itemCode);
        }
        else
        {
            mSkillPart.SetActive(false);
        }
    }

    /// <summary>
    /// Drops of skills that are already arranged are ignored, so no code is listed twice. If this
    /// slot already shows a skill, that code is removed first. The new code is appended at the end,
    /// so after a replacement the list order can differ from the slot order.
    /// </summary>
    void OnDrop(GameObject goDrag)
    {
        SkillPvPSlot slot = goDrag.GetComponent<SkillPvPSlot>();
        if (slot != null)
        {
            if (XCPlayerManager.instance.Player.mSkillAvaterData.mArrangedSkillList.Contains(slot.mSkillConfigData.item_code))
            {
                return;
            }
            if (mSkillPart.activeSelf)
            {
                RemoveArrange();
            }
            mSkillPart.SetActive(true);
            SetDisplayInfo(slot.mSkillConfigData.item_code);
            XCPlayerManager.instance.Player.mSkillAvaterData.mArrangedSkillList.Add(slot.mSkillConfigData.item_code);
            mSkillArrange.DragInfoUpdate();
        }
    }

    void SetDisplayInfo(string itemCode)
    {
        // Experience comes from the player's skill records matching this code, with the last match
        // winning, or 0 when none match. SkillExp2Level returns the level and hands out the
        // fraction used as the bar size.
        mSkillConfigData = ItemAssets.Instance.getItemConfig(itemCode) as SkillConfig;
        if (mSkillConfigData != null)
        {
            skillBG.spriteName = mSkillConfigData.sprite;
            mExp = 0;
            foreach (var skill in XCPlayerManager.instance.Player.mSkillAvaterData.mSkillAvaterList)
            {
                if (mSkillConfigData.item_code == skill.itemCode)
                {
                    mExp = (int)skill.exp;
                }
            }
            lblDesp.text = COCLocalization.L.GetString(mSkillConfigData.desc + "_desp");

            float expPercent = 0;
            lblLevel.text = "LV" + EFUtility.SkillExp2Level(mExp, out expPercent);
            barExp.barSize = expPercent;

            lblLeftNum.text = COCLocalization.L.ITEM_LeftGiftBox + XCItemDataManager.Instance.GetItemCount(itemCode);
        }
        else
        {
            // An unknown code, or a config that is not a SkillConfig, hides the skill part.
            mSkillPart.SetActive(false);
        }
    }

    void OnClick()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// Uses the mSkillConfigData left by the last SetDisplayInfo call.
    /// </summary>
    public void RemoveArrange()
    {
        XCPlayerManager.instance.Player.mSkillAvaterData.mArrangedSkillList.Remove(mSkillConfigData.item_code);
        mSkillPart.SetActive(false);
        mSkillArrange.DragInfoUpdate();
    }
}
