/*
 * Builds the hero side of the PvP arrangement. One grid gets a list slot per player hero. Another
 * gets six position slots, indexed 0 to 5, each holding the hero whose PvPPos equals its index.
 * UpdateFightStatus lets each list slot refresh itself, then lays the list out again and updates
 * the counter label. Everything created here is destroyed along with the component.
 */
using UnityEngine;
using System.Collections.Generic;

public class PvPHeroArrange : MonoBehaviour
{
    public GameObject heroPvPSlot;
    public UIGrid heroListParent;
    public GameObject pvpArrange;
    public UIGrid arrangeListParent;
    public UILabelEx lblNumber;

    List<HeroPvPSlot> mHoroSlotList = new List<HeroPvPSlot>();
    List<HeroPvPArrange> mArrangeList = new List<HeroPvPArrange>();

    /// <summary>
    /// Anything built earlier is destroyed first, so the slots match the current heroDict.
    /// </summary>
    void Start()
    {
        foreach (var slot in mHoroSlotList)
        {
            Destroy(slot.gameObject);
        }
        mHoroSlotList.Clear();
        foreach (var arrange in mArrangeList)
        {
            Destroy(arrange.gameObject);
        }
        mArrangeList.Clear();

        foreach (var hd in XCPlayerManager.instance.Player.heroDict.Values)
        {
            GameObject go = GameObject.Instantiate(heroPvPSlot) as GameObject;
            HeroPvPSlot slot = go.GetComponent<HeroPvPSlot>();
            slot.Init(hd);
            go.transform.parent = heroListParent.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            // Any UIPanel on the clone is removed, leaving the slot without a panel of its own.
            UIPanel panel = go.GetComponent<UIPanel>();
            if (panel != null)
            {
                GameObject.Destroy(panel);
            }
            mHoroSlotList.Add(slot);
        }
        heroListParent.Reposition();

        for (int i = 0; i < 6; i++)
        {
            GameObject go = GameObject.Instantiate(pvpArrange) as GameObject;
            // The index prefix sets the order of the sorted grid, which sorts by name; indices 0
            // to 5 are single digits, so name order equals index order.
            go.name = i + go.name;
            HeroPvPArrange arrange = go.GetComponent<HeroPvPArrange>();
            arrange.Init(i, this);
            // Every hero whose PvPPos equals i is assigned in turn, so if two heroes share a
            // position, the later one in enumeration stays.
            foreach (var hd in XCPlayerManager.instance.Player.heroDict.Values)
            {
                if (hd.PvPPos == i)
                {
                    arrange.mHero = hd;
                    arrange.UpdateHeroInfo();
                }
            }
            go.transform.parent = arrangeListParent.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            mArrangeList.Add(arrange);
        }
        arrangeListParent.sorted = true;
        arrangeListParent.Reposition();
        UpdateHeroNumInfo();
    }

    public void UpdateFightStatus()
    {
        for (int i = 0; i < mHoroSlotList.Count; i++)
        {
            mHoroSlotList[i].UpdateFightStatus();
        }
        heroListParent.Reposition();
        UpdateHeroNumInfo();
    }

    /// <summary>
    /// Counts list slots whose GameObject is inactive and shows that count against HeroMax.
    /// </summary>
    void UpdateHeroNumInfo()
    {
        int num = 0;
        for (int i = 0; i < mHoroSlotList.Count; i++)
        {
            if (mHoroSlotList[i].gameObject.activeSelf == false)
                num++;
        }
        lblNumber.text = string.Format(COCLocalization.L.IBT_PVPNum, num, PvPPredefinedData.Instance.HeroMax);
    }

    /// <summary>
    /// Marks every hero dirty and closes through the singleton. Unlike PvPArrangeUI.OnClickGo, it
    /// checks nothing and sends no event.
    /// </summary>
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
        for (int i = 0; i < mHoroSlotList.Count; i++)
        {
            GameObject.Destroy(mHoroSlotList[i].gameObject);
        }
        mHoroSlotList.Clear();
        for (int i = 0; i < mArrangeList.Count; i++)
        {
            GameObject.Destroy(mArrangeList[i].gameObject);
        }
        mArrangeList.Clear();
    }
}
