/*
 * Builds the gift menu once in Start from the gift configs and skips any config whose CloseFlag is
 * not 0. Configs from index 3 onward are added first and the first three last, so the first three
 * appear at the end of the grid. The icons are refreshed in OnEnable and in Refresh, and Refresh
 * also updates the daily limit label.
 */
using UnityEngine;
using ValvaTix;
using System.Collections.Generic;
public class UIFortuneMain : MonoBehaviour 
{
	public GameObject prayIcon;
	public UIGrid prayGrid;
    public UILabelEx lblLimite;
    /// <summary>
    /// Kept so that OnEnable and Refresh can update every icon's count.
    /// </summary>
    private List<PrayIcon> icons = new List<PrayIcon>();
	// Use this for initialization
	void Start ()
	{
		icons.Clear();
		prayGrid.enabled = true;

	    for (int i = 0; i < ItemAssets.Instance.cnf_item_gifts.Count; i++)
	    {
	        // For example, with 5 open configs the order is 3, 4, 0, 1, 2.
	        if (i >= 3)
	        {
	            GiftConfig prayGift1 = ItemAssets.Instance.cnf_item_gifts[i];
	            if (prayGift1.CloseFlag == 0)
	            {
                    var newPrayIcon = ((Instantiate(prayIcon, Vector3.zero, Quaternion.identity)) as GameObject).GetComponent<PrayIcon>();
                    newPrayIcon.InitPrayIcon(prayGift1.item_code);
                    newPrayIcon.gameObject.transform.parent = prayGrid.gameObject.transform;
                    newPrayIcon.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
                    newPrayIcon.gameObject.transform.localPosition = new Vector3(newPrayIcon.gameObject.transform.localPosition.x, newPrayIcon.gameObject.transform.localPosition.y, 0);

                    // The instance's own UIPanel is removed so it draws inside the grid's panel.
                    var uiPanel = newPrayIcon.gameObject.transform.GetComponent<UIPanel>();
                    if (uiPanel != null)
                    {
                        Destroy(uiPanel);
                    }
                    icons.Add(newPrayIcon);
                }
	        }
	    }

        for (int i = 0; i < ItemAssets.Instance.cnf_item_gifts.Count; i++)
        {
            if (i < 3)
            {
                GiftConfig prayGift1 = ItemAssets.Instance.cnf_item_gifts[i];
                if (prayGift1.CloseFlag == 0)
                {
                    var newPrayIcon = ((Instantiate(prayIcon, Vector3.zero, Quaternion.identity)) as GameObject).GetComponent<PrayIcon>();
                    newPrayIcon.InitPrayIcon(prayGift1.item_code);
                    newPrayIcon.gameObject.transform.parent = prayGrid.gameObject.transform;
                    newPrayIcon.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
                    newPrayIcon.gameObject.transform.localPosition = new Vector3(newPrayIcon.gameObject.transform.localPosition.x, newPrayIcon.gameObject.transform.localPosition.y, 0);

                    var uiPanel = newPrayIcon.gameObject.transform.GetComponent<UIPanel>();
                    if (uiPanel != null)
                    {
                        Destroy(uiPanel);
                    }
                    icons.Add(newPrayIcon);
                }
            }
        }

        // The grid is repositioned once, after every icon has been added.
        prayGrid.Reposition();
	}
	void OnEnable()
	{
		for(int i = 0; i < icons.Count; i++)
		{
			icons[i].Refresh();
		}
	}
	
	
	public void Refresh()
	{
		for(int i = 0; i < icons.Count; i++)
		{
			icons[i].Refresh();
		}

        // Shows the daily maximum and the player's remaining times.
        lblLimite.text = string.Format(COCLocalization.L.ITEM_PrayLimit,  GameSettingAssets.Instance.GiftMaxPerDay, XCPlayerManager.instance.ParyRemaintTimes);
	}
	// Update is called once per frame
	void Update () 
	{
		
	}
}
