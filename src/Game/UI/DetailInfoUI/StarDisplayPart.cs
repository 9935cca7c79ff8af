/*
 * Fills a hero's star-upgrade panel from its star value. The tens digit is the star, and the units
 * are steps within that star. If the config holds benefit entries past the start of the next star,
 * Init shows the current and next star icons and marks the step points. It also shows the soul
 * item and food needed for the next value, next to the amounts the player has. Otherwise it shows
 * the empty part instead.
 */
using UnityEngine;

public class StarDisplayPart : MonoBehaviour {
	public StarIcon curStarIcon;
	public StarIcon nextStarIcon;
	public StarPoint[] curStarStep;
	public UIItemRef curSoulNeed;
	public UILabelEx lblNeedSoul;
	public UILabelEx lblNeedFood;
	public UIItemRef curSoulLeft;
	public UILabelEx lblSoulLeftNum;
	public UILabelEx lblSoulLeftFoodNum;
	public GameObject contextPart;
	public GameObject emptyPart;

	private HeroData mHeroData;

	public void Init(HeroData heroData)
	{
		mHeroData = heroData;
		int level = (int)mHeroData.starValue;
		// For example, a starValue of 23 gives curLevel 2, and each step of star 2 is checked
		// against 23.
		int curLevel = level / 10;
		// Index (curLevel+1)*10 must fall inside starLevelBenefit; with curLevel 2, more than 30
		// entries are needed.
		if((curLevel + 1)*10 < EFUtility.GetHeroPreData().upStarConfig.starLevelBenefit.Length)
		{
			curStarIcon.Init (curLevel);
			nextStarIcon.Init (curLevel+1);
			for(int i=0;i<curStarStep.Length;i++)
			{
				curStarStep[i].Init(curLevel, i+1, level);
			}
			HeroBasePredefinedData preHeroData = EFUtility.GetHeroPreData().GetData((EFObjectID)mHeroData.objectID);
			// The costs are for value level+1, the next single step, not for the next whole star.
			int needValue = preHeroData.GetUnlockData(level+1);
			lblNeedSoul.text = "x"+needValue;
			lblNeedFood.text = "x"+preHeroData.GetUnlockNeedFood(level+1);
			// One item record, with the soul item code and level and stack set to zero, serves
			// both item slots; the counts appear in the labels instead.
			ValvaTix.Item itemData = new ValvaTix.Item();
			itemData.item_code = preHeroData.unlockAndUpInfo.itemCode;
			itemData.level = 0;
			itemData.stack = 0;
			curSoulLeft.itRef = itemData;
			curSoulLeft.useDrag = false;
			curSoulLeft.refresh();
			curSoulNeed.itRef = itemData;
			curSoulNeed.useDrag = false;
			curSoulNeed.refresh();
			lblSoulLeftNum.text = "x"+XCItemDataManager.Instance.GetItemCount(preHeroData.unlockAndUpInfo.itemCode);
			lblSoulLeftFoodNum.text = "x"+XCPlayerManager.instance.Player.GetFood();
			contextPart.SetActive(true);
			emptyPart.SetActive(false);
		}
		else
		{
			contextPart.SetActive(false);
			emptyPart.SetActive(true);
		}
	}
}
