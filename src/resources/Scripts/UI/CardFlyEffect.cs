/*
 * Moves this object's local position toward a target at mDelta units per second, then disables
 * itself and calls the optional callback.
 */
using UnityEngine;

public class CardFlyEffect : MonoBehaviour
{
    private Vector3 mTargetPosition;
    private float mDelta;
    private Transform mTransform;
    private System.Action<CardFlyEffect> mCallback;

    public void Play(Vector3 to, float delta, System.Action<CardFlyEffect> callback = null)
    {
        if (null == mTransform)
        {
            mTransform = transform;
        }
        mTargetPosition = to;
        mDelta = delta;
        mCallback = callback;
        enabled = true;
    }

    void LateUpdate()
    {
        float delta = mDelta * Time.deltaTime;
        Vector3 dest = Vector3.MoveTowards(mTransform.localPosition, mTargetPosition, delta);
        mTransform.localPosition = dest;

        // MoveTowards returns the target exactly once it is within one step, so the equality
        // holds; a 200-unit move at delta 400 finishes after about 0.5 seconds.
        if (dest == mTargetPosition)
        {
            enabled = false;
            if (null != mCallback)
            {
                mCallback(this);
            }
        }
    }
}
