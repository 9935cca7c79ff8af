/*
 * Shows an upgrade progress bar and countdown in the build scene. Init stores the end time and
 * duration and finds the slider and time label. Update fills the slider with the elapsed share
 * (0.5 with 30 of 60 seconds left), writes the time, and sends CompleteUpgrade to the object's
 * components once no time is left.
 */
using UnityEngine;

public class UpgradeBar : EFObjectUI
{

    protected UISlider mSlider;
    protected UILabel mTime;

    protected int mTotalTime;
    protected long mEndTime;
	
	

    public int leftTime
    {
        get
        {
            // Seconds left by server time, floored at zero.
            long t = mEndTime - EFGlobal.ServerTimeStamp;
            if (t < 0) t = 0;

            return (int)t;
        }
    }

    public void Init(float yOffset, long upgradeEndTime, int upgradeTime)
    {
        if (!(EFCamera.instance.activeSceneManager is XCBuildSceneManager))
            return;
		
        mYOffset = yOffset;
        mEndTime = upgradeEndTime;
        mTotalTime = upgradeTime;


        if (mObjectUI == null)
        {
            InitObjectUI(ObjectUIType.UpgradeBar);
        }

        mActiveNextFrame = true;

        if (mSlider == null)
        {
            Transform trans = mObjectUI.ui.transform.FindChild("Progress Bar");
            mSlider = trans.GetComponent<UISlider>();
        }

        if (mTime == null)
        {
            Transform trans = mObjectUI.ui.transform.FindChild("Time");
            mTime = trans.GetComponent<UILabel>();
        }
    }

    protected override void Update()
    {
        base.Update();

        if (mObjectUI == null)
        {
            return;
        }

        int lt = this.leftTime;
        mSlider.sliderValue = 1.0f - (float)lt / (float)mTotalTime;

        string timeText = EFUtility.ConvertToString(lt);
        mTime.text = timeText;
        
        if (lt <= 0)
        {
            // Sent on every frame while no time is left; with Unity's default options, SendMessage
            // logs an error if no component receives it.
            gameObject.SendMessage("CompleteUpgrade");
        }
    }

    public override void Clear()
    {
        base.Clear();
        mSlider = null;
        mTime = null;
    }
}
