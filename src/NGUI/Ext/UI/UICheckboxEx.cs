/*
 * Toggles a checkbox on click, or acts as a radio button when radioButtonRoot groups it with other
 * UICheckboxEx components, unchecking the rest when it becomes checked. Awake resolves the group
 * and the tween targets and records the base scale, then Start applies startsChecked. The checked
 * state drives the check sprite, goDisplays and an enlarged scale, while hover tweens scale and
 * color only on unchecked buttons.
 */
using UnityEngine;
using System;

/// <summary>
/// 单选钮。
/// </summary>
public class UICheckboxEx : MonoBehaviour
{
	private enum Ck_Status{
		Normal = 0,
		Checked,
	}
	
#region 状态变化处理
	/// <summary>
	/// 状态变化时的处理事件。
	/// </summary>
	public Action<UICheckboxEx> onStateChanged;
#endregion

#region 经UI初始
	//! 需要显示/隐藏的对象.
	public GameObject[] goDisplays;

	/// <summary>
	/// 父节点。将一组相关单选钮设为同一父节点。
	/// </summary>
	public Transform radioButtonRoot;

	/// <summary>
	/// 背景。
    /// </summary>
    public UISprite backgroundSprite;
	/// <summary>
    /// 选择状态。
    /// </summary>
    public UISprite checkSprite;

	//! 出现以下情况时, 需要设置此值, 否则缩放效果无作用.
	//! (1)箭头按钮.
	public GameObject tweenScaleTarget;

	//! 启动后立即状态.
	//! {@value true 被选中状态;
	//! @value false 不被选中状态}.
	public bool startsChecked = true;
#endregion
	
	//! 缩放效果.
	public float duration = 0.2f;
	
	public bool useScale = true;
	
	public Vector3 scaleFrom = Vector3.one;
	
	public Vector3 scaleTo = new Vector3(1.05f, 1.05f, 1f);
	
	private Vector3 mScale = Vector3.one;
	
	//! 颜色改变效果.
	public bool useColor = false;
	
	public GameObject tweenColorTarget;
	
	public Color colorFrom = Color.white;
	
	public Color colorTo = Color.green;
	
	/// 确认是否被选中.
	private bool mChecked = false;
	
	private UICheckboxEx[] radioCks = null;
	
	private Transform cachedTransform;
	
	void Awake(){
		cachedTransform = transform;
		
		init();
	}
	
	void Start(){
		// This is assigned directly, so onStateChanged does not fire at startup; in a group where
		// several start checked, whichever runs Start last stays checked.
		mChecked = startsChecked;
		refreshUI();
	}
	
	void Update(){
		
	}
	
	private void OnClick(){
		IsChecked = !mChecked;
	}
	
	public bool IsChecked
	{
		get{return mChecked;}
		set{
			// In a group a false value is ignored, so clicking a checked radio button keeps it
			// checked, and only checking another member clears it.
			if(null == radioButtonRoot || value)
				Set(value);
		}
	}
	
	private void Set(bool isCk){
		mChecked = isCk;
		
		// This fires on every Set, including when the value does not change and when a sibling is
		// cleared by its group.
		if(null != onStateChanged)
			onStateChanged(this);
		
		refreshUI();
	}
	
	private void refreshUI()
	{
		if(useScale)
		{
			if(mChecked)
			{
				// For example, a base scale of (2,2,1) times a scaleTo of (1.05,1.05,1) gives
				// (2.1,2.1,1).
				tweenScaleTarget.transform.localScale = Vector3.Scale(mScale, scaleTo);
			}
			else{
				tweenScaleTarget.transform.localScale = mScale;
			}
		}
		
		// UI显示.
		checkSprite.gameObject.SetActive(mChecked);
		// 彼此排斥的选项
		if(mChecked && null != radioCks)
		{
			foreach(var ck in radioCks)
			{
				// The group array can include this component, so it is skipped here.
				if(ck != this)
					ck.Set(false);
			}
		}
		if(null != goDisplays){
			foreach(var go in goDisplays)
			{
				go.SetActive(mChecked);
			}
		}
	}
	
	protected virtual void OnHover (bool isOver)
	{
		// A checked button holds its enlarged scale, so hover leaves it alone.
		if(mChecked)
			return;
		
		if (useScale){
			TweenScale ts = TweenScale.Begin(tweenScaleTarget, duration, isOver ? Vector3.Scale(mScale, scaleTo) : mScale);
			ts.method = UITweener.Method.EaseInOut;
		}
		
		if (useColor){
			TweenColor tc = TweenColor.Begin(tweenColorTarget, duration, isOver ? colorTo : colorFrom);
			tc.method = UITweener.Method.EaseInOut;
		}
	}

	private void init()
	{
		if(null != radioButtonRoot)
		{
			// This includes inactive children, and the group is captured only once here, so
			// members added later are not unchecked.
			radioCks = radioButtonRoot.GetComponentsInChildren<UICheckboxEx>(true);
		}
		
		if(useScale){
			if(null == tweenScaleTarget){
				tweenScaleTarget = gameObject;
			}
			
			mScale = tweenScaleTarget.transform.localScale;
		}
		
		if(useColor && null == tweenColorTarget){
			tweenColorTarget = gameObject;
		}
	}
}
