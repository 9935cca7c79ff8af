/*
 * Shows one force the player can join and refreshes its name, description, icon and status each
 * time it is enabled.
 */
using UnityEngine;

public class CW2ForceIcon : MonoBehaviour
{
	public EFObjectID forceID;

	public UILabelEx forceName;

	public UILabelEx forceDesp;

	public UISprite forceIcon;

	public UILabelEx status;

	public UISprite[] fadeSprites;

	public BoxCollider collider;

	public CW2CityManager manager;

	private ForceData data;

	private void OnEnable()
	{
		forceName.text = EFUtility.GetForceName(forceID);
		forceDesp.text = EFUtility.GetForceDesp(forceID);
		forceIcon.spriteName = EFUtility.GetForceIcon(forceID);
		data = CityWar2Data.Instance.GetForceData(forceID);
		// With no force data, the status text, collider and sprite shading keep whatever they had
		// before.
		if (data != null)
		{
			// A normal force shows in green, stays clickable and keeps full color. Any other
			// status shows in red, turns off the collider so clicks stop, and grays the sprites.
			if (data.status == ForceStatus.normal)
			{
				status.text = COCLocalization.L.CW_ForceStatuNormal;
				status.color = Color.green;
				collider.enabled = true;
				UISprite[] array = fadeSprites;
				foreach (UISprite uISprite in array)
				{
					uISprite.grayScale = 0f;
				}
			}
			else
			{
				status.text = COCLocalization.L.CW_ForceStatuFail;
				status.color = Color.red;
				collider.enabled = false;
				UISprite[] array = fadeSprites;
				foreach (UISprite uISprite2 in array)
				{
					uISprite2.grayScale = 1f;
				}
			}
		}
	}

	private void OnClick()
	{
		EFGlobal.instance.dialogUI.InitComplex(OnClickHandle, string.Format(COCLocalization.L.CW_JoinForceTips, EFUtility.GetForceName(forceID)));
	}

	/// <summary>
	/// Only a confirmed dialog passes the force on to the manager's SelectForce.
	/// </summary>
	private void OnClickHandle(bool ret)
	{
		if (ret)
		{
			manager.SelectForce(forceID);
		}
	}
}
