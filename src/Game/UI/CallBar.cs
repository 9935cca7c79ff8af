/*
 * Shows a countdown bar with a hero icon above an object, in the build scene only. Init stores the
 * end stamp and the total duration, takes a pooled element and caches the icon, slider and time
 * label. Each Update works out the seconds left from the server time stamp, fills the slider and
 * formats the label. Clear drops the cached parts together with the element.
 */
using UnityEngine;
using ValvaTix;

public class CallBar : EFObjectUI
{
	protected UISprite mIcon;
	protected UISlider mSlider;
	protected UILabel mTime;
	
	/// <summary>
	/// These are whole seconds on the same scale as EFGlobal.ServerTimeStamp: mEndTime is an
	/// absolute stamp and mTotalTime is a duration.
	/// </summary>
	protected int mLeftTime;
	protected int mTotalTime;
	protected int mEndTime;
	
	public int leftTime
	{
		get
		{
			return mLeftTime;
		}	
	}
	
	/// <summary>
	/// Returns the last text shown, or an empty string before Init has found the label.
	/// </summary>
	public string timeText
	{
		get
		{
			string text = string.Empty;
			if(mTime != null)
			{
				text = mTime.text;
			}
			return text;
		}
	}

	public void Init(float yOffset, int callEndTime, int callTime, EFObjectID objectID)
	{
		if(!(EFCamera.instance.activeSceneManager is XCBuildSceneManager)) return;
		
		mYOffset = yOffset;
		mEndTime = callEndTime;
		mTotalTime = callTime;
		
		if(mObjectUI == null)
		{
			InitObjectUI(ObjectUIType.CallBar);
		}
		
		mActiveNextFrame = true;
		
		if(mIcon == null)
		{
			Transform iconTrans = mObjectUI.ui.transform.FindChild("IconRoot/Icon");
			mIcon = iconTrans.GetComponent<UISprite>();
		}
		HeroBasePredefinedData heroData = EFUtility.GetHeroPreData().GetData(objectID);
		// The hero's predefined name is used as the sprite name.
		mIcon.spriteName = heroData.name;
		mIcon.MakePixelPerfect();
		
		if(mSlider == null)
		{
			Transform sliderTrans = mObjectUI.ui.transform.FindChild("Progress Bar");
			mSlider = sliderTrans.GetComponent<UISlider>();
		}
		if(mTime == null)
		{
			Transform timeTrans = mObjectUI.ui.transform.FindChild("Time");
			mTime = timeTrans.GetComponent<UILabel>();
		}
	}
	
	protected override void Update()
	{
		base.Update();
		
		// base.Update runs first and may switch the element on; this check skips the countdown
		// when no element is held.
		if(mObjectUI == null) return;
		
		mLeftTime = mEndTime - (int)EFGlobal.ServerTimeStamp;
		// The bar fills as time passes: with a total of 60 and 15 seconds left, it shows 1 - 15/60
		// = 0.75.
		mSlider.sliderValue = 1.0f - (float)mLeftTime/(float)mTotalTime;
		
		string text = EFUtility.ConvertToString(mLeftTime);
		mTime.text = text;
	}
	
	public override void Clear()
	{
		base.Clear();
		mIcon = null;
		mSlider = null;
		mTime = null;
	}
}
