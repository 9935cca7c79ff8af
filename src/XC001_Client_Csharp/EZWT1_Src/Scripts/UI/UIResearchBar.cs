/*
 * Shows a research progress bar with an icon and a countdown in the build scene. Init stores the
 * end time and duration and looks up the icon, slider and time label. Each Update computes the
 * seconds left from the server timestamp, fills the slider and writes the text. Once time runs
 * out, it calls CompleteResearch on a Laboratory on the same object.
 */
using UnityEngine;

public class ResearchBar : EFObjectUI
{

    protected UISprite mIcon;
    protected UISlider mSlider;
    protected UILabel mTime;

    protected int mTotalTime;
    protected long mEndTime;

    public int leftTime
    {
        // Seconds until mEndTime by server time, clamped at zero so that overdue research reads 0.
        get
        {
            long t = mEndTime - EFGlobal.ServerTimeStamp;
            if (t < 0) t = 0;
            return (int)t;
        }
    }

    public string timeText
    {
        get
        {
            string text = string.Empty;
            if (mTime != null)
            {
                text = mTime.text;
            }
            return text;
        }
    }


    public void Init(float yOffset, long researchEndTime, int researchTime, EFObjectID objectID)
    {
        if (!(EFCamera.instance.activeSceneManager is XCBuildSceneManager))
            return;

        mYOffset = yOffset;
        mEndTime = researchEndTime;
        mTotalTime = researchTime;


        if (mObjectUI == null)
        {
            InitObjectUI(ObjectUIType.ResearchBar);
        }

        mActiveNextFrame = true;

        if (mIcon == null)
        {
            Transform trans = mObjectUI.ui.transform.FindChild("IconRoot/Icon");
            mIcon = trans.GetComponent<UISprite>();
        }


        // Ids 801 to 804 take their icon from temple data; every other id uses the avatar data's
        // name as the sprite name.
        if ((int)objectID > 800 && (int)objectID < 805)//元素神庙
        {
            TemplePre templePreData = EFUtility.GetTemplePreData().GetData(objectID);
            mIcon.spriteName = templePreData.iconName;
        }
        else
        {
            AvatarBasePredefinedData heroPredefinedData = EFUtility.GetAvatarPredefinedData().GetData(objectID);
            mIcon.spriteName = heroPredefinedData.name;
        }

        mIcon.MakePixelPerfect();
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
	
	protected override void Update() {
		
		base.Update();
		
		if(mObjectUI==null) {
			return;
		}
		
		int lt=this.leftTime;
		
        // The fill is the elapsed share: with mTotalTime at 100 and 25 seconds left, the slider
        // shows 0.75.
        mSlider.sliderValue = 1.0f - (float)lt / (float)mTotalTime;

        string timeText = EFUtility.ConvertToString(lt);
        mTime.text = timeText;
		
		// This runs on every frame in which no time is left and the UI exists.
		if(lt<=0){
			var buildingUI = base.gameObject.GetComponent<Laboratory>();
			
			if(buildingUI!=null) {
				buildingUI.CompleteResearch();
			}
			
		}
	}

    public override void Clear()
    {
        base.Clear();
        mIcon = null;
        mSlider = null;
        mTime = null;
    }
}
