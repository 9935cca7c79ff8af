/*
 * A share button that finds a ShareUIRoot on its first click, caches it in a static field shared
 * by all buttons, and initialises it with a situation. At start, a button removes itself unless
 * sharing has happened and the town center is level 4 or higher. Destroying any button destroys
 * the cached root and clears the cache.
 */
using ValvaTix;
using UnityEngine;

[AutoRecycle]
public class ShareButton : MonoBehaviour
{
	public ShareUIRoot.Situation m_Situation;

	public static ShareUIRoot sShareUIRoot = null;

	public static void Clear()
	{
		sShareUIRoot = null;
	}

	private void OnClick()
	{
		if (sShareUIRoot == null)
		{
			// FindObjectsOfTypeAll can also return inactive objects. The first instance that has a
			// parent transform is used, and the click does nothing if there is none.
			ShareUIRoot[] array = Resources.FindObjectsOfTypeAll<ShareUIRoot>();
			if (array == null || array.Length == 0)
			{
				return;
			}
			ShareUIRoot[] array2 = array;
			foreach (ShareUIRoot shareUIRoot in array2)
			{
				if (shareUIRoot.transform.parent != null)
				{
					sShareUIRoot = shareUIRoot;
					break;
				}
			}
			if (sShareUIRoot == null)
			{
				return;
			}
		}
		// For either battle outcome, the configured value is ignored. A star count above zero
		// counts as a win, and with no battle scene active the situation is Undefined.
		if (m_Situation == ShareUIRoot.Situation.BattleWin || m_Situation == ShareUIRoot.Situation.BattleFailed)
		{
			XCBattleSceneManager xCBattleSceneManager = EFCamera.instance.activeSceneManager as XCBattleSceneManager;
			if (xCBattleSceneManager != null)
			{
				sShareUIRoot.Init((xCBattleSceneManager.star > 0) ? ShareUIRoot.Situation.BattleWin : ShareUIRoot.Situation.BattleFailed);
			}
			else
			{
				sShareUIRoot.Init(ShareUIRoot.Situation.Undefined);
			}
		}
		else
		{
			sShareUIRoot.Init(m_Situation);
		}
	}

	private void Start()
	{
		// The button is deactivated before Destroy so it stops showing at once, since Destroy
		// takes effect later in the frame.
		if (!GameSettingAssets.Instance.HasShared || EFCamera.instance.buildSceneManager.townCenter.level < 4)
		{
			base.gameObject.SetActive(value: false);
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	private void OnDestroy()
	{
		if (sShareUIRoot != null)
		{
			UnityEngine.Object.Destroy(sShareUIRoot.gameObject);
			sShareUIRoot = null;
		}
	}
}
