/*
 * Copies the public ratio into the attached UISprite's alpha on each frame where ratio has
 * changed, including in edit mode.
 */
using UnityEngine;
[ExecuteInEditMode]
[RequireComponent (typeof (UISprite))]

public class AnimChangeSpriteAlpha : MonoBehaviour
{
	private UISprite mSprite;
	private float mLastRatio;
	public float ratio = 1;
	void Awake()
	{
		mSprite = gameObject.GetComponent<UISprite>();
		// The starting ratio counts as already applied, so alpha stays unchanged until ratio
		// changes.
		mLastRatio = ratio;
	}
	void Update ()
	{
		if(!ratio.Equals(mLastRatio))
		{
			mSprite.alpha = ratio;
			mLastRatio = ratio;
		}
	}
}
