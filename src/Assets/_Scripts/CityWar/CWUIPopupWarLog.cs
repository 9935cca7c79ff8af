/*
 * Lists a city's war log entries in a grid popup. It reuses CWWarLog rows, creates more when there
 * are more logs than rows, hides surplus rows, and sets the popup height from the entry count. The
 * work is wrapped in ScriptDebugger calls: any exception calls Flush and is rethrown, and End
 * always runs.
 */
#define SCRIPT_DEBUGGER

using System.Collections.Generic;

public class CWUIPopupWarLog : CWUIPopup
{
	public UIGrid m_GridLogs;

	public CWWarLog m_CWWarLogPrefab;

	public UnityEngine.Transform m_TsfTitle;

	private UnityEngine.Transform mTsfGrid;

	private CWCityManager mCityManager;

	private List<CWWarLog> mCWWarLogs = new List<CWWarLog>();

	public void Init(CWCityData cityData, CWCityManager manager)
	{
		// The this == null check catches a destroyed component through Unity's overloaded
		// comparison.
		if (this == null || cityData == null)
		{
			return;
		}
		try
		{
			ScriptDebugger.Begin("CWWL");
			ScriptDebugger.IsNull("gl", this.m_GridLogs);
			if (this.mTsfGrid == null)
			{
				this.mTsfGrid = this.m_GridLogs.transform;
			}
			this.mCityManager = manager;
			ScriptDebugger.IsNull("wl", this.mCWWarLogs);
			ScriptDebugger.IsNull("lg", cityData.mLogs);
			int count = cityData.mLogs.Count;
			int count2 = this.mCWWarLogs.Count;
			ScriptDebugger.Log("lgc", count);
			if (count2 < count)
			{
				int num = count - count2;
				for (int i = 0; i != num; i++)
				{
					CWWarLog item = CocUIUtility.CreateInstance<CWWarLog>(this.m_CWWarLogPrefab, this.mTsfGrid);
					this.mCWWarLogs.Add(item);
				}
				// The pool now matches the log count, so the hide loop below is skipped.
				count2 = count;
				// Keeps the title transform after the new rows in sibling order.
				this.m_TsfTitle.SetAsLastSibling();
			}
			ScriptDebugger.Log("wgc", this.mCWWarLogs.Count);
			for (int j = 0; j < count; j++)
			{
				this.mCWWarLogs[j].gameObject.SetActive(true);
				this.mCWWarLogs[j].Init(cityData.mLogs[j]);
			}
			if (count2 > count)
			{
				for (int k = count; k < count2; k++)
				{
					this.mCWWarLogs[k].gameObject.SetActive(false);
				}
			}
			// For example, 4 logs give 421 - 168 = 253.
			this.m_PopupVerticlePosition = 421f - 42f * (float)count;
			CWUIPopup.Popup(this);
			this.m_GridLogs.Reposition();
		}
		catch
		{
			ScriptDebugger.Flush();
			throw;
		}
		finally
		{
			ScriptDebugger.End();
		}
	}

	public void OnClick()
	{
		CWUIPopup.Popup(this.mCityManager.m_PopupCountdown);
	}
}
