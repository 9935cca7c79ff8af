// Stand-in for Unity's coroutines and yield instructions, stepped by PlayerLoop.
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Routine;
		internal string m_MethodName;
		internal bool m_Done;
		object m_Wait;
		float m_WaitUntil;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			m_Routine = routine;
			PlayerLoop.AddCoroutine(this);
		}

		internal void Stop()
		{
			m_Done = true;
			m_Owner.m_Coroutines.Remove(this);
		}

		internal bool Ready(bool endOfFrame)
		{
			if (!m_Owner)
			{
				Stop();
				return false;
			}
			object w = m_Wait;
			if (w is WaitForEndOfFrame)
				return endOfFrame;
			if (endOfFrame)
				return false;
			if (w is WaitForSeconds)
				return Time.time >= m_WaitUntil;
			if (w is Coroutine)
				return ((Coroutine)w).m_Done;
			if (w is CustomYieldInstruction)
				return !((CustomYieldInstruction)w).keepWaiting;
			if (w is AsyncOperation)
				return ((AsyncOperation)w).isDone;
			if (w is WWW)
				return ((WWW)w).isDone;
			return true;
		}

		internal void Step()
		{
			if (m_Done)
				return;
			bool more;
			try
			{
				more = m_Routine.MoveNext();
			}
			catch (Exception ex)
			{
				Debug.LogException(ex);
				more = false;
			}
			if (!more)
			{
				Stop();
				return;
			}
			object w = m_Routine.Current;
			if (w is IEnumerator && !(w is CustomYieldInstruction))
				w = m_Owner.StartCoroutine((IEnumerator)w);
			m_Wait = w;
			if (w is WaitForSeconds)
				m_WaitUntil = Time.time + ((WaitForSeconds)w).m_Seconds;
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public void Reset()
		{
		}
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float m_Until;

		public WaitForSecondsRealtime(float time)
		{
			m_Until = Time.realtimeSinceStartup + time;
		}

		public override bool keepWaiting
		{
			get { return Time.realtimeSinceStartup < m_Until; }
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }

		public float progress
		{
			get { return isDone ? 1f : 0f; }
		}

		public bool allowSceneActivation { get; set; } = true;
	}
}
