// Stand-in for NGUI 2.x tweens: UITweener moves its value over the player's frames (Time.deltaTime) and, when done,
// calls onFinished and sends callWhenFinished to eventReceiver; TweenScale, TweenColor, TweenPosition and
// SpringPosition apply the value to the transform or widget.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
		BounceIn,
		BounceOut,
	}

	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public delegate void OnFinished(UITweener tween);

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float delay = 0f;
	public float duration = 1f;
	public GameObject eventReceiver;
	public string callWhenFinished;
	public OnFinished onFinished;

	bool mStarted = false;
	float mStartTime = 0f;
	float mAmountPerDelta = 1f;
	float mFactor = 0f;

	float amountPerDelta
	{
		get
		{
			float d = duration > 0f ? 1f / duration : 1000f;
			return mAmountPerDelta < 0f ? -d : d;
		}
	}

	void Update()
	{
		float delta = Time.deltaTime;
		float time = Time.time;
		if (!mStarted)
		{
			mStarted = true;
			mStartTime = time + delay;
		}
		if (time < mStartTime)
			return;
		mAmountPerDelta = amountPerDelta;
		mFactor += mAmountPerDelta * delta;
		if (style == Style.Loop)
		{
			if (mFactor > 1f)
				mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mAmountPerDelta = -mAmountPerDelta;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mAmountPerDelta = -mAmountPerDelta;
			}
		}
		if (style == Style.Once && (mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			if (mFactor == 1f && mAmountPerDelta > 0f || mFactor == 0f && mAmountPerDelta < 0f)
				enabled = false;
			if (onFinished != null)
				onFinished(this);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			Sample(mFactor, false);
		}
	}

	/// <summary>Applies the tween at the factor (0..1) through its easing method.</summary>
	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		if (method == Method.EaseIn)
			val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
		else if (method == Method.EaseOut)
			val = Mathf.Sin(0.5f * Mathf.PI * val);
		else if (method == Method.EaseInOut)
			val = val - Mathf.Sin(val * 2f * Mathf.PI) / (2f * Mathf.PI);
		else if (method == Method.BounceIn)
			val = BounceLogic(val);
		else if (method == Method.BounceOut)
			val = 1f - BounceLogic(1f - val);
		OnUpdate(val, isFinished);
	}

	static float BounceLogic(float val)
	{
		if (val < 0.363636f)
			return 7.5685f * val * val;
		if (val < 0.727272f)
		{
			val -= 0.545454f;
			return 7.5625f * val * val + 0.75f;
		}
		if (val < 0.909090f)
		{
			val -= 0.818181f;
			return 7.5625f * val * val + 0.9375f;
		}
		val -= 0.9545454f;
		return 7.5625f * val * val + 0.984375f;
	}

	/// <summary>Plays forward (towards 'to') or in reverse (towards 'from') from where the tween is.</summary>
	public void Play(bool forward)
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward)
			mAmountPerDelta = -mAmountPerDelta;
		enabled = true;
	}

	/// <summary>Back to the start of the current direction, applied at once.</summary>
	public void Reset()
	{
		mStarted = false;
		mFactor = mAmountPerDelta < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
			comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mAmountPerDelta = Mathf.Abs(comp.mAmountPerDelta);
		comp.style = Style.Once;
		comp.eventReceiver = null;
		comp.callWhenFinished = null;
		comp.onFinished = null;
		comp.enabled = true;
		return comp;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	Transform mTrans;

	public Transform cachedTransform
	{
		get
		{
			if (mTrans == null)
				mTrans = transform;
			return mTrans;
		}
	}

	public Vector3 scale
	{
		get { return cachedTransform.localScale; }
		set { cachedTransform.localScale = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		cachedTransform.localScale = from * (1f - factor) + to * factor;
	}

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = comp.scale;
		comp.to = scale;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 position
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localPosition = from * (1f - factor) + to * factor;
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.from = comp.position;
		comp.to = pos;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	/// <summary>Colour of the first widget on or under the object.</summary>
	public Color color
	{
		get
		{
			UIWidget w = GetComponentInChildren<UIWidget>();
			return w != null ? w.color : Color.black;
		}
		set
		{
			UIWidget w = GetComponentInChildren<UIWidget>();
			if (w != null)
				w.color = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		color = Color.Lerp(from, to, factor);
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Begin<TweenColor>(go, duration);
		comp.from = comp.color;
		comp.to = color;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

public class SpringPosition : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	float mThreshold = 0f;

	void Update()
	{
		Transform trans = transform;
		if (mThreshold == 0f)
			mThreshold = (target - trans.localPosition).magnitude * 0.001f;
		trans.localPosition = NGUIMath.SpringLerp(trans.localPosition, target, strength, Time.deltaTime);
		if (mThreshold >= (target - trans.localPosition).magnitude)
		{
			trans.localPosition = target;
			enabled = false;
		}
	}

	public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPosition sp = go.GetComponent<SpringPosition>();
		if (sp == null)
			sp = go.AddComponent<SpringPosition>();
		sp.target = pos;
		sp.strength = strength;
		if (!sp.enabled)
		{
			sp.mThreshold = 0f;
			sp.enabled = true;
		}
		return sp;
	}
}
