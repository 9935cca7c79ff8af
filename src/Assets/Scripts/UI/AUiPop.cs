/*
 * Base popup whose visibility is rootGo's active flag; open shows rootGo and then raises
 * evtClosedMutexDialog with this popup, while close only hides it.
 */
using System;
using UnityEngine;

public class AUiPop : MonoBehaviour {
	public GameObject rootGo;
	public Action<AUiPop> evtClosedMutexDialog;
	
	#region API
	
	public virtual void open() {
		setVisible(true);
		closedMutexDialogs();
	}
	
	public virtual void close() {
		setVisible(false);
	}
	
	public void setVisible(bool isVisible) {
		rootGo.SetActive(isVisible);
	}
	
	public bool IsVisible {
		get {
			// activeSelf ignores the parents, so this stays true under an inactive parent.
			return rootGo.activeSelf;
		}
	}
	
	#endregion
	
	#region Event relevant
	
	protected void closedMutexDialogs() {
		if (this.evtClosedMutexDialog != null) {
			this.evtClosedMutexDialog(this);
		}
	}
	
	#endregion
}
