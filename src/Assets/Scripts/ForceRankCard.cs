/*
 * Fills a clickable card for one force: its city count, icon and name, plus its status on the
 * first two entries of CityWar2Data.Instance.Tasks. Init must run before any click, since OnClick
 * passes the stored force ID to the rank and task UI.
 */
using UnityEngine;

public class ForceRankCard : MonoBehaviour {

	EFObjectID mForceID;
	public UISprite forceIcon;
	public UILabel forceName;
	public UILabel lblCityNum;
	public UILabelEx lblTaskOneStatus;
	public UILabelEx lblTaskTwoStatus;
	public UILabel lblCityOneName;
	public UILabel lblCityTwoName;
	
	public void Init(EFObjectID forceID)
	{

		mForceID = forceID;
		int cityNum = CityWar2Data.GetForceCityNum(mForceID);
		lblCityNum.text = cityNum.ToString();
		forceIcon.spriteName = EFUtility.GetForceIcon(mForceID);
		forceName.text = EFUtility.GetForceName(mForceID);
		
        System.Collections.Generic.List<ForceTaskData> mTaskDatas = CityWar2Data.Instance.Tasks;
		// Only the first two tasks are shown; with fewer than two, all four task labels get the
		// unknown text and their colors are left as they were.
		if(mTaskDatas.Count > 1)
		{
			ForceTaskData taskOne = mTaskDatas[0];
			ForceTaskData taskTwo = mTaskDatas[1];
			
			// A task reads as occupied in red when its current force is this card's force,
			// otherwise as at war in gray.
			if(taskOne.curForce == forceID)
			{
				lblTaskOneStatus.text = COCLocalization.L.CW_Occupy;
				lblTaskOneStatus.color = Color.red;
			}
			else
			{
				lblTaskOneStatus.text = COCLocalization.L.CW_OnWar;
				lblTaskOneStatus.color = Color.gray;
			}
			
			if(taskTwo.curForce == forceID)
			{
				lblTaskTwoStatus.text = COCLocalization.L.CW_Occupy;
				lblTaskTwoStatus.color = Color.red;
			}
			else
			{
				lblTaskTwoStatus.text = COCLocalization.L.CW_OnWar;
				lblTaskTwoStatus.color = Color.gray;
			}
						
			lblCityOneName.text = BattleChooseUI.instance.m_CityWar2Root.GetCityName((int)taskOne.cityID);
			lblCityTwoName.text = BattleChooseUI.instance.m_CityWar2Root.GetCityName((int)taskTwo.cityID);
		}
		else
		{
			lblTaskOneStatus.text = COCLocalization.L.CW_Unknow;
			lblTaskTwoStatus.text = COCLocalization.L.CW_Unknow;
			
			lblCityOneName.text =  COCLocalization.L.CW_Unknow;
			lblCityTwoName.text = COCLocalization.L.CW_Unknow;
		}

					
	}
	
	
	void OnClick()
	{
		CW2RankAndTaskUI.instance.GotoRank(mForceID);
	}
}
