/*
 * Fades every child UIWidget, inactive ones included, toward a target alpha at mDelta per second,
 * then disables itself and calls the callback.
 */
using UnityEngine;

public class CardFadeEffect : MonoBehaviour
{
    private float mFadeTo;
    private float mDelta;
    private UIWidget[] mWidgets;
    private float mCurrentValue;
    private System.Action<CardFadeEffect> mCallback;

    public void Play(float to, float delta, System.Action<CardFadeEffect> callback)
    {
        if (null == mWidgets)
        {
            mWidgets = GetComponentsInChildren<UIWidget>(true);
        }
        mFadeTo = to;
        // A separate tracker decides when to stop. It starts at 0 when fading to 1 and at 1
        // otherwise, so a full fade with delta 2 ends after 0.5 seconds whatever alpha the widgets
        // start from.
        mCurrentValue = (to == 1.0f) ? 0.0f : 1.0f;
        mDelta = delta;
        mCallback = callback;
        enabled = true;
    }

    void LateUpdate()
    {
        float delta = mDelta * Time.deltaTime;
        foreach (UIWidget widget in mWidgets)
        {
            widget.alpha = Mathf.MoveTowards(widget.alpha, mFadeTo, delta);
        }
        mCurrentValue = Mathf.MoveTowards(mCurrentValue, mFadeTo, delta);
        if (mCurrentValue == mFadeTo)
        {
            enabled = false;
            if (null != mCallback)
            {
                mCallback(this);
            }
        }
    }
}
