// Stand-in for 2D Toolkit 1.x sprites: tk2dSpriteCollectionData / tk2dSpriteAnimation hold data only; tk2dBaseSprite and
// tk2dSprite keep their sprite id, colour and scale; tk2dAnimatedSprite steps its clip's frames over the player's
// frames (Time.deltaTime) and calls animationCompleteDelegate when a Once clip ends. Nothing is drawn.
using System;
using UnityEngine;

[Serializable]
public class tk2dSpriteDefinition
{
	public string name;
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

	public int GetSpriteIdByName(string name)
	{
		for (int i = 0; i < spriteDefinitions.Length; ++i)
		{
			if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name)
				return i;
		}
		return 0;
	}
}

[Serializable]
public class tk2dSpriteAnimationFrame
{
	public tk2dSpriteCollectionData spriteCollection;
	public int spriteId;
}

[Serializable]
public class tk2dSpriteAnimationClip
{
	public enum WrapMode
	{
		Loop,
		LoopSection,
		Once,
		PingPong,
		RandomFrame,
		RandomLoop,
		Single,
	}

	public string name = "Default";
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30f;
	public int loopStart = 0;
	public WrapMode wrapMode = WrapMode.Loop;
}

public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

	public int GetClipIdByName(string name)
	{
		for (int i = 0; i < clips.Length; ++i)
		{
			if (clips[i].name == name)
				return i;
		}
		return -1;
	}
}

public class tk2dBaseSprite : MonoBehaviour
{
	[SerializeField] protected tk2dSpriteCollectionData collection;
	[SerializeField] protected int _spriteId = 0;
	[SerializeField] protected Color _color = Color.white;
	[SerializeField] protected Vector3 _scale = Vector3.one;

	public tk2dSpriteCollectionData Collection
	{
		get { return collection; }
		set { collection = value; }
	}

	public int spriteId
	{
		get { return _spriteId; }
		set { _spriteId = value; }
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	/// <summary>Scale of the sprite's mesh; a negative x draws it mirrored.</summary>
	public Vector3 scale
	{
		get { return _scale; }
		set { _scale = value; }
	}

	public void FlipX()
	{
		_scale.x = -_scale.x;
	}

	public int GetSpriteIdByName(string name)
	{
		return collection != null ? collection.GetSpriteIdByName(name) : 0;
	}

	public tk2dSpriteDefinition GetCurrentSpriteDef()
	{
		if (collection == null || _spriteId < 0 || _spriteId >= collection.spriteDefinitions.Length)
			return null;
		return collection.spriteDefinitions[_spriteId];
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dAnimatedSprite : tk2dSprite
{
	public delegate void AnimationCompleteDelegate(tk2dAnimatedSprite sprite, int clipId);

	public tk2dSpriteAnimation anim;
	public int clipId = 0;
	public bool playAutomatically = false;
	public AnimationCompleteDelegate animationCompleteDelegate;

	tk2dSpriteAnimationClip mClip;
	float mClipTime;
	float mClipFps;
	bool mPlaying;
	int mFrame = -1;

	public tk2dSpriteAnimationClip CurrentClip
	{
		get { return mClip; }
	}

	public bool Playing
	{
		get { return mPlaying; }
	}

	void Start()
	{
		if (playAutomatically)
			Play(clipId);
	}

	public int GetClipIdByName(string name)
	{
		return anim != null ? anim.GetClipIdByName(name) : -1;
	}

	public void Play()
	{
		Play(clipId);
	}

	public void Play(string name)
	{
		int id = GetClipIdByName(name);
		if (id >= 0)
			Play(id);
	}

	public void Play(int id)
	{
		clipId = id;
		if (anim != null && id >= 0 && id < anim.clips.Length)
			Play(anim.clips[id], 0f, -1f);
	}

	/// <summary>Plays the clip from clipStartTime seconds, at overrideFps when it is above 0.</summary>
	public void Play(tk2dSpriteAnimationClip clip, float clipStartTime, float overrideFps)
	{
		if (clip == null)
			return;
		mClip = clip;
		mClipFps = overrideFps > 0f ? overrideFps : clip.fps;
		mClipTime = clipStartTime * mClipFps;
		mFrame = -1;
		mPlaying = clip.wrapMode != tk2dSpriteAnimationClip.WrapMode.Single && clip.frames.Length > 0;
		if (clip.frames.Length > 0)
			SetFrameInternal(Mathf.Min((int)mClipTime, clip.frames.Length - 1));
	}

	public void Stop()
	{
		mPlaying = false;
	}

	/// <summary>Shows a frame of the current clip (the clip of clipId when none plays).</summary>
	public void SetFrame(int currFrame)
	{
		if (mClip == null && anim != null && clipId >= 0 && clipId < anim.clips.Length)
			mClip = anim.clips[clipId];
		if (mClip == null || mClip.frames.Length == 0)
			return;
		int frame = currFrame % mClip.frames.Length;
		SetFrameInternal(frame);
		mClipTime = frame;
	}

	void SetFrameInternal(int frame)
	{
		if (mFrame == frame)
			return;
		mFrame = frame;
		tk2dSpriteAnimationFrame f = mClip.frames[frame];
		if (f == null)
			return;
		if (f.spriteCollection != null)
			collection = f.spriteCollection;
		_spriteId = f.spriteId;
	}

	void Update()
	{
		if (!mPlaying || mClip == null)
			return;
		mClipTime += Time.deltaTime * mClipFps;
		int count = mClip.frames.Length;
		int frame = (int)mClipTime;
		switch (mClip.wrapMode)
		{
			case tk2dSpriteAnimationClip.WrapMode.Once:
				if (frame >= count)
				{
					SetFrameInternal(count - 1);
					mPlaying = false;
					if (animationCompleteDelegate != null)
						animationCompleteDelegate(this, clipId);
				}
				else
				{
					SetFrameInternal(frame);
				}
				break;
			case tk2dSpriteAnimationClip.WrapMode.PingPong:
				int period = Mathf.Max(1, count * 2 - 2);
				frame %= period;
				SetFrameInternal(frame < count ? frame : period - frame);
				break;
			case tk2dSpriteAnimationClip.WrapMode.LoopSection:
				int start = Mathf.Clamp(mClip.loopStart, 0, count - 1);
				SetFrameInternal(frame < count ? frame : start + (frame - start) % (count - start));
				break;
			default:
				SetFrameInternal(frame % count);
				break;
		}
	}
}
