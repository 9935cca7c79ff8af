/*
 * Animates a task bubble through four states advanced in Update: Show moves Closed to Opening,
 * Hide moves Opening or Opened to Closing, and Closing ends in Closed or, if text was cached
 * meanwhile, reopens with that text. Show(RuntimeTask) writes the text directly when closed and
 * otherwise caches it, so a visible bubble shrinks and returns with the new text. HideForMoment
 * arms mTillTime so the Closed state reopens the bubble 15 seconds later.
 */
using UnityEngine;

public class TaskPopBubbleUI : MonoBehaviour
{
	public enum State : int
	{
		Closed		=	0,
		Closing		=	1,
		Opening		=	2,
		Opened		=	3,
	}

	public UISprite m_Bubble;
	public UILabel m_Text;

	public AnimationCurve m_Curve;
	public float m_Duration;

	State mState;
	float mTime;

	string mCachedText;
	/// <summary>
	/// Stays at float.MaxValue unless HideForMoment arms it, so Closed never reopens by itself.
	/// </summary>
	float mTillTime = float.MaxValue;

	Transform mTransform;

	RuntimeTask mData;

	void Update()
	{
		mTime += Time.deltaTime;
		float ratio = Mathf.Clamp01(mTime / m_Duration);

		switch (mState)
		{
		case State.Opening:
			{
				float scale = m_Curve.Evaluate(ratio);
				// Keeps the scale off zero; rotation follows scale, e.g. 0.5 gives -45 degrees and
				// 1 gives 0.
				if (scale < 0.01f)
				{
					scale = 0.01f;
				}
				mTransform.localScale = new Vector3(scale, scale, 1);
				mTransform.localRotation = Quaternion.Euler(0, 0, scale*90-90);

				if (ratio == 1)
				{
					mTransform.localScale = Vector3.one;
					mTransform.localRotation = Quaternion.Euler(0, 0, 0);
					mState = State.Opened;
				}
			}
			break;
		case State.Closing:
			{
				// Plays the curve backwards, so closing retraces the opening.
				float scale = m_Curve.Evaluate(1f - ratio);
				if (scale < 0.01f)
				{
					scale = 0.01f;
				}
				mTransform.localScale = new Vector3(scale, scale, 1);
				mTransform.localRotation = Quaternion.Euler(0, 0, scale*90-90);

				if (ratio == 1)
				{
					// Text cached by Show(RuntimeTask) during the close is applied here and the
					// bubble reopens from the start.
					if (mCachedText != null)
					{
						m_Text.text = mCachedText;
						mState = State.Opening;
						mCachedText = null;
						mTime = 0;
					}
					else
					{
						GetComponent<Collider>().enabled = false;
						m_Bubble.enabled = false;
						m_Text.enabled = false;
						mState = State.Closed;
					}
				}
			}
			break;
		case State.Closed:
			{
				if (Time.time > mTillTime)
				{
					mTillTime = float.MaxValue;
					Show();
				}
			}
			break;
		case State.Opened:
			{
                // Flashes only while the whole seconds of mTime are a multiple of ten; sin+1
                // clamps to 1 on its positive half and dips toward 0 on the negative half.
                m_Bubble.brightness = (int)(mTime) % 10 == 0 ? Mathf.Clamp01(Mathf.Sin(5 * 3.14f * mTime) + 1) : 0;
            }
			break;
		}
	}

	public void Show()
	{
		if (mTransform == null)
		{
			mTransform = transform;
		}

		switch (mState)
		{
		case State.Closed:
			{
				GetComponent<Collider>().enabled = true;
				m_Bubble.enabled = true;
				m_Text.enabled = true;

				mTime = 0;
				mState = State.Opening;
			}
			break;
		// A second Show on a visible bubble starts a close.
		case State.Opening: case State.Opened:
			Hide(false);
			break;
		}
	}

	public void Show(RuntimeTask rt)
	{
		mData = rt;

		if (TutRoot.sTutorialMode)
			return;

		var state = mState;

		// Show may call Hide, which clears mCachedText, so the text is cached only afterwards.
		Show();

		switch (state)
		{
		case State.Closed:
			{
				m_Text.text = rt.IsComplete ? COCLocalization.L.TK_COMPLETED : rt.Desc;
			}
			break;
		case State.Closing: case State.Opening: case State.Opened:
			{
				mCachedText = rt.IsComplete ? COCLocalization.L.TK_COMPLETED : rt.Desc;
			}
			break;
		}
	}

	public void Hide()
	{
		Hide(false);
	}

	public void HideForMoment()
	{
		// Only a visible bubble is scheduled to come back.
		if (mState == State.Opened || mState == State.Opening)
		{
			mTillTime = Time.time + 15f;
		}
		Hide(false);
	}

	public void Hide(bool immediately)
	{
		if (mTransform == null)
		{
			mTransform = transform;
		}

		mCachedText = null;
		if (immediately)
		{
			mTransform.localScale = new Vector3(0.01f, 0.01f, 1);
			GetComponent<Collider>().enabled = false;
			m_Bubble.enabled = false;
			m_Text.enabled = false;
			mState = State.Closed;
		}
		else
		{
			if (mState == State.Opened)
			{
				mTime = 0;
				mState = State.Closing;
			}
			else if (mState == State.Opening)
			{
				// Mirrors the elapsed time: with m_Duration 1, opening at 0.3 closes from ratio
				// 0.7, where the curve is read at 0.3, the same scale.
				mTime = 1 - mTime;
				mState = State.Closing;
			}
		}
	}

	public void OnClick()
	{
		BrareVioManager.instance.taskBriefBoxUI.Init(mData);
	}

	public State CurrentState
	{
		get { return mState; }
	}

	void OnEnable()
	{
		// Task update state is checked on each enable when the saved config asks for it.
		if (XCSaveDataManager.instance.configData.taskAutoShowUpdate)
		{
			RuntimeTask.CheckUpdateState();
		}
	}
}
