/*
 * Shows one step within a star. The step's benefit entry is at starLevel*10+starStep, and its icon
 * lights once curStarValue reaches that index: for star 2, step 3, the entry is 23, and a value of
 * 23 or more lights it. The description fills the attribute's text pattern with the benefit value.
 */
using UnityEngine;

public class StarPoint : MonoBehaviour {

	public UISprite curStarIcon;
	public UILabelEx curStarDesp;

	public void Init(int starLevel, int starStep, int curStarValue)
	{
		if(starLevel*10+starStep > curStarValue)
		{
			curStarIcon.gameObject.SetActive(false);
		}
		else
		{
			curStarIcon.gameObject.SetActive(true);
		}
		StarLevelBenefit starBenefit = EFUtility.GetHeroPreData().upStarConfig.starLevelBenefit[starLevel*10+starStep];
		curStarDesp.text = string.Format(EConfig.sPropertiesPlus[(int)starBenefit.attrb], starBenefit.value);
	}
}
