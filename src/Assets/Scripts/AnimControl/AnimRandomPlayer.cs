/*
 * Plays a randomly chosen clip once. When it completes, a coroutine waits waitTime seconds and
 * then picks another, repeating for the object's lifetime.
 */
using UnityEngine;
using System.Collections;

public class AnimRandomPlayer : MonoBehaviour
{
	public tk2dAnimatedSprite animSprite;
	public string[] clipName;
	public float waitTime;
	public int frameRate;

	void Awake()
	{
		animSprite.animationCompleteDelegate = AnimationCompleteDelegate;
		playRandom();
	}

	void playRandom()
	{
		// With an empty list nothing plays, so no completion callback fires and the loop stops.
		if(clipName.Length>0)
		{
			// The integer overload's upper bound is exclusive, giving any index from 0 to Length -
			// 1.
			int slot = Random.Range(0, clipName.Length);
			animSprite.Play(clipName[slot]);
			// Once makes the clip end, which triggers the next pick.
			animSprite.CurrentClip.wrapMode = tk2dSpriteAnimationClip.WrapMode.Once;
		}
	}
	void AnimationCompleteDelegate(tk2dAnimatedSprite sprite, int clipId)
	{
		StartCoroutine(NextAnim());
	}
	IEnumerator NextAnim()
	{
		yield return new WaitForSeconds(waitTime);
		playRandom();
	}
}
