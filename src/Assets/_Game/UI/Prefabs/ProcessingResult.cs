/*
 * Turns m_LoadingSign -30 degrees about z every tenth of a second of unscaled real time.
 */
using UnityEngine;

public class ProcessingResult : MonoBehaviour
{
	public Transform m_LoadingSign;

	float mTime;

	void Update()
	{
		float realTime = Time.realtimeSinceStartup;
		if (realTime - mTime > 0.1f)
		{
			m_LoadingSign.Rotate(0, 0, -30);
			mTime = realTime;
		}
	}
}
