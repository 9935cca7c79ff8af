/*
 * Shows the icon and localized name for a star number, counted from 1: star n reads index n-1 of
 * the config arrays. Each array is bounds-checked on its own, so star 0, or a star past an array's
 * end, leaves that part unchanged. The name's colour is the quality colour at the same index.
 */
using UnityEngine;

public class StarIcon : MonoBehaviour {

	public UISprite curStarIcon;
	public UILabelEx curStarName;

	public void Init(int level)
	{
		int curLevel = level - 1;
		if(curLevel < EFUtility.GetHeroPreData().upStarConfig.starIcon.Length && curLevel >= 0)
		{
			curStarIcon.spriteName =  EFUtility.GetHeroPreData().upStarConfig.starIcon[curLevel];
		}
		if(curLevel < EFUtility.GetHeroPreData().upStarConfig.starName.Length && curLevel >= 0)
		{
			curStarName.text = COCLocalization.L.GetString(EFUtility.GetHeroPreData().upStarConfig.starName[curLevel]);
			curStarName.color = ItemAssets.Instance.getQualityColor((EConfig.QType)curLevel);
		}
	}
}
