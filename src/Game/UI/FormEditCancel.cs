/*
 * Shows a cancel button above a building in the edit scene only. Init takes a pooled element,
 * delays its activation and routes the button's message to this GameObject. Cancel asks the edit
 * scene manager to remove the building, and does nothing if a different manager is active by then.
 */
using UnityEngine;

public class FormEditCancel : EFObjectUI {
	public void Init(float yOffset) 
	{
		if(!(EFCamera.instance.activeSceneManager is XCEditSceneManager)) return;
		
		if(mObjectUI == null)
		{
			InitObjectUI(ObjectUIType.FormEditCancel);
		}
		
		mActiveNextFrame = true;
		
		mYOffset = yOffset;
		
		Transform cancelTrans = mObjectUI.ui.transform.FindChild("Cancel");
		UIButtonMessage cancelMessage = cancelTrans.GetComponent<UIButtonMessage>();
		cancelMessage.target = gameObject;
	}

	void Cancel()
	{
		if(EFCamera.instance.activeSceneManager is XCEditSceneManager)
		{
			(EFCamera.instance.activeSceneManager as XCEditSceneManager).RemoveBuilding();
		}
	}
}
