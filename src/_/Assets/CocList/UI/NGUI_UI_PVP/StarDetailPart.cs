/*
 * Fills a hero's star detail panel: icon, star-based background, level, name, star icon, the
 * benefit of the next star step, and one bar per attribute with its bonus summed over all star
 * levels reached. starValue indexes the upStarConfig.starLevelBenefit table throughout.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class StarDetailPart: MonoBehaviour
{
    public UISprite heroIcon;
    public UISprite heroBG;
    public UILabel lblLevel;
    public UILabelEx lblName;
    public StarIcon curStarIcon;
    public UIGrid attrGrid;
    public GameObject attrPrefab;
    public UILabelEx lblNextBenefit;
    public StarInfo starInfo;
    HeroData mHeroData;
    List<GameObject> attrList = new List<GameObject>();

    public void Init(HeroData heroData)
    {
        mHeroData = heroData;
        heroIcon.spriteName = EFUtility.GetHeroIconName((EFObjectID)mHeroData.objectID, true);
        heroBG.spriteName = EFUtility.GetHeroColor((int)mHeroData.starValue);
        lblLevel.text = mHeroData.level.ToString();
        lblName.text = COCLocalization.L.GetString(((EFObjectID)mHeroData.objectID).ToString().Replace("HID_", "HM_"));
        // The star icon gets starValue / 10, so a starValue of 23 shows 2.
        curStarIcon.Init((int)mHeroData.starValue / 10);
        // A next step exists only when index starValue + 1 lies inside the benefit table;
        // otherwise the label shows the none text.
        if ((int)heroData.starValue + 1 < EFUtility.GetHeroPreData().upStarConfig.starLevelBenefit.Length)
        {
            // A next step that is a multiple of 10 shows the star-up tip with the new count, so
            // starValue 19 gives step 20 and shows 2. Any other step shows that entry's attribute
            // and value through sPropertiesPlus.
            if (((int)heroData.starValue + 1) % 10 == 0)
            {
                lblNextBenefit.text = string.Format(COCLocalization.L.HM_UpSrarTips,((int)heroData.starValue + 1) / 10);
            }
            else
            {
                StarLevelBenefit starLevel = EFUtility.GetHeroPreData().upStarConfig.starLevelBenefit[(int)heroData.starValue+1];
                lblNextBenefit.text = string.Format(EConfig.sPropertiesPlus[(int)starLevel.attrb], starLevel.value);
            }
        }
        else
        {
            lblNextBenefit.text = COCLocalization.L.ITEM_None;
        }
        starInfo.Init((int)heroData.starValue);

        Dictionary<EConfig.Attrs, int> attrDictionary = new Dictionary<EConfig.Attrs, int>();
        // Sums the benefits from index 0 through starValue per attribute, skipping indices past
        // the table and values that truncate to 0 or less. For example, attack 5, hp 10 and attack
        // 3 at indices 0 to 2 give attack 8 and hp 10.
        for (int i = 0; i <= (int)heroData.starValue; i++)
        {
            if (i < EFUtility.GetHeroPreData().upStarConfig.starLevelBenefit.Length)
            {
                StarLevelBenefit starLevel = EFUtility.GetHeroPreData().upStarConfig.starLevelBenefit[i];
                if ((int)starLevel.value > 0)
                {
                    if (attrDictionary.ContainsKey(starLevel.attrb))
                    {
                        attrDictionary[starLevel.attrb] += (int)starLevel.value;
                    }
                    else
                    {
                        attrDictionary.Add(starLevel.attrb, (int)starLevel.value);
                    }
                }
            }
        }
        // Old bars are destroyed before new ones are added, so repeated Init calls do not stack
        // bars.
        foreach (var attrInstance in attrList)
        {
            Destroy(attrInstance);
        }
        attrList.Clear();
        foreach (var attr in attrDictionary)
        {
            GameObject instance = GameObject.Instantiate(attrPrefab) as GameObject;
            instance.transform.parent = attrGrid.transform;
            instance.transform.localScale = Vector3.one;
            instance.transform.localPosition = Vector3.zero;
            instance.GetComponent<AttribBar>().Init(attr.Key, attr.Value);
            attrList.Add(instance);
        }
        // The layout waits 0.1 s so that the destroyed bars, which Unity removes only at the end
        // of the frame, are gone before the grid repositions.
        StartCoroutine(WaitAndPrint());
    }
    IEnumerator WaitAndPrint()
    {
        yield return new WaitForSeconds(0.1f);
        attrGrid.repositionNow = true;
    }
}
