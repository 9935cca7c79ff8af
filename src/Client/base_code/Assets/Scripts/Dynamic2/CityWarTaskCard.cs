/*
 * Shows one city-war task for a force and keeps its timer and claim button current. Init fills the
 * fixed fields from ForceTaskData, and Update calls UpdateTimeStatus every frame, reading the war
 * status and battle end time from CityWar2Data.Instance. OnClickGet sends EvtRewardTask for the
 * city. A successful AfterReward marks the task as claimed, so the next frame shows the claimed
 * state.
 */
using UnityEngine;
using ValvaTix;

/// <summary>
/// The card of the force mission.
/// </summary>
public class CW2ForceTaskCard : MonoBehaviour 
{
	public UILabelEx cityName;
	public UILabelEx timeLeft;
	public UILabelEx medalNum;
	public UILabelEx rewardNum;
	public BoxCollider btnGetCollider;
    public UISprite bteGetBG;
	public GameObject statusSuccess;
	public GameObject statusFailure;
	public UISprite sprForce;
	public UISprite sprAttack;
	public UISprite sprDefence;
	public UILabelEx lblButton;
    public UILabelEx lblNotReadyTips;

    private ForceTaskData mForceTaskData;

    public void Init(ForceTaskData data)
    {
        mForceTaskData = data;
        cityName.text = BattleChooseUI.instance.m_CityWar2Root.GetCityName((int)mForceTaskData.cityID);
        sprForce.spriteName = EFUtility.GetForceIcon(mForceTaskData.curForce);
        medalNum.text = data.curMedal.ToString();
        // The reward shown is half the medals rounded down: 7 medals give 3.
        rewardNum.text = Mathf.FloorToInt((int)data.curMedal * 0.5f).ToString();
        // A task whose force is the player's own shows the defence sprite; any other force shows
        // the attack sprite.
        if (mForceTaskData.curForce == XCPlayerManager.instance.Player.FORCE_ID)
        {
            sprAttack.gameObject.SetActive(false);
            sprDefence.gameObject.SetActive(true);
        }
        else
        {
            sprAttack.gameObject.SetActive(true);
            sprDefence.gameObject.SetActive(false);
        }
        UpdateTimeStatus();
    }

	void Update()
	{
		UpdateTimeStatus();
	}

	public void UpdateTimeStatus()
	{
        // Seconds left until mBattleEndTime. With an end time of 5000 and a server time of 4880
        // this is 120, which is passed to ConvertToString; a negative value shows the waiting text
        // instead.
        int time = (int)(CityWar2Data.Instance.mBattleEndTime - EFGlobal.ServerTimeStamp);
        switch (CityWar2Data.Instance.mWarStatus)
        {
            // Disabled and Require return early, leaving the button, status markers and button
            // label as they were.
            case CityWar2Data.Status.Disabled:
                timeLeft.text = COCLocalization.L.IET_REQ_CLOSED;
                lblNotReadyTips.gameObject.SetActive(false);
                return;
            case CityWar2Data.Status.Require:
                timeLeft.text = COCLocalization.L.MSG_WAITING;
                lblNotReadyTips.gameObject.SetActive(false);
                return;
            case CityWar2Data.Status.Ready:
                if (time < 0)
                {
                    timeLeft.text = COCLocalization.L.MSG_WAITING;
                }
                else
                {
                    timeLeft.text = string.Format(COCLocalization.L.CW_NextBattle2, EFUtility.ConvertToString(time));
                }

                // The default TaskStatus is treated as unclaimed, since AfterReward sets Get after
                // a successful claim. The claim button is enabled only for an unclaimed task of
                // the player's own force. This branch reads mForceTaskData, so Init must have run
                // before the status reaches Ready.
                if (mForceTaskData.curStatus == default(TaskStatus))
                {
                    if (mForceTaskData.curForce == XCPlayerManager.instance.Player.FORCE_ID)
                    {
                        btnGetCollider.enabled = true;
                        bteGetBG.grayScale = 0;
                        statusSuccess.gameObject.SetActive(true);
                        statusFailure.gameObject.SetActive(false);
                    }
                    else
                    {
                        statusSuccess.gameObject.SetActive(false);
                        statusFailure.gameObject.SetActive(true);
                        btnGetCollider.enabled = false;
                        bteGetBG.grayScale = 1;
                    }
                    lblButton.text = COCLocalization.L.CW_TaskGet;
                }
                else
                {
                    statusSuccess.gameObject.SetActive(false);
                    statusFailure.gameObject.SetActive(false);
                    btnGetCollider.enabled = false;
                    bteGetBG.grayScale = 1;
                    lblButton.text = COCLocalization.L.TK_AleadyGetReward;
                }
                btnGetCollider.gameObject.SetActive(true);
                lblNotReadyTips.gameObject.SetActive(false);
                break;
            // During the war the button is hidden and the not-ready tip is shown.
            case CityWar2Data.Status.War:
                if (time < 0)
                {
                    timeLeft.text = COCLocalization.L.MSG_WAITING;
                }
                else
                {
                    timeLeft.text = string.Format(COCLocalization.L.CW_EndBattle2, EFUtility.ConvertToString(time));
                }
                statusSuccess.gameObject.SetActive(false);
                statusFailure.gameObject.SetActive(false);
                btnGetCollider.enabled = false;
                bteGetBG.grayScale = 1;
                btnGetCollider.gameObject.SetActive(false);
                lblNotReadyTips.gameObject.SetActive(true);
                break;
        }
	}

	public void OnClickGet()
	{
        new EvtRewardTask((int)mForceTaskData.cityID, AfterReward);
	}

	public void AfterReward(bool ret)
	{
		if (ret)
		{
            // Only local state changes here. The next UpdateTimeStatus call in the Ready state
            // shows the already-claimed label and disables the button.
            mForceTaskData.curStatus = TaskStatus.Get;
		}
	}
}
