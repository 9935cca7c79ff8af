/*
 * Drives the side button for the online-time reward. Start reads the next reward's time threshold
 * from the settings table, or hides the button once the step index reaches the end of that table.
 * Update refreshes every half second, showing the tips object once the threshold is passed and a
 * countdown otherwise.
 */
using UnityEngine;

public class OnlineBonusClick : MonoBehaviour
{
	//左侧UI显示的剩余时间需要显示到下一次可领取奖励的时间
	public UILabelEx lblLeftTime;
	
	public GameObject tips;
	
	int nextBounsTime;
	int onlineNextStep;
	float delatTime;
	
	

	public void Start ()
	{
		onlineNextStep =(int) XCPlayerManager.instance.OnlineRewardStep;
         if (onlineNextStep < GameSettingAssets.Instance.onlineBounsData.Length)
        {
			gameObject.SetActive(true);
            GameSettingAssets.CSOnlineBouns oo = GameSettingAssets.Instance.onlineBounsData[onlineNextStep];
            nextBounsTime = (int)oo.bounsTime;	
			
		UpdateTimeTips();
		}
		else
		{
			gameObject.SetActive(false);			
		}
	}
	
	
	
	void Update() 
	{
		 delatTime += Time.deltaTime;
        if (delatTime > 0.5f)
        {
            UpdateTimeTips();
            delatTime = 0;
        }
		
	}

    void UpdateTimeTips()
    {
        if (XCPlayerManager.instance.GetOnlineTime() > nextBounsTime)
        {
			tips.SetActive(true);
			lblLeftTime.gameObject.SetActive(false);
        }
        else
        {
			tips.SetActive(false);
			lblLeftTime.gameObject.SetActive(true);
			// For example, a 600-second threshold with 450 seconds online shows 150 seconds in
			// short format.
			lblLeftTime.text = EFUtility.ConvertToStringShort2(nextBounsTime - XCPlayerManager.instance.GetOnlineTime());
        }
    }
	
	
}
