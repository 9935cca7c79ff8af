/*
 * Fills a city's war log popup. It keeps a pool of log entries, grows it to the log count and
 * hides any surplus, then opens the popup at a height that depends on how many logs there are.
 */
using System.Collections.Generic;
using UnityEngine;

public class CW2UIPopupWarLog : CW2UIPopup
{
	public UIGrid m_GridLogs;

	public CWWarLog m_CWWarLogPrefab;

	public Transform m_TsfTitle;

	private Transform mTsfGrid;

	private CW2CityManager mCityManager;

	private List<CWWarLog> mCWWarLogs = new List<CWWarLog>();

	public void Init(CWCityData cityData, CW2CityManager manager)
	{
		mTsfGrid = mTsfGrid ?? m_GridLogs.transform;
		mCityManager = manager;
		int count = cityData.mLogs.Count;
		int count2 = mCWWarLogs.Count;
		if (count2 < count)
		{
			for (int i = 0; i != count - count2; i++)
			{
				CWWarLog cWWarLog = CocUIUtility.CreateInstance(m_CWWarLogPrefab, mTsfGrid);
				mCWWarLogs.Add(cWWarLog);
			}
			count2 = count;
			// After new entries are added, the title is moved back to the end of the grid's
			// children.
			m_TsfTitle.SetAsLastSibling();
		}
		for (int j = 0; j < count; j++)
		{
			mCWWarLogs[j].gameObject.SetActive(true);
			mCWWarLogs[j].Init(cityData.mLogs[j]);
		}
		// Entries beyond the current log count stay pooled but hidden.
		if (count2 > count)
		{
			for (int k = count; k < count2; k++)
			{
				mCWWarLogs[k].gameObject.SetActive(false);
			}
		}
		// Each log lowers the popup by 42, so five logs give 421 - 210 = 211.
		m_PopupVerticlePosition = 421f - 42f * (float)count;
		Popup(this);
		m_GridLogs.Reposition();
	}

	public void OnClick()
	{
		// Opening the countdown popup pulls this one back.
		Popup(mCityManager.m_PopupCountdown);
	}
}
