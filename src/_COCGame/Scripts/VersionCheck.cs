/*
 * Startup version gate. It sets the saved language, skips the check on development or test sites
 * and debug builds, and otherwise posts a form and parses the "##"-separated reply. A newer
 * version, a failed request or a failed parse leaves a dialog whose buttons act on mCurrentState.
 * Being up to date goes straight to "Start".
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

/// <summary>
/// Version check.
/// </summary>
public class VersionCheck : MonoBehaviour
{
	/// <summary>
	/// NewVersion forces the download and quit. CanSkip also enables Continue. WWWError makes
	/// Confirm retry.
	/// </summary>
	public enum State : int
	{
		Unchecked		=	0,
		NewVersion		=	1,
		CanSkip			=	2,
		WWWError		=	3,
		LatestVersion	=	4,
	}

	public GameObject m_DialogRoot;
	public UILabel m_DialogLblMessage;
	public UILabel m_DialogLblButton;
	public GameObject m_BtnContinue;
	public UICenterGrid m_Grid;

	State mCurrentState;
	string mDownloadUrl;

	IEnumerator Start()
	{
		string lang = ConfigData.LanguageName[(int)XCSaveDataManager.GetLanguage()];
		COCLocalization.L.SetLanguage(lang);

		switch (Config.Site)
		{
		case SiteId.DEVELOP:
		case SiteId.TEST:
			// start without version check
			SceneManager.LoadScene("Start");
			yield break;
		default:
			if (Debug.isDebugBuild)
			{
				// start without version check
				SceneManager.LoadScene("Start");
				yield break;
			}
			break;
		}

		ProcessingMask.Show(COCLocalization.L.VC_MSG_CHECK_VERSION);

		WWWForm form = new WWWForm();
		form.AddField("platform", "gameupdate");
		form.AddField("lang", lang);
		form.AddField("site_id", Config.IntSite);

		WWW www = new WWW(Config.OpenIdUrl, form);

		yield return www;

		ProcessingMask.Hide();

		m_DialogRoot.SetActive(true);

		if (string.IsNullOrEmpty(www.error))
		{
			try
			{
				// Reply parts are the latest version, the download URL, an optional minimum
				// version and optional extra message text.
				string[] content = Utility.Split(www.text, "##");
				string currentVersion = Config.Version;
				string latestVersion = content[0];
				if (CompareVersion(currentVersion, latestVersion) < 0)
				{
					m_DialogLblMessage.text = string.Format(COCLocalization.L.VC_MSG_NEW_VERSION, latestVersion);
					m_DialogLblButton.text = COCLocalization.L.VC_BTN_NEW_VERSION;
					mDownloadUrl = content[1];
					mCurrentState = State.NewVersion;
					if (content.Length >= 3)
					{
						string minVersion = content[2];
						// A minimum of "s", or a current version at or above the minimum, allows
						// skipping the update.
						if ((minVersion == "s") || (CompareVersion(currentVersion, minVersion) >= 0))
						{
							m_BtnContinue.SetActive(true);
							mCurrentState = State.CanSkip;
							m_Grid.Reposition();
						}
						if (content.Length == 4)
						{
							m_DialogLblMessage.text = m_DialogLblMessage.text + "\n" + content[3];
						}
					}
				}
				else
				{
					mCurrentState = State.LatestVersion;
					SceneManager.LoadScene("Start");
					yield break;
				}
			}
			catch (System.Exception e)
			{
				m_DialogLblMessage.text = e.Message;
				m_DialogLblButton.text = COCLocalization.L.VC_BTN_FAILD_CHECK_VERSION;
				mCurrentState = State.WWWError;
			}
		}
		else
		{
			m_DialogLblMessage.text = COCLocalization.L.VC_MSG_FAILD_CHECK_VERSION;
			m_DialogLblButton.text = COCLocalization.L.VC_BTN_FAILD_CHECK_VERSION;
			mCurrentState = State.WWWError;
		}
	}

	void OnConfirmClick()
	{
		switch (mCurrentState)
		{
		case State.Unchecked:
			EFGlobal.GameQuit(true);
			break;
		case State.NewVersion: case State.CanSkip:
			Application.OpenURL(mDownloadUrl);
			EFGlobal.GameQuit(true);
			break;
		// Reloading this scene repeats the whole check.
		case State.WWWError:
			SceneManager.LoadScene("VersionCheck");
			break;
		case State.LatestVersion:
			SceneManager.LoadScene("Start");
			break;
		}
	}

	void OnContinueClick()
	{
		if (mCurrentState == State.CanSkip)
			SceneManager.LoadScene("Start");
	}

	/// <summary>
	/// Returns -1 when current is older, or when a part is not an integer, and 0 otherwise. It
	/// never returns a positive value. "1.2" against "1.3" gives -1, and "1.2" against "1.2.1"
	/// gives -1 by length. When the first part of latest is 9 and current's is lower, that part is
	/// skipped, so "2.0" against "9.0" gives 0.
	/// </summary>
	int CompareVersion(string currentVersion, string latestVersion)
	{
		string[] current = currentVersion.Split('.');
		string[] latest = latestVersion.Split('.');
		int len = Mathf.Min(current.Length, latest.Length);
		int val1,val2;
		for (int i = 0; i < len; i++)
		{
			if (!int.TryParse(current[i], out val1) || !int.TryParse(latest[i], out val2))
			{
				return -1;
			}
			if (val1 < val2)
			{
				if (i == 0 && val2 == 9)
					continue;
				return -1;
			}
			else if (val1 > val2)
			{
				return 0;
			}
		}
		if (current.Length < latest.Length)
			return -1;
		return 0;
	}
}
