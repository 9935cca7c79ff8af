/*
 * Shows the logo, starts SDK initialization, and loads the next scene in build order only after
 * both the wait and OnSDKInited have happened, in either order.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class SplashScreen : MonoBehaviour
{
	public GameObject	belsanoLogo;

	public float		m_Wait;

	int _state;

	IEnumerator Start()
	{
		belsanoLogo.SetActive(true);

		SDKProxy.Init();

		yield return new WaitForSeconds(m_Wait);

		TryLoadNext(2, 1);
	}

	/// <summary>
	/// _state starts at 0; 1 means the wait has finished and 2 means the SDK has reported in.
	/// Whichever call arrives second finds the other's value and loads the scene.
	/// </summary>
	void TryLoadNext(int load, int other)
	{
		if (_state == load)
			SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
		else
			_state = other;
	}

	public static bool OnSDKInited()
	{
		var obj = GameObject.Find("/Splash");

		if (obj == null)
			return false;

		var splash = obj.GetComponent<SplashScreen>();

		if (splash == null)
			return false;

		splash.TryLoadNext(1, 2);
		return true;
	}
}
