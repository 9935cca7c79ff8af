/*
 * Shows an animated arrow above a target; the UI is built, and its first child's sprite animation
 * hooked and reset, only on the first Init.
 */
using UnityEngine;

//箭头指示图片
public class TargetArrow : EFObjectUI
{
    private UISpriteAnimationEx mAnim;

    public void Init(float yOffset)
    {
        if (mObjectUI == null)
        {
            InitObjectUI(ObjectUIType.TargetArrow);

            Transform trans = mObjectUI.ui.transform.GetChild(0);
            mAnim = trans.GetComponent<UISpriteAnimationEx>();

            if (mAnim != null)
            {
                mAnim.RegisterOwner(this);
                mAnim.Reset();
            }
        }

        mActiveNextFrame = true;

        // The offset is scaled to 40%, so 5 becomes 2.
        mYOffset = yOffset * 0.4f;
    }
}
