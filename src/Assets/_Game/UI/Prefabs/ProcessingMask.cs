/*
 * A single static overlay controlled through Show and Hide: the first instance registers itself
 * and starts hidden, and any later instance destroys itself. Show sets the label at once but shows
 * the graphics only after m_Delay, while the sign spins on real time.
 */
using UnityEngine;
using System.Collections;

public class ProcessingMask : MonoBehaviour
{
	public GameObject[] m_Graphics;
	public Transform m_LoadingSign;
	public float m_Delay = 1.5f;

	static GameObject sGameObject;
	static ProcessingMask sInstance;
	static UILabelEx sLabel;

	float mTime;

	void Awake()
	{
		if(sInstance != null)
		{
			Destroy(gameObject);
		}
		else
		{
			sGameObject = gameObject;
			sInstance = this;
			Hide();
			sLabel = transform.Find("Label").GetComponent<UILabelEx>();
		}
	}

	public static void Show(string msg = null)
	{
		if (!sGameObject.activeSelf)
		{
			// Activated before the coroutine starts, since Unity cannot start coroutines on an
			// inactive object.
			sGameObject.SetActive(true);
			sInstance.StartCoroutine(sInstance.ShowGraphics());
			sLabel.text = msg ?? COCLocalization.L.MSG_WAITING;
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

	public static void Hide()
	{
		if (sGameObject.activeSelf)
		{
			foreach (var go in sInstance.m_Graphics)
			{
				go.SetActive(false);
			}
			sGameObject.SetActive(false);		
			sInstance.StopAllCoroutines();
		}
	}

	public static bool IsActive
	{
		get { return sGameObject.activeSelf; }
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
