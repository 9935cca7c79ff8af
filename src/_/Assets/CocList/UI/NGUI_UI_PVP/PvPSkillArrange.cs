/*
 * Builds the skill side of the PvP arrangement: one list slot per non-null skill config and three
 * target slots filled from the player's arranged skill list. That list is the shared state. Target
 * slots add codes to it and remove them, then call DragInfoUpdate, which hides list slots for
 * arranged skills and refreshes the counter. Everything created here is destroyed along with the
 * component.
 */
using UnityEngine;
using System.Collections.Generic;

public class PvPSkillArrange : MonoBehaviour
{
    public GameObject skillPvPSlot;
    public UIGrid skillListParent;
    public GameObject pvpSkillArrange;
    public UIGrid arrangeListParent;
    public UILabelEx lblNumber;
    public bool isAttackSkill;

    List<SkillPvPSlot> mSkillSlotList = new List<SkillPvPSlot>();
    List<SkillPvPArrange> mArrangeList = new List<SkillPvPArrange>();

    /// <summary>
    /// Slots from any earlier build are destroyed first, so rebuilding does not duplicate them.
    /// </summary>
    void Start()
    {
        foreach (var slot in mSkillSlotList)
        {
            Destroy(slot.gameObject);
        }
        mSkillSlotList.Clear();
        foreach (var arrange in mArrangeList)
        {
            Destroy(arrange.gameObject);
        }
        mArrangeList.Clear();

        List<SkillConfig> skillConfig = ItemAssets.Instance.cnf_item_Skill;

        foreach (var skillCfg in skillConfig)
        {
            if (skillCfg != null)
            {
                GameObject go = GameObject.Instantiate(skillPvPSlot) as GameObject;
                SkillPvPSlot slot = go.GetComponent<SkillPvPSlot>();
                slot.Init(skillCfg);
                go.transform.parent = skillListParent.transform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                UIPanel panel = go.GetComponent<UIPanel>();
                if (panel != null)
                {
                    GameObject.Destroy(panel);
                }
                mSkillSlotList.Add(slot);
            }
        }
        skillListParent.Reposition();
        // Runs before the target slots exist; it touches only list slots and the label.
        DragInfoUpdate();

        // Target slot i shows arranged entry i if there is one. With two arranged codes, slots 0
        // and 1 are filled and slot 2 starts empty; entries past the third get no slot.
        for (int i = 0; i < 3; i++)
        {
            GameObject go = GameObject.Instantiate(pvpSkillArrange) as GameObject;
            // The index prefix makes the sorted grid order the slots 0, 1, 2.
            go.name = i + go.name;
            SkillPvPArrange arrange = go.GetComponent<SkillPvPArrange>();
            if (i < XCPlayerManager.instance.Player.mSkillAvaterData.mArrangedSkillList.Count)
            {
                arrange.Init(true, XCPlayerManager.instance.Player.mSkillAvaterData.mArrangedSkillList[i], this);
            }
            else
            {
                arrange.Init(false, null, this);
            }
            go.transform.parent = arrangeListParent.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            mArrangeList.Add(arrange);
        }
        arrangeListParent.sorted = true;
        arrangeListParent.Reposition();
        UpdateSkillNumInfo();
    }

    /// <summary>
    /// A skill appears either in the list or in a target slot, never both. The grid lays itself out
    /// again on its next update through repositionNow.
    /// </summary>
    public void DragInfoUpdate()
    {
        foreach (var slot in mSkillSlotList)
        {
            if (IsArranged(slot.mSkillConfigData.item_code))
            {
                slot.gameObject.SetActive(false);
            }
            else
            {
                slot.gameObject.SetActive(true);
            }
        }
        UpdateSkillNumInfo();
        skillListParent.repositionNow = true;
    }

    /// <summary>
    /// Exact string match against the arranged codes through List.Contains.
    /// </summary>
    bool IsArranged(string itemCode)
    {
        if (XCPlayerManager.instance.Player.mSkillAvaterData.mArrangedSkillList.Contains(itemCode))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Inactive list slots are those whose skill is arranged; their count fills the label.
    /// </summary>
    void UpdateSkillNumInfo()
    {
        int num = 0;
        for (int i = 0; i < mSkillSlotList.Count; i++)
        {
            if (mSkillSlotList[i].gameObject.activeSelf == false)
                num++;
        }
        lblNumber.text = string.Format(COCLocalization.L.IBT_PVPSkillNum, num);
    }

    void OnClickGo()
    {
        foreach (var hero in XCPlayerManager.instance.Player.heroDict.Values)
        {
            hero.IsDirty = true;
        }
        PvPArrangeUI.instance.OnCloseClick();
    }

    void OnDestroy()
    {
        for (int i = 0; i < mSkillSlotList.Count; i++)
        {
            GameObject.Destroy(mSkillSlotList[i].gameObject);
        }
        mSkillSlotList.Clear();
        for (int i = 0; i < mArrangeList.Count; i++)
        {
            GameObject.Destroy(mArrangeList[i].gameObject);
        }
        mArrangeList.Clear();
    }
}
