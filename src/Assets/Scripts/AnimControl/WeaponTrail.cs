using System.Collections.Generic;
using UnityEngine;

namespace NDUtility
{
	/// <summary>
	/// 武器拖尾：攻击时按时间记录刀刃根部和尖端的位置片段，片段超过拖尾时长后移除；
	/// 拖尾时长从设定值以指定速度渐变到目标值
	/// </summary>
	public class WeaponTrail : MonoBehaviour
	{
		public Transform _base;             // 刀刃根部
		public Transform _tip;              // 刀刃尖端
		public float minDistance = 0.05f;   // 尖端移动超过该距离才记录新片段

		struct Section
		{
			public Vector3 basePos;
			public Vector3 tipPos;
			public float time;
		}

		readonly List<Section> mSections = new List<Section>();
		float mTrailTime;
		float mTargetTime;
		float mTweenSpeed;

		public void SetTime(float trailTime, float targetTime, float tweenSpeed)
		{
			mTrailTime = trailTime;
			mTargetTime = targetTime;
			mTweenSpeed = tweenSpeed;
		}

		public void Itterate(float time)
		{
			Vector3 tip = (_tip != null ? _tip : transform).position;
			if (mSections.Count > 0 && Vector3.Distance(mSections[mSections.Count - 1].tipPos, tip) < minDistance)
			{
				return;
			}
			Section s = new Section();
			s.basePos = (_base != null ? _base : transform).position;
			s.tipPos = tip;
			s.time = time;
			mSections.Add(s);
		}

		public void UpdateTrail(float currentTime, float deltaTime)
		{
			mTrailTime = Mathf.MoveTowards(mTrailTime, mTargetTime, mTweenSpeed * deltaTime);
			while (mSections.Count > 0 && currentTime - mSections[0].time > mTrailTime)
			{
				mSections.RemoveAt(0);
			}
		}

		public void ClearTrail()
		{
			mSections.Clear();
		}
	}
}
