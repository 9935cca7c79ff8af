/*
 * Animates one building-operation button flying between a low and a high y position while fading
 * its child widgets. CommomUI calls Init to reset the button, then calls Play with a delay and a
 * target of 1 to fly in or 0 to fly out. LateUpdate waits out the delay, then moves a progress
 * value toward the target. It maps that value through CommomUI's curves to a position and an
 * alpha, and reports back through OnOperateFlyEnd. The collider stays off for the whole flight, so
 * the button cannot be clicked mid-animation.
 */
using System;
using UnityEngine;

public abstract class BuildingOperate : MonoBehaviour
{
	/// <summary>
	/// Each field starts at 0 and is set by reflection in CommomUI.Start to a single bit, so the
	/// fields can be combined into the mask passed to CommomUI.OnSelect.
	/// </summary>
	public struct Type
	{
		public static int OPERATE_Info;

		public static int OPERATE_Repair;

		public static int OPERATE_RepairAll;

		public static int OPERATE_Cancel;

		public static int OPERATE_Upgrade;

		public static int OPERATE_FinishNow;

		public static int OPERATE_Train;

		public static int OPERATE_Collect;

		public static int OPERATE_RequestArmy;

		public static int OPERATE_Research;

		public static int OPERATE_ViewEmpire;

		public static int OPERATE_Remove;

		public static int OPERATE_Sell;

		public static int OPERATE_Call;

		public static int OPERATE_SelectVol;

		public static int OPERATE_MulUpgrade;

		public static int OPERATE_CancelDefence;

		public static int OPERATE_ViewSmithy;

		public static int OPERATE_Rotate;

		public static int OPERATE_Speedup;

		public static int OPERATE_FillFood;

		public static int OPERATE_FillRed;

		public static int OPERATE_BuildSpeedUp;

		public static int OPERATE_FillDiamond;

		public static int OPERATE_EditAmbush;

		public static int OPERATE_TrainM;

		public static int OPERATE_SpeedupM;
	}

	protected EFBuilding mBuilding;

	protected Collider mCollider;

	private UIWidget[] mWidgets;

	private CommomUI mCommonUI;

	private bool mPlay;

	private Transform mTransform;

	private float mWaitingDuration;

	private float mCurrentValue;

	private float mTargetValue;

	private float mCachedTargetValue;

	public abstract string type
	{
		get;
	}

	/// <summary>
	/// The widgets, the CommomUI three parents up, the transform and the collider are looked up on
	/// the first call only; every call hides all widgets and snaps the button to the low position.
	/// </summary>
	public virtual void Init(EFBuilding building)
	{
		this.mBuilding = building;
		if (this.mWidgets == null)
		{
			this.mWidgets = base.GetComponentsInChildren<UIWidget>(true);
			this.mCommonUI = base.transform.parent.parent.parent.GetComponent<CommomUI>();
			this.mTransform = base.transform;
			this.mCollider = base.GetComponent<Collider>();
		}
		UIWidget[] array = this.mWidgets;
		for (int i = 0; i < array.Length; i++)
		{
			UIWidget uIWidget = array[i];
			uIWidget.alpha = 0f;
		}
		Vector3 localPosition = this.mTransform.localPosition;
		localPosition.y = this.mCommonUI.m_BOLowPosition;
		this.mTransform.localPosition = localPosition;
	}

	protected virtual void Awake()
	{
	}

	/// <summary>
	/// The target is held back until the delay runs out, so staggered buttons stay still until
	/// their turn.
	/// </summary>
	public void Play(float waitDur, float targetValue)
	{
		this.mWaitingDuration = waitDur;
		this.mCachedTargetValue = targetValue;
		this.mPlay = true;
		this.mCollider.enabled = false;
	}

	public void Reset()
	{
		this.mCurrentValue = 0f;
		this.mTargetValue = 0f;
	}

	protected abstract void OnClick();

	protected virtual void LateUpdate()
	{
		if (!this.mPlay)
		{
			return;
		}
		// A delay of 0 still passes through this branch once: the first frame drives it negative
		// and releases the target, and the move below runs in that same frame.
		if (this.mWaitingDuration >= 0f)
		{
			this.mWaitingDuration -= Time.deltaTime;
			if (this.mWaitingDuration < 0f)
			{
				this.mTargetValue = this.mCachedTargetValue;
			}
		}
		else if (this.mCurrentValue == this.mTargetValue)
		{
			this.mPlay = false;
			this.mCollider.enabled = true;
			this.mCommonUI.OnOperateFlyEnd(this, this.mTargetValue);
			return;
		}
		if (this.mCurrentValue != this.mTargetValue)
		{
			// Progress moves at m_BOFlyDeltaValue per second; at 4 per second with 0.02 s frames
			// each step is 0.08, so going from 0 to 1 takes 13 frames.
			this.mCurrentValue = Mathf.MoveTowards(this.mCurrentValue, this.mTargetValue, this.mCommonUI.m_BOFlyDeltaValue * Time.deltaTime);
			float num = this.mCommonUI.m_BOAnimationCurve.Evaluate(this.mCurrentValue);
			Vector3 localPosition = this.mTransform.localPosition;
			localPosition.y = this.mCommonUI.m_BOLowPosition + num * (this.mCommonUI.m_BOHighPosition - this.mCommonUI.m_BOLowPosition);
			this.mTransform.localPosition = localPosition;
			float num2 = this.mCommonUI.m_BOAlphaAnimationCurve.Evaluate(this.mCurrentValue);
			UIWidget[] array = this.mWidgets;
			for (int i = 0; i < array.Length; i++)
			{
				UIWidget uIWidget = array[i];
				uIWidget.alpha = num2;
			}
		}
	}
}
