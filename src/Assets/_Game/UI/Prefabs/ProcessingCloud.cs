/*
 * Shows its graphics m_Delay seconds after being enabled and hides them again on disable, so the
 * delay restarts each time. Meanwhile it spins the loading sign once every tenth of a real second.
 */
using UnityEngine;
using System.Collections;

public class ProcessingCloud : MonoBehaviour
{
	public GameObject[] m_Graphics;
	public float m_Delay = .100f;
	public Transform m_LoadingSign;

	float mTime;

	void Awake()
	{
	}

	void OnEnable()
	{
		StartCoroutine(ShowGraphics());
	}

	void OnDisable()
	{
		StopAllCoroutines();
		foreach (var go in m_Graphics)
		{
			go.SetActive(false);
		}
	}

	IEnumerator ShowGraphics()
	{
		yield return new WaitForSeconds(m_Delay);
		foreach (var go in m_Graphics)
		{
			go.SetActive(true);
		}
	}
	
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
