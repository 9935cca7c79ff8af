/*
 * Shows a stack of short text messages on one label and hides it after a delay. Each public
 * PushTip variant optionally prefixes a bracketed color tag and then calls InternalPushTip, which
 * queues the message and rebuilds the label text from every queued message, one per line. Each
 * push restarts a single hide timer; when it expires the TweenColor is started, and OnFinished
 * hides the label and empties the queue. Start must run before any push, since it fetches the
 * label and tween and creates the queue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(UILabel))]
[RequireComponent(typeof(TweenColor))]
public class PopupTips : MonoBehaviour
{
	public int m_MaxTipCount;
	public float m_TipShowDuration;
	public Color m_DefaultColor;

	UILabel mLabel;
	Queue mTips;
	TweenColor mTweenColor;

	void Start()
	{
		mLabel = GetComponent<UILabel>();
		mTips = new Queue();
		mTweenColor = GetComponent<TweenColor>();
	}

	void InternalPushTip(string tip, bool alone, float duration)
	{
		if (alone)
		{
			var c = mLabel.color;
			// Alone pushes skip a message already in the queue, but only while the label's alpha
			// still equals the default alpha.
			if (c.a == m_DefaultColor.a && mTips.Contains(tip))
			{
				return;
			}
		}
		mTips.Enqueue(tip);
		// Keeps at most m_MaxTipCount messages by dropping the oldest; with a limit of 3, a fourth
		// push removes the first.
		if (mTips.Count > m_MaxTipCount)
		{
			mTips.Dequeue();
		}
		
		mLabel.gameObject.SetActive(true);
		// Resetting to the default color makes the label fully visible again even if a tween had
		// changed its color.
		mLabel.color = m_DefaultColor;
		
		var builder = new System.Text.StringBuilder();
		foreach (string s in mTips)
		{
			builder.AppendLine(s as string);
		}
		mLabel.text = builder.ToString();		
		
		// Cancels any pending hide, so the label stays up for the full duration after the latest
		// push.
		StopAllCoroutines();
		StartCoroutine(HideTip(duration));
	}

	public void PushTipDefault(string tip)
	{
		InternalPushTip("[FF0000]" + tip, false, m_TipShowDuration);
	}

	public void PushTipDefault(string tip, float dur)
	{
		InternalPushTip("[FF0000]" + tip, false, dur);
	}

	public void PushTip(string tip)
	{
		InternalPushTip(tip, false, m_TipShowDuration);
	}

	public void PushTip(string tip, float dur)
	{
		InternalPushTip(tip, false, dur);
	}

	public void PushTip(string tip, Color color)
	{
		PushTip(tip, (Color32)color);
	}
	
	public void PushTip(string tip, Color color, float dur)
	{
		PushTip(tip, (Color32)color, dur);
	}
	
	public void PushTip(string tip, Color32 color)
	{
		// Builds a tag from the red, green and blue bytes as two-digit hex, e.g. (255,128,0) gives
		// [FF8000].
		tip = string.Format("[{0:X2}{1:X2}{2:X2}]", color.r, color.g, color.b) + tip;
		InternalPushTip(tip, false, m_TipShowDuration);
	}

	public void PushTip(string tip, Color32 color, float dur)
	{
		tip = string.Format("[{0:X2}{1:X2}{2:X2}]", color.r, color.g, color.b) + tip;
		InternalPushTip(tip, false, dur);
	}

	public void PushTipAlone(string tip)
	{
		InternalPushTip(tip, true, m_TipShowDuration);
	}
	
	public void PushTipAlone(string tip, float dur)
	{
		InternalPushTip(tip, true, dur);
	}

	public void PushTipDefaultAlone(string tip)
	{
		InternalPushTip("[FF0000]" + tip, true, m_TipShowDuration);
	}
	
	public void PushTipDefaultAlone(string tip, float dur)
	{
		InternalPushTip("[FF0000]" + tip, true, dur);
	}

	public void PushTipAlone(string tip, Color color)
	{
		PushTipAlone(tip, (Color32)color);
	}
	
	public void PushTipAlone(string tip, Color color, float dur)
	{
		PushTipAlone(tip, (Color32)color, dur);
	}
	
	public void PushTipAlone(string tip, Color32 color)
	{
		tip = string.Format("[{0:X2}{1:X2}{2:X2}]", color.r, color.g, color.b) + tip;
		InternalPushTip(tip, true, m_TipShowDuration);
	}
	
	public void PushTipAlone(string tip, Color32 color, float dur)
	{
		tip = string.Format("[{0:X2}{1:X2}{2:X2}]", color.r, color.g, color.b) + tip;
		InternalPushTip(tip, true, dur);
	}

	IEnumerator HideTip(float duration)
	{
		yield return new WaitForSeconds(duration);
		mTweenColor.enabled = true;
		// Reset restarts the tween from its beginning each time a hide is triggered.
		mTweenColor.Reset();
	}

	void OnFinished(UITweener tween)
	{
		mTweenColor.enabled = false;
		mLabel.gameObject.SetActive(false);
		// Clearing the queue means the next push starts a new list.
		mTips.Clear();
	}

	static public void Push(string tip)
	{
		EFGlobal.instance.popupTips.PushTip(tip);
	}

	static public void Push(string tip, Color color)
	{
		EFGlobal.instance.popupTips.PushTip(tip, color);
	}
}
