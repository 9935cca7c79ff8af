/*
 * Plays the sprite list once instead of looping. Frames advance when the accumulated time passes
 * 1/mFPS. After the last frame, the animation stops, leaves that last frame shown and tells the
 * registered owner to clear.
 */
using UnityEngine;


public class UISpriteAnimationEx : UISpriteAnimation
{
    private EFObjectUI mOwner;

    public EFObjectUI owner
    {
        get { return mOwner; }
    }

    void Update()
    {
        if (mActive && mSpriteNames.Count > 1 && Application.isPlaying && mFPS > 0f)
        {
            mDelta += Time.deltaTime;
            float rate = 1f / mFPS;

            if (rate < mDelta)
            {
                // Carries the extra time into the next frame. At 10 fps, a delta of 0.12 advances
                // one frame and keeps 0.02.
                mDelta = (rate > 0f) ? mDelta - rate : 0f;

                if (++mIndex >= mSpriteNames.Count)
                {
                    mIndex = 0;
                    mActive = false;
                    if (mOwner != null)
                    {
                        mOwner.Clear();
                    }
                }

                if (mActive)
                {
                    mSprite.spriteName = mSpriteNames[mIndex];
                    mSprite.MakePixelPerfect();
                }
            }
        }
    }

    public void RegisterOwner(EFObjectUI objectUI)
    {
        mOwner = objectUI;
    }
}
