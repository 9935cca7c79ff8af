/*
 * Shows the city-war panel, which switches between a task view and a per-force ranking view under
 * one title label. The instance is created lazily on first access. No instance is created while
 * TutWidgetReference has no instance. Init opens the panel on the task view. GotoRank hands a
 * force ID to the rank view, and the back button restores the task view. Closing destroys the
 * object, so Unity's destroyed-object null check lets the next access create a new one.
 */
using UnityEngine;

public class CW2RankAndTaskUI : CocUIBase 
{
	private static CW2RankAndTaskUI _instance = null;
	public static CW2RankAndTaskUI instance
	{
		get 
		{
			if(_instance == null)
			{
				// 引用间接为空
				if (TutWidgetReference.sInstance == null) {
					return null;
				}
				if(_instance == null)
				{
					// Built from the "Cw2RankAndTaskUI" UI resource with no parent.
					_instance = CocUIUtility.CreateUI<CW2RankAndTaskUI>("Cw2RankAndTaskUI", null);
				}
			}

			return _instance;
		}
	}

	public UIPanel panel;
	public CW2TaskMain taskMain;
	public CW2RankMain rankMain;
	public UILabelEx lblTitle;

	public void Init() 
	{
		taskMain.gameObject.SetActive(true);
		rankMain.gameObject.SetActive(false);

		// The task view's title is fixed text, while the rank view uses the force name.
		lblTitle.text = COCLocalization.L.CW_WarTask;

		Open(false);


		// 及时入场移动到屏幕内
		Vector3 curPos = panel.transform.localPosition;
		// A z of -500 puts the panel in front of other UI on the same layer.
		curPos.z = -500;
		panel.transform.localPosition = curPos;
	}

	void OnCloseClick()
	{
		// After destruction _instance compares equal to null, so the getter builds a fresh panel
		// next time.
		Destroy(gameObject);
	}

	void OnBackClick()
	{
		taskMain.gameObject.SetActive(true);
		rankMain.gameObject.SetActive(false);
		lblTitle.text = COCLocalization.L.CW_WarTask;
	}

	public void GotoRank(EFObjectID forceID)
	{
		// The title is set before the swap, so it already names the force when the rank view
		// appears.
		lblTitle.text = EFUtility.GetForceName(forceID);

		taskMain.gameObject.SetActive(false);

		rankMain.gameObject.SetActive(true);
		rankMain.Init(forceID);
	}

}
