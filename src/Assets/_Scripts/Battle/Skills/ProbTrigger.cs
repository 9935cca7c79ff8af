/*
 * Trigger that always fires in PvP; elsewhere it rolls the RandomManager generator selected by uID
 * and fires when the roll is at most the probability.
 */
using UnityEngine;
using ValvaTix;

/// <summary>
/// 按概率触发的触发器。
/// </summary>
public class ProbTrigger : TriggerBase
{
	protected WorseFloat mProbability;
	protected int mUID;

	public int uID
	{
		get { return mUID; }
		set { mUID = value; }
	}

	public float probablility
	{
		get { return mProbability; }
		set { mProbability = value; }
	}

	public void TriggerCheck()
	{
		if (EFCamera.instance.activeSceneManager is XCPVPSceneManager)
		{
			Trigger();
		}
		else
		{
			int roll = RandomManager.instance.Get(mUID).Rand();
			if (roll <= mProbability)
			{
				Trigger();
			}
		}
	}
}
