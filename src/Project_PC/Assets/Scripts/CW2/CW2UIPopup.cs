/*
 * Keeps at most one popup shown at a time through the static current popup. Popup pulls the
 * previous one back, then slides the new one from its pullback height to its popup height over 0.2
 * seconds. PullbackAll retracts the current popup. Each popup hides itself on Awake, and Pullback
 * either deactivates at once or tweens back and deactivates when the tween ends.
 */
using UnityEngine;

public class CW2UIPopup : MonoBehaviour
{
	public float m_PullbackVerticlePosition;

	public float m_PopupVerticlePosition;

	private static CW2UIPopup sCurrentPopupUI;

	private GameObject mGameObject;

	private Transform mTransform;

	public static void Popup(CW2UIPopup ui)
	{
		// Asking for the popup that is already shown does nothing, so its slide does not replay.
		if (!(sCurrentPopupUI == ui))
		{
			PullbackAll();
			sCurrentPopupUI = ui;
			ui.Popup();
		}
	}

	public static void PullbackAll(bool immediate = false)
	{
		if (!(sCurrentPopupUI == null))
		{
			sCurrentPopupUI.Pullback(immediate);
			sCurrentPopupUI = null;
		}
	}

	protected virtual void Awake()
	{
		mGameObject = base.gameObject;
		mTransform = base.transform;
		mGameObject.SetActive(false);
	}

	private void Popup()
	{
		// Handles a call that arrives before Awake has cached the object and transform.
		if (mGameObject == null)
		{
			mGameObject = base.gameObject;
			mTransform = base.transform;
		}
		if (!mGameObject.activeSelf)
		{
			mGameObject.SetActive(true);
		}
		mTransform.localPosition = new Vector3(0f, m_PullbackVerticlePosition, 0f);
		TweenPosition tweenPosition = TweenPosition.Begin(mGameObject, 0.2f, new Vector3(0f, m_PopupVerticlePosition, 0f));
		// Clears the handler left by Pullback, so the end of this slide does not deactivate the
		// popup.
		tweenPosition.onFinished = null;
	}

	public void Pullback(bool immediate)
	{
		// A popup that is already hidden is left alone.
		if (!mGameObject.activeSelf)
		{
			return;
		}
		if (immediate)
		{
			mGameObject.SetActive(false);
			return;
		}
		TweenPosition tweenPosition = TweenPosition.Begin(mGameObject, 0.2f, new Vector3(0f, m_PullbackVerticlePosition, 0f));
		tweenPosition.onFinished = OnPullbackFinished;
	}

	private void OnPullbackFinished(UITweener tween)
	{
		mGameObject.SetActive(false);
	}
}
