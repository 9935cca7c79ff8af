/*
 * Plays an achievement popup as a time-based state machine that Update steps each frame: a wake-up
 * delay, a slide in along x, fade-ins for up to three stars, a wait, then a slide back out. Play
 * starts a run only while the popup sleeps. Otherwise it queues the data, and when a run slides
 * out, the most recently queued entry plays next. Each step records its start time in
 * mStepBeginTime and compares the elapsed Time.time against the matching duration field.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupAchievementUI : MonoBehaviour
{
	public UISprite[] m_Stars;
	public UILabel m_Title;
	public ParticleSystem m_PS;

	public float m_FlyinPositionX;
	public float m_FlyDuration;
	public float m_StarEnlargeFactor;
	public float m_StarFadeDuration;
	public float m_WaitingDuration;
	public float m_WakeupDuration;

	/// <summary>
	/// Starts at Sleep, the enum's default value, so the first Play call runs immediately.
	/// </summary>
	Step mStep;
	Transform mTransform;
	Transform[] mStarTransforms;
	Transform mPSTransform;

	float mStepBeginTime;
	Vector3 mStarEndSize;
	/// <summary>
	/// Index of the last star to show. TouchedStep 3 gives 2 and shows stars 0 to 2, while
	/// TouchedStep 0 gives -1 and goes straight from the fly-in to Waiting.
	/// </summary>
	int mCompleteAchievementStep;

	enum Step
	{
		Sleep,
		Wakeup,
		Flyin,
		FadeinStar0,
		FadeinStar1,
		FadeinStar2,
		Waiting,
		Flyout,
	}

	void Start()
	{
		mTransform = transform;
		mStarTransforms = new Transform[m_Stars.Length];
		for(int i = 0; i != m_Stars.Length; ++i)
		{
			mStarTransforms[i] = m_Stars[i].transform;
		}
		mPSTransform = m_PS.transform;
		mStack = new List<AchievementBasePreData>();
		Init();
	}

	void Init()
	{
		foreach (var star in m_Stars)
		{
			star.gameObject.SetActive(false);
		}
	}

	public void Play(AchievementBasePreData data)
	{
		if (mStep != Step.Sleep)
		{
			mStack.Add(data);
			return;
		}

		// Hides the stars from the previous run so that only the ones reached this time appear.
		Init();

		m_Title.text = data.Name;

		mCompleteAchievementStep = (int)data.TouchedStep - 1;

		gameObject.SetActive(true);

		mStep = Step.Wakeup;
		mStepBeginTime = Time.time;
	}
		
	void Update()
	{
		if (mStep == Step.Sleep)
		{
			return;
		}
		switch(mStep)
		{
		case Step.Wakeup:
			if (Time.time - mStepBeginTime >= m_WakeupDuration)
			{
				mStep = Step.Flyin;
				mStepBeginTime = Time.time;
			}
			break;
		case Step.Flyin:
		{
			// Clamp01 lets factor land exactly on 1 once m_FlyDuration has elapsed, which is what
			// the equality check below waits for.
			var factor = Mathf.Clamp01((Time.time - mStepBeginTime) / (m_FlyDuration));
			float x = Mathf.Lerp(0, m_FlyinPositionX, factor);
			var p = mTransform.localPosition;
			p.x = x;
			mTransform.localPosition = p;

			if (factor == 1)
			{
				if (mCompleteAchievementStep >= 0)
				{
					BeginFadeStar(mStarTransforms[0], m_Stars[0], Step.FadeinStar0);
				}
				else
				{
					mStep = Step.Waiting;
					mStepBeginTime = Time.time;
				}
			}
			break;
		}
		case Step.FadeinStar0:
			if (FadingStar(m_Stars[0], mStarTransforms[0]))
			{
				if (mCompleteAchievementStep >= 1)
				{
					BeginFadeStar(mStarTransforms[1], m_Stars[1], Step.FadeinStar1);
				}
				else
				{
					mStep = Step.Waiting;
					mStepBeginTime = Time.time;
				}
			}
			break;
		case Step.FadeinStar1:
			if (FadingStar(m_Stars[1], mStarTransforms[1]))
			{
				if (mCompleteAchievementStep >= 2)
				{
					BeginFadeStar(mStarTransforms[2], m_Stars[2], Step.FadeinStar2);
				}
				else
				{
					mStep = Step.Waiting;
					mStepBeginTime = Time.time;
				}
			}
			break;
		case Step.FadeinStar2:
			if (FadingStar(m_Stars[2], mStarTransforms[2]))
			{
				mStep = Step.Waiting;
				mStepBeginTime = Time.time;
			}
			break;
		case Step.Waiting:
			if (Time.time - mStepBeginTime >= m_WaitingDuration)
			{
				mStep = Step.Flyout;
				mStepBeginTime = Time.time;
			}
			break;
		case Step.Flyout:
		{
			var factor = Mathf.Clamp01((Time.time - mStepBeginTime) / (m_FlyDuration));
			float x = Mathf.Lerp(m_FlyinPositionX, 0, factor);
			var p = mTransform.localPosition;
			p.x = x;
			mTransform.localPosition = p;
			if (factor == 1)
			{
				int i = mStack.Count;
				// Must return to Sleep before calling Play, or Play would just queue the data
				// again.
				mStep = Step.Sleep;
				if (i > 0)
				{
					--i;
					var data = mStack[i];
					mStack.RemoveAt(i);
					Play(data);
				}
				else
				{
					gameObject.SetActive(false);
				}
			}
			break;
		}
		}
	}

	void BeginFadeStar(Transform tsf, UISprite spr, Step step)
	{
		mStep = step;
		mStepBeginTime = Time.time;
		
		// Taken from the star's current scale. FadingStar ends at factor 1, which restores this
		// size, so later runs capture the same base.
		mStarEndSize = tsf.localScale;
		
		spr.alpha = 0f;
		tsf.localScale = mStarEndSize * m_StarEnlargeFactor;
		
		tsf.gameObject.SetActive(true);
	}

	bool FadingStar(UISprite spr, Transform tsf)
	{
		// With m_StarEnlargeFactor 2, halfway through the fade the star is at alpha 0.5 and 1.5
		// times its end size.
		var individualFactor = Mathf.Clamp01((Time.time - mStepBeginTime) / (m_StarFadeDuration));
		var scaleFactor = Mathf.Lerp(m_StarEnlargeFactor, 1, individualFactor);
		var alpha = individualFactor;
		spr.alpha = alpha;
		tsf.localScale = mStarEndSize * scaleFactor;

		if (individualFactor == 1)
		{				
			// Moves the particle effect onto the finished star before playing it.
			mPSTransform.localPosition = tsf.localPosition;
			m_PS.Play();
			return true;
		}
		return false;
	}

	List<AchievementBasePreData> mStack;
}
