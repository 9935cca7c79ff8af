/// <summary>
/// Keeps at most one CWUIPopup shown at a time through a static current reference. Showing a popup
/// pulls back the previous one, then slides the new one over 0.2 seconds from its pullback height
/// to its popup height. Pulling back slides it down again and deactivates it when the tween ends.
/// </summary>
public class CWUIPopup : UnityEngine.MonoBehaviour
{
	public float m_PullbackVerticlePosition;

	public float m_PopupVerticlePosition;

	private static CWUIPopup sCurrentPopupUI;

	private UnityEngine.GameObject mGameObject;

	private UnityEngine.Transform mTransform;

	public static void Popup(CWUIPopup ui)
	{
		// Showing the current popup again does nothing, so its slide is not replayed.
		if (CWUIPopup.sCurrentPopupUI == ui)
		{
			return;
		}
		CWUIPopup.PullbackAll(false);
		CWUIPopup.sCurrentPopupUI = ui;
		ui.Popup();
	}

	public static void PullbackAll(bool immediate = false)
	{
		if (CWUIPopup.sCurrentPopupUI != null)
		{
			CWUIPopup.sCurrentPopupUI.Pullback(immediate);
			CWUIPopup.sCurrentPopupUI = null;
		}
	}

	protected virtual void Awake()
	{
		this.mGameObject = base.gameObject;
		this.mTransform = base.transform;
		// Popups start hidden until Popup activates them.
		this.mGameObject.SetActive(false);
	}

	private void Popup()
	{
		// Fallback for a popup that has not been through Awake yet.
		if (this.mGameObject == null)
		{
			this.mGameObject = base.gameObject;
			this.mTransform = base.transform;
		}
		if (!this.mGameObject.activeSelf)
		{
			this.mGameObject.SetActive(true);
		}
		this.mTransform.localPosition = new UnityEngine.Vector3(0f, this.m_PullbackVerticlePosition, 0f);
		TweenPosition tweenPosition = TweenPosition.Begin(this.mGameObject, 0.2f, new UnityEngine.Vector3(0f, this.m_PopupVerticlePosition, 0f));
		// Clears the deactivate callback that a previous pullback left on the tweener; otherwise
		// it would hide the popup after it slides in.
		tweenPosition.onFinished = null;
	}

	public void Pullback(bool immediate)
	{
		if (!this.mGameObject.activeSelf)
		{
			// Already hidden, so there is nothing to animate.
			return;
		}
		if (immediate)
		{
			this.mGameObject.SetActive(false);
		}
		else
		{
			TweenPosition tweenPosition = TweenPosition.Begin(this.mGameObject, 0.2f, new UnityEngine.Vector3(0f, this.m_PullbackVerticlePosition, 0f));
			tweenPosition.onFinished = new UITweener.OnFinished(this.OnPullbackFinished);
		}
	}

	private void OnPullbackFinished(UITweener tween)
	{
		this.mGameObject.SetActive(false);
	}
}
