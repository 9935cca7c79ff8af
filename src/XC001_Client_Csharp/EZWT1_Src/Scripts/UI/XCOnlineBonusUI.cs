/*
 * Runs the online-time reward panel. Init opens it and loads the current step's time and gem
 * amount. UpdateTimeTips runs every half second, greying and disabling the claim button until
 * online time passes the threshold. A claim sends the current step to the server. On success, the
 * callback shows the gems, advances the step, reloads the panel for the next step and calls Start
 * on the build UI's online bonus button.
 */
using UnityEngine;

public class OnlineBonusUI : CocUIBase
{
	public UILabel lblDimondNum;
	public UILabel lblLeftTime; //倒计时
	public UISprite sprButton;
	public BoxCollider sprCollider;
		
	int nextBounsTime;//下一次奖励需要的时间
	int nextBounsGem;//下一次的数量
	int onlineNextStep;
	float delatTime;
	
    public void Init()
    {	
		Open (true);
		
		//下一次奖励的时间	
		onlineNextStep =(int) XCPlayerManager.instance.OnlineRewardStep;
         if (onlineNextStep < GameSettingAssets.Instance.onlineBounsData.Length)
        {
            GameSettingAssets.CSOnlineBouns oo = GameSettingAssets.Instance.onlineBounsData[onlineNextStep];
            nextBounsTime = (int)oo.bounsTime;
			nextBounsGem = (int)oo.bounsGem;
			lblDimondNum.text = nextBounsGem.ToString();
		
		UpdateTimeTips();
		
        gameObject.SetActive(true);
		}
		else
		{
			gameObject.SetActive(false);			
		}
	}

    void UpdateTimeTips()
    {
        if (XCPlayerManager.instance.GetOnlineTime() > nextBounsTime)
        {
			lblLeftTime.gameObject.SetActive(false);
			sprButton.grayScale =0;
			sprCollider.enabled =true;
        }
        else
        {
			lblLeftTime.gameObject.SetActive(true);
			lblLeftTime.text = string.Format (COCLocalization.L.MSG_LeftTime,EFUtility.ConvertToStringShort2(nextBounsTime - XCPlayerManager.instance.GetOnlineTime()));
			
			sprButton.grayScale =1;
			sprCollider.enabled =false;
        }
    }

	
	void OnClickClose()
	{
		gameObject.SetActive(false);
	}
	
	void OnClickClaim()
	{	
		
		// Sends the unclaimed step index; the result arrives in OnClickClaimCallBack.
		new ValvaTix.EvtRewardOnline((int)XCPlayerManager.instance.OnlineRewardStep,OnClickClaimCallBack);
	}
	
	protected override void Update() 
	{
		base.Update();
		enabled =true;
		delatTime += Time.deltaTime;
        if (delatTime > 0.5f)
        {
            UpdateTimeTips();
            delatTime = 0;
        }
		
	}
	
	void OnClickClaimCallBack(bool ret,int gem)
	{
		if(ret)
		{
			EFGlobal.instance.popupItems.pushResource(EFObjectID.GID_DIAMOND, nextBounsGem, COCLocalization.L.DAILY_MailGet, 2f);
			// The step must advance before Init so that Init reads the next table entry; past the
			// last entry, Init hides the panel.
			XCPlayerManager.instance.OnlineRewardStep++;
			// The gem total comes from the server's reply, while the popup above shows the locally
			// stored amount.
			XCPlayerManager.instance.Player.InitGem(gem);
			
			Init();

			BrareVioManager.instance.buildUI.onlineBounsButton.Start();
			
		}
	}
	
}
