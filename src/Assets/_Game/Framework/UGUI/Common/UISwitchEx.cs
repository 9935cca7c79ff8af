/*
 * Cycles through a set of sprites so that only the one at the selected index is active, advancing
 * on each click and wrapping back to the first, and tweens scale and colour on hover. Awake fills
 * in default tween targets and the sprite list before anything else runs. Only click-driven
 * changes raise onStateChanged.
 */
using UnityEngine;
using System;


public class UISwitchEx : MonoBehaviour
{
	public Action<UISwitchEx> onStateChanged;
	public UISprite[] selectedSprites;
	public float duration = 0.2f;
	public bool useScale = true;
	public Vector3 scaleFrom = Vector3.one;
	public Vector3 scaleTo = new Vector3(1.05f, 1.05f, 1f);
	public GameObject tweenScaleTarget;
	public bool useColor = false;
	public GameObject tweenColorTarget;
	public Color colorFrom = Color.white;
	public Color colorTo = Color.green;

	private Vector3 mScale = Vector3.one;
	private int mSelIndex = 0;

	public int SelectedIndex {
		get {
			return mSelIndex;
		}
	}

	/// <summary>
	/// Changes the shown sprite without raising onStateChanged. Passing the current index returns
	/// early.
	/// </summary>
	public void setSelected(int index) {
		if (index == mSelIndex) {
			return;
		}
		mSelIndex = index;
		setShowSprite();
	}

	void Awake()
	{
		init();
	}

	void OnClick()
	{
		++mSelIndex;
		if (mSelIndex >= selectedSprites.Length)
		{
			mSelIndex = 0;
		}
		Set();
	}

	void Set() {
		setShowSprite();
		if (onStateChanged != null)
		{
			onStateChanged(this);
		}
	}
	
	/// <summary>
	/// Hover scales the target to its Awake-time scale multiplied by scaleTo, so a base of (2,2,1)
	/// becomes (2.1,2.1,1). Leaving returns the target to that base.
	/// </summary>
	protected virtual void OnHover(bool isOver)
	{
		if (useScale)
		{
			TweenScale tweenScale = TweenScale.Begin(tweenScaleTarget, duration, isOver ? Vector3.Scale(mScale, scaleTo) : mScale);
			tweenScale.method = UITweener.Method.EaseInOut;
		}
		if (useColor)
		{
			TweenColor tweenColor = TweenColor.Begin(tweenColorTarget, duration, isOver ? colorTo : colorFrom);
			tweenColor.method = UITweener.Method.EaseInOut;
		}
	}

	private void init() {
		if (useScale)
		{
			if (null == tweenScaleTarget)
			{
				tweenScaleTarget = gameObject;
			}
			// Captured once, so hover tweens always return to the scale the target had at Awake.
			mScale = tweenScaleTarget.transform.localScale;
		}

		if (useColor && (null == tweenColorTarget))
		{
			tweenColorTarget = gameObject;
		}

		if (selectedSprites == null) {
			selectedSprites = GetComponentsInChildren<UISprite>(true);
		}
		setShowSprite();
	}

	private void setShowSprite() {
		int i = 0;
		for (i = 0; i < selectedSprites.Length; i++)
		{
			if (i == mSelIndex)
			{
				selectedSprites[i].gameObject.SetActive(true);
			}
			else
			{
				selectedSprites[i].gameObject.SetActive(false);
			}
		}
	}
}
