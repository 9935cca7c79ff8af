/*
 * Shows confirm and cancel buttons above an object being placed, but only while the build or edit
 * scene manager is active. Init takes a pooled element, points both buttons' messages at this
 * GameObject and starts with building not allowed. The canBuild setter enables or disables the
 * confirm button. Confirm and Cancel pass the action on to whichever of the two managers is
 * active.
 */
using UnityEngine;

public class BuildOrNot : EFObjectUI
{
	private bool mCanBuild;
	
	private UIButtonEx mConfirmButton;
	
	public bool canBuild
	{
		set
		{
			// Uses the button cached by Init, so it must not be set before Init has run.
			mCanBuild = value;
			if(mCanBuild)
			{
				mConfirmButton.Enable();
			}
			else
			{
				mConfirmButton.Disable();
			}
		}
	}
	
	public void Init(float yOffset)
	{
		if(!(EFCamera.instance.activeSceneManager is XCBuildSceneManager) && !(EFCamera.instance.activeSceneManager is XCEditSceneManager)) return;
		
		if(mObjectUI == null)
		{
			InitObjectUI(ObjectUIType.BuildOrNot);
		}
		
		mActiveNextFrame = true;
		
		mYOffset = yOffset;
		
		// Only the flag is reset here; the confirm button keeps its current state until canBuild
		// is set.
		mCanBuild = false;
		Transform confirmTrans = mObjectUI.ui.transform.FindChild("Confirm");
		mConfirmButton = confirmTrans.GetComponent<UIButtonEx>();
		UIButtonMessage confirmMessage = confirmTrans.GetComponent<UIButtonMessage>();
		confirmMessage.target = gameObject;
		Transform cancelTrans = mObjectUI.ui.transform.FindChild("Cancel");
		UIButtonMessage cancelMessage = cancelTrans.GetComponent<UIButtonMessage>();
		cancelMessage.target = gameObject;
	}
	
	void Confirm()
	{
		// Clicks are ignored while building is not allowed.
		if(mCanBuild)
		{
			// For the build manager, the call goes through buildSceneManager rather than the
			// active-manager reference.
			if(EFCamera.instance.activeSceneManager is XCBuildSceneManager)
			{
				EFCamera.instance.buildSceneManager.Build();
			}
			else if(EFCamera.instance.activeSceneManager is XCEditSceneManager)
			{
				(EFCamera.instance.activeSceneManager as XCEditSceneManager).Build();
			}
		}
	}
	
	void Cancel()
	{
		if(EFCamera.instance.activeSceneManager is XCBuildSceneManager)
		{
			EFCamera.instance.buildSceneManager.CancelBuild();
		}
		else if(EFCamera.instance.activeSceneManager is XCEditSceneManager)
		{
			(EFCamera.instance.activeSceneManager as XCEditSceneManager).CancelBuild();
		}
	}
}
