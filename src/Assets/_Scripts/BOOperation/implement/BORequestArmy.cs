/*
 * Runs the troop request button for an EmpireCastle as a three-state machine: Request allows a
 * request, while Full and InInterval grey the button and make a click show a tip instead. Init
 * picks the state from the castle's fullness and the time since its last request, a successful
 * click stamps lastRequestTime and enters InInterval, and Update counts the interval down each
 * frame and returns to Request when it runs out.
 */
using UnityEngine;

public class BORequestArmy : BuildingOperate
{
	public enum State
	{
		Request,
		Full,
		InInterval,
	};

	public UISprite bg;
	public UILabelEx lblInfo;
	public UILabelEx lblNext;
	public UILabelEx lblTime;

	private State		mState;
	private EmpireCastle castle;

	protected override void OnClick()
	{
		if (mState == State.Full)
		{
			EFGlobal.instance.popupTips.PushTip(COCLocalization.L.SCM_CASTLEFULL);
			return;
		}
		else if (mState == State.InInterval)
		{
			EFGlobal.instance.popupTips.PushTip(COCLocalization.L.SCM_WAITFORDONATE);
			return;
		}
		else if (castle != null)
		{
			EFGlobal.instance.RequestArmy(castle.curHoursed, castle.housingSpace);
			EFGlobal.instance.popupTips.PushTip(COCLocalization.L.SCM_TROOPREQUEST);

			castle.lastRequestTime = (int)EFGlobal.ServerTimeStamp;

			NextRequest();
		}
	}

	public override void Init(EFBuilding building)
	{
		base.Init(building);

		castle = building as EmpireCastle;

		if (castle == null)
		{
			return;
		}

		// Registers the full-castle callback only when none is set, so a handler already attached
		// is kept.
		if (castle.castleFullEventHandler == null)
		{
			castle.castleFullEventHandler = new EmpireCastle.CastleFullEventHandler(CastleFullEventHandler);
		}

		if (castle.fullHoused)
		{
			CastleFull();
		}
		else
		{
			// Elapsed server time below requestInterval means the wait is still running.
			if ((int)(EFGlobal.ServerTimeStamp - castle.lastRequestTime) < castle.requestInterval)
			{
				NextRequest();
			}
			else
			{
				CanRequest();
			}
		}
	}

	private void CastleFullEventHandler()
	{
		CastleFull();
	}

	private void RequestIntervalOver()
	{
		CanRequest();
	}

	private void NextRequest()
	{
		lblInfo.gameObject.SetActive(false);
		lblNext.gameObject.SetActive(true);
		lblTime.gameObject.SetActive(true);
		lblNext.localizationId = "PM_NEXTREQUEST";
		mState = State.InInterval;
		bg.grayScale = 1;
	}

	private void CastleFull()
	{
		lblInfo.gameObject.SetActive(false);
		lblNext.gameObject.SetActive(true);
		lblTime.gameObject.SetActive(false);
		lblNext.localizationId = "PM_CASTLEFULL";
		mState = State.Full;
		bg.grayScale = 1;
	}

	private void CanRequest()
	{
		lblInfo.gameObject.SetActive(true);
		lblNext.gameObject.SetActive(false);
		lblTime.gameObject.SetActive(false);
		mState = State.Request;
		bg.grayScale = 0;
	}

	void Update()
	{
		if (mState == State.InInterval)
		{
			// With requestInterval 600, lastRequestTime 1000 and server time 1450, leftTime is
			// 150; at 0 or below the button switches back to Request.
			int leftTime = castle.requestInterval - (int)(EFGlobal.ServerTimeStamp - castle.lastRequestTime);
			lblTime.text = EFUtility.ConvertToString(leftTime);
			if (leftTime <= 0)
			{
				CanRequest();
			}
		}
	}

	public override string type { get { return "OPERATE_RequestArmy"; } }
}
