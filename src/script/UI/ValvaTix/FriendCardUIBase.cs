/*
 * Shared drag handling for friend cards: the first drag of a press hides the parent FriendListUI
 * menu, and releasing the press re-arms it for the next drag.
 */
using UnityEngine;

public abstract class FriendCardUIBase : MonoBehaviour
{
	private void OnDrag()
	{
		if (this._dg)
		{
			return;
		}
		this._dg = true;
		FriendListUI root = this.GetRoot();
		root.HideMenu();
	}

	private void OnPress(bool isPress)
	{
		if (!isPress)
		{
			this._dg = false;
		}
	}

	protected FriendListUI GetRoot()
	{
		return NGUITools.FindInParents<FriendListUI>(base.gameObject);
	}

	private bool _dg;
}
