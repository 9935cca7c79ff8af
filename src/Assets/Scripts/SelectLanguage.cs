/*
 * Applies m_Language to the shared localization in Awake, ahead of other components' Start.
 */
using UnityEngine;
using COCLocalization;

public class SelectLanguage : MonoBehaviour
{
	public string m_Language = "EN";

	void Awake()
	{
		COCLocalization.L.SetLanguage(m_Language);
	}
}
