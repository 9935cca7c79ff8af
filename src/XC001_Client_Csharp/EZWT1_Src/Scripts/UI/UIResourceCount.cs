/*
 * Plays a floating resource amount that rises from a world point, fades out over about one second
 * of game time, and then clears itself. Init colours the label by resource type and resets the
 * timer. Update advances the timer, moves and fades the label, and calls Clear at the end.
 */
using UnityEngine;

public class ResourceCount : EFObjectUI
{

    private const float OFFEST_HEIGHT = 60;
	private const float ALPHA_TIME=0.8f;

    protected UILabel mCountLabel;

    protected Resource mResource;

    protected float mTime;
    protected Vector3 mOrginPos;

    public void Init(float yOffset, Resource resource, int count, Vector3 pos)
    {
        if (!(EFCamera.instance.activeSceneManager is XCBuildSceneManager))
            return;

        if (mObjectUI == null)
        {
            InitObjectUI(ObjectUIType.ResourceCount);
        }

        mActiveNextFrame = true;

        mTime = 0;
		
		//开始向上移动的高度，实际上是基于建筑/单位高度
        mYOffset = yOffset;
        mResource = resource;

        mOrginPos = pos;

        if (mCountLabel == null)
        {
            mCountLabel = mObjectUI.ui.transform.FindChild("Label").GetComponent<UILabel>();
        }
		
		if(resource==Resource.RESOURCE_Gold) {
			mCountLabel.color=Color.yellow;
		}else if(resource==Resource.RESOURCE_Food) {
			mCountLabel.color=Color.white;
		}else{
			mCountLabel.color=new Color(0.792f,0.757f,0);
		}
		
		mCountLabel.text = count.ToString();
    }

    protected override void UpdateWorldPos()
    {
        // Anchored to the point passed to Init rather than to this object's transform, and raised
        // by the offset plus 1.5.
        mPos = mOrginPos;
        mPos.y += mYOffset+1.5f;
    }

    protected override void Update()
    {
        base.Update();

        if (mObjectUI == null)
        {
            return;
        }

        mTime += Time.deltaTime;
        // Clamping at 1 lets the end test below match exactly.
        mTime = Mathf.Clamp(mTime, 0, 1);

        Vector3 offset = Vector3.Lerp(Vector3.zero, new Vector3(0, OFFEST_HEIGHT, 0), mTime);

        mObjectUI.ui.transform.localPosition += offset * EFCamera.instance.GetOrthographicSizeRatio();
		
		//0.8s之后才开始渐变
		if(mTime>ALPHA_TIME) {
			// Fades over the last 0.2 of the timer: at 0.9 the alpha is 1 - 0.1/0.2 = 0.5.
			mCountLabel.alpha=1-(mTime-ALPHA_TIME)/(1-ALPHA_TIME);
		}

		// 播放完成!
		if(Mathf.Abs(mTime-1)<Mathf.Epsilon) {
			Clear();
		}
    }

    public override void Clear()
    {
        base.Clear();

        if (mCountLabel != null)
        {
            mCountLabel.text = string.Empty;
            mCountLabel = null;
        }
		
    }
}
