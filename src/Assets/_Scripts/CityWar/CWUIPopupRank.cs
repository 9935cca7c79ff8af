/// <summary>
/// Shows either the occupy ranking (mode 0, with a city column) or the battle ranking (mode 1); the
/// left and right buttons switch between them. Init limits requests for each ranking through a
/// timestamp kept in CityWarData. If more than 30 units have passed, it creates the matching
/// request event pointing back at this popup and shows a waiting state. Otherwise it redraws from
/// cached ranks, but only if the mode changed. Rows are card children under m_CardRoot, reused and
/// added to as needed.
/// </summary>
public class CWUIPopupRank : CWUIPopup
{
	public UnityEngine.GameObject m_BtnLeft;

	public UnityEngine.GameObject m_BtnRight;

	public UILabel m_Title;

	public UnityEngine.Transform m_Background;

	public UnityEngine.Transform m_Border;

	public UnityEngine.Transform m_CardRoot;

	public CWEmpireRankCard m_CardPrefab;

	/// <summary>
	/// 0 is the occupy ranking and 1 the battle ranking; any other value skips both branches,
	/// including the popup.
	/// </summary>
	private int _mode;

	private CWCityManager _mgr;

	public void OnClick()
	{
		CWUIPopup.Popup(this._mgr.m_PopupCountdown);
	}

	private void ResetUI()
	{
		this.m_Title.text = COCLocalization.L.MSG_WAITING;
		this.m_BtnLeft.SetActive(false);
		this.m_BtnRight.SetActive(false);
		UnityEngine.Transform background = this.m_Background;
		UnityEngine.Vector3 localScale = new UnityEngine.Vector3(500f, 60f, 1f);
		this.m_Border.localScale = localScale;
		background.localScale = localScale;
		foreach (UnityEngine.Transform transform2 in this.m_CardRoot)
		{
			transform2.gameObject.SetActive(false);
		}
	}

	private void Init<T>(bool forceUpdate, ref long time) where T : ValvaTix.EvtCityWarGetBattleRank, new()
	{
		long serverTimeStamp = EFGlobal.ServerTimeStamp;
		if (serverTimeStamp - time > 30L)
		{
			// Written through the ref, so the request time is stored in CityWarData itself.
			time = serverTimeStamp;
			T t = System.Activator.CreateInstance<T>();
			t.mUI = this;
			this.ResetUI();
		}
		else if (forceUpdate)
		{
			this.UpdateUI();
		}
		// Pops up even while waiting; if the mode is unchanged and the data is fresh, the rows
		// stay as previously drawn.
		CWUIPopup.Popup(this);
	}

	private void UpdateUI(string title, bool extra, CityWarData.CWEmpireBattleRank[] data)
	{
		this.m_Title.text = title;
		// The occupy view shows only the right button (to battle), and the battle view only the
		// left one (to occupy).
		this.m_BtnLeft.SetActive(!extra);
		this.m_BtnRight.SetActive(extra);
		int num = (data == null) ? 0 : data.Length;
		UnityEngine.Transform background = this.m_Background;
		// 62 plus 42 per row; for example, 5 rows give 272.
		UnityEngine.Vector3 localScale = new UnityEngine.Vector3(500f, 62f + (float)num * 42f, 1f);
		this.m_Border.localScale = localScale;
		background.localScale = localScale;
		int num2 = this.m_CardRoot.childCount;
		int num3 = num - num2;
		if (num3 > 0)
		{
			// New cards continue 42 below the existing children. For example, 3 children and 5
			// rows create two cards at y -126 and -168.
			float num4 = -42f * (float)num2;
			for (int i = 0; i < num3; i++)
			{
				CocUIUtility.CreateInstance<CWEmpireRankCard>(this.m_CardPrefab, this.m_CardRoot, new UnityEngine.Vector3(0f, num4, 0f));
				num4 -= 42f;
			}
		}
		else
		{
			for (int j = num; j < num2; j++)
			{
				this.SetCardActive(j, false);
			}
		}
		for (int k = 0; k < num; k++)
		{
			this.SetCardActive(k, true).GetComponent<CWEmpireRankCard>().Init(data[k], k + 1, extra);
		}
	}

	private void OnNextClick()
	{
		this.Init(this._mgr, 1);
	}

	private void OnPrevClick()
	{
		this.Init(this._mgr, 0);
	}

	private UnityEngine.GameObject SetCardActive(int i, bool active)
	{
		UnityEngine.GameObject gameObject = this.m_CardRoot.GetChild(i).gameObject;
		gameObject.SetActive(active);
		return gameObject;
	}

	public void Init(CWCityManager manager, int mode)
	{
		this._mgr = manager;
		bool forceUpdate = false;
		if (mode == -1)
		{
			// -1 keeps the current mode and never forces a redraw.
			mode = this._mode;
		}
		else if (mode != this._mode)
		{
			this._mode = mode;
			forceUpdate = true;
		}
		CityWarData instance = CityWarData.Instance;
		switch (mode)
		{
		case 0:
			this.Init<ValvaTix.EvtCityWarGetOccupyRank>(forceUpdate, ref instance.mOccupyRankRequestTime);
			break;
		case 1:
			this.Init<ValvaTix.EvtCityWarGetBattleRank>(forceUpdate, ref instance.mBattleRankRequestTime);
			break;
		}
	}

	public void UpdateUI()
	{
		CityWarData instance = CityWarData.Instance;
		switch (this._mode)
		{
		case 0:
			this.UpdateUI(COCLocalization.L.CW_OCCUPYRANK, true, instance.mOccupyRanks);
			break;
		case 1:
			this.UpdateUI(COCLocalization.L.CW_BATTLERANK, false, instance.mBattleRanks);
			break;
		}
	}
}
