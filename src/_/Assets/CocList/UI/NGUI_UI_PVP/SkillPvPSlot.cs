/*
 * A list entry for one skill config. It shows the icon, the level and experience bar taken from
 * the player's last matching skill record (0 if none), and the remaining item count.
 * SkillPvPArrange reads its mSkillConfigData when the slot is dropped.
 */
using UnityEngine;

public class SkillPvPSlot : MonoBehaviour
{
    public UISprite bg;
    public UISprite icon;
    public UILabel level;
    public UIScrollBar expBar;
    public UILabelEx num;
    public SkillConfig mSkillConfigData = null;
    public int mExp;
    public void Init(SkillConfig data)
    {
        mSkillConfigData = data;
        icon.spriteName = data.sprite;

        mExp = 0;
        foreach (var skill in XCPlayerManager.instance.Player.mSkillAvaterData.mSkillAvaterList)
        {
            if (data.item_code == skill.itemCode)
            {
                mExp = (int)skill.exp;
            }
        }
        float expPercent = 0;
        level.text = "LV" + EFUtility.SkillExp2Level(mExp, out expPercent);
        expBar.barSize = expPercent;

        num.text = COCLocalization.L.ITEM_LeftGiftBox + XCItemDataManager.Instance.GetItemCount(mSkillConfigData.item_code);
    }

    void OnDrag(Vector2 delta)
    {
    }
}
