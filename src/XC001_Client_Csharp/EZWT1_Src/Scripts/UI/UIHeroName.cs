/*
 * Shows a name label above a hero; the label is built on the first Init and placed at the object's
 * position plus an offset.
 */
using UnityEngine;

public class HeroName : EFObjectUI {

    protected UILabelEx mNameLabel;

    public void Init(float yOffset, string name)
    {

        if (mObjectUI == null)
        {
            InitObjectUI(ObjectUIType.HeroName);
        }

        mActiveNextFrame = true;
        mYOffset = yOffset;

        if (mNameLabel == null)
        {
            Transform trans = mObjectUI.ui.transform.FindChild("Name");
            mNameLabel = trans.GetComponent<UILabelEx>();
        }

        mNameLabel.text = name;
    }
	
	
	
	protected override void UpdateWorldPos() {
		mPos = transform.position;
        var healthBar = GetComponent<HealthBar>();
        // When a HealthBar on the same object reports active, the name sits 0.5 units higher than
        // the plain offset.
        if (healthBar != null && healthBar.active)
        {
            mPos.y += mYOffset +0.5f;
        }
        else
        {
            mPos.y += mYOffset;
        }
	}

    public override void Clear() {
        base.Clear();
        // Nulled so that the next Init finds the label again.
        mNameLabel = null;
    }
}
