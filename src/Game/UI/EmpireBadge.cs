/*
 * Shows a badge sprite, and optionally a name, relative to an object's position. The
 * three-argument Init first runs the two-argument one, which takes a pooled element, delays its
 * activation and sets the sprite. It then finds and fills the name label. A child that isn't found
 * is simply left unset. Clear blanks the name text before dropping its reference.
 */
using UnityEngine;

public class EmpireBadge : EFObjectUI
{
	protected UISprite mEmpireBadge;
	protected UILabelEx mEmpireName;
	
	public void Init(float yOffset, string spriteName, string empireName)
	{
		Init(yOffset, spriteName);
		
		if(mEmpireName == null)
		{
			Transform tempTrans = mObjectUI.ui.transform.Find("Name");
			if(tempTrans != null)
			{
				mEmpireName = tempTrans.GetComponent<UILabelEx>();
			}
		}
		
		if(mEmpireName != null)
		{
			mEmpireName.text = empireName;
		}
	}
	
	public void Init(float yOffset, string spriteName)
	{
		if(mObjectUI == null)
		{
			InitObjectUI(ObjectUIType.EmpireBadge);
		}
		
		mActiveNextFrame = true;
		
		mYOffset = yOffset;
		
		if(mEmpireBadge == null)
		{
			Transform tempTrans = mObjectUI.ui.transform.Find("Sprite");
			if(tempTrans != null)
			{
				mEmpireBadge = tempTrans.GetComponent<UISprite>();
			}
		}

		if(mEmpireBadge != null)
		{
			mEmpireBadge.spriteName = spriteName;
		}
	}
	
	protected override void UpdateWorldPos()
	{
		mPos = transform.position;
		// Placed 3.8 units below the offset passed to Init.
		mPos.y += mYOffset-3.80f;
	}
	
	public override void Clear()
	{
		base.Clear();
		mEmpireBadge = null;
		if(mEmpireName != null)
		{
			mEmpireName.text = string.Empty;
			mEmpireName = null;
		}
	}
}
