/*
 * Fires once the accumulated time exceeds the interval, zeroes the timer, then stays idle until
 * Reset clears the wait flag.
 */
using UnityEngine;

/// <summary>
/// 按时间间隔触发的触发器。
/// </summary>
public class TimeTrigger : TriggerBase
{
	[SerializeField]
	protected float mInterval;

	protected float mTimer;
	protected bool mWait;

	public float interval
	{
		get { return mInterval; }
		set { mInterval = value; }
	}

	public override void Reset()
	{
		mWait = false;
	}

	public override void UpdateLogic()
	{
		if (mWait)
			return;

		mTimer += Time.deltaTime;
		if (mTimer > mInterval)
		{
			Trigger();
			mWait = true;
			mTimer = 0f;
		}
	}
}
