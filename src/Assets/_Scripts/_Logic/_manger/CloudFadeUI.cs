using System;
using UnityEngine;

// 切换场景时的云层遮挡：FadeIn 云层合拢，FadeOut 云层散开，动画结束时调用 animEndDelegate
public class CloudFadeUI : MonoBehaviour
{
	public static CloudFadeUI instance;

	public GameObject proressCloud;		// 云层根节点
	public float fadeTime = 0.5f;		// 单次淡入/淡出时长（秒）
	public Action animEndDelegate;

	float mAlpha;
	int mDirection;		// 1 淡入，-1 淡出，0 静止

	public float alpha
	{
		get { return mAlpha; }
	}

	void Awake()
	{
		instance = this;
		mAlpha = (proressCloud != null && proressCloud.activeSelf) ? 1f : 0f;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	public static void FadeIn(Action onEnd)
	{
		instance.animEndDelegate = onEnd;
		instance.FadeIn();
	}

	public void FadeIn()
	{
		if (proressCloud != null)
			proressCloud.SetActive(true);
		mDirection = 1;
	}

	public void FadeOut()
	{
		mDirection = -1;
	}

	void Update()
	{
		if (mDirection == 0)
			return;

		mAlpha = Mathf.Clamp01(mAlpha + mDirection * Time.deltaTime / Mathf.Max(fadeTime, 0.0001f));
		if ((mDirection > 0 && mAlpha < 1f) || (mDirection < 0 && mAlpha > 0f))
			return;

		if (mDirection < 0 && proressCloud != null)
			proressCloud.SetActive(false);
		mDirection = 0;

		Action onEnd = animEndDelegate;
		animEndDelegate = null;
		if (onEnd != null)
			onEnd();
	}
}
