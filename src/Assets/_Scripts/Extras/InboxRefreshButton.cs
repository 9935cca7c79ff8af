/*
 * Spins the button when clicked and may request a mail refresh. The component's enabled flag
 * doubles as the spinning state, so Update runs only during the animation.
 */
using UnityEngine;
using EZProtocol;

public class InboxRefreshButton : MonoBehaviour
{
	const float m_Interval = 15.0f;
	Transform mTransform;
	float mTime;
	float mLastRefreshTime;

	public float m_RotateAngle = 360 * 3;
	public float m_Duration = 2.0f;
	public bool NeedEvent = true;
	void Start()
	{
		mTransform = transform;
		mLastRefreshTime = 0;
		enabled = false;
	}

	void Update()
	{
		mTime += Time.deltaTime;
		float t = Mathf.Clamp01(mTime / m_Duration);

		float angle = Mathf.Lerp(0, m_RotateAngle, t);
		mTransform.localRotation = Quaternion.Euler(0, 0, angle);
		// Clamp01 makes t exactly 1 once the duration has passed, which ends the spin and resets
		// the rotation.
		if (t == 1.0f)
		{
			mTransform.localRotation = Quaternion.identity;
			enabled = false;
		}
	}

	void OnClick()
	{
		if( NeedEvent )
		{
			// A click while spinning is ignored.
			if (enabled == true)
				return;
			
			enabled = true;
			mTime = 0;
			
			// With 10 or more mails, only the inbox view is refreshed and no request is made.
			if (XCPlayerManager.instance.mails.Count >= 10)
			{
				EmpireAndRankUI.instance.InboxRefreshed();
				return;
			}
			
			float timer = Time.realtimeSinceStartup;
			// Requests are limited to one per 15 seconds of real time; quicker clicks only spin
			// the button.
			if (timer - mLastRefreshTime >= m_Interval)
			{
				EFGameManager.instance.UpdateAllMails(false);
				mLastRefreshTime = timer;
			}
		}
		else
		{
			enabled = true;
			mTime = 0;
		}
	}
}
