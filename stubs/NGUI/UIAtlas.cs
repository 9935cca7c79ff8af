// Stand-in for NGUI 2.x data and sprite animation: UIAtlas (sprite list), UIFont (size, dynamic font),
// DynamicStrokeFont (the game's dynamic font add-on) and UISpriteAnimation (steps a UISprite through an atlas's sprites).
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[Serializable]
	public class Sprite
	{
		public string name = "Unity Bug";
		public Rect outer = new Rect(0f, 0f, 1f, 1f);
		public Rect inner = new Rect(0f, 0f, 1f, 1f);
		public bool rotated = false;
	}

	public List<Sprite> spriteList = new List<Sprite>();

	public Sprite GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name))
			return null;
		foreach (Sprite s in spriteList)
		{
			if (s.name == name)
				return s;
		}
		return null;
	}
}

public class UIFont : MonoBehaviour
{
	public int size = 16;
	public DynamicStrokeFont dynamicFont;
}

public class DynamicStrokeFont : ScriptableObject
{
	/// <summary>Glyphs the font holds; empty = every printable character of the basic planes.</summary>
	public string characters = "";

	public bool HasCharacter(char c)
	{
		if (!string.IsNullOrEmpty(characters))
			return characters.IndexOf(c) >= 0;
		return !char.IsControl(c) && !char.IsSurrogate(c);
	}
}

[RequireComponent(typeof(UISprite))]
public class UISpriteAnimation : MonoBehaviour
{
	[SerializeField] protected int mFPS = 30;
	[SerializeField] protected string mPrefix = "";
	[SerializeField] protected bool mLoop = true;

	protected UISprite mSprite;
	protected float mDelta = 0f;
	protected int mIndex = 0;
	protected bool mActive = true;
	protected List<string> mSpriteNames = new List<string>();

	protected virtual void Start()
	{
		RebuildSpriteList();
	}

	protected virtual void Update()
	{
		if (mActive && mSpriteNames.Count > 1 && mFPS > 0f)
		{
			mDelta += Time.deltaTime;
			float rate = 1f / mFPS;
			if (rate < mDelta)
			{
				mDelta = (rate > 0f) ? mDelta - rate : 0f;
				if (++mIndex >= mSpriteNames.Count)
				{
					mIndex = 0;
					mActive = mLoop;
				}
				if (mActive)
				{
					mSprite.spriteName = mSpriteNames[mIndex];
					mSprite.MakePixelPerfect();
				}
			}
		}
	}

	void RebuildSpriteList()
	{
		if (mSprite == null)
			mSprite = GetComponent<UISprite>();
		mSpriteNames.Clear();
		if (mSprite != null && mSprite.atlas != null)
		{
			foreach (UIAtlas.Sprite s in mSprite.atlas.spriteList)
			{
				if (string.IsNullOrEmpty(mPrefix) || s.name.StartsWith(mPrefix))
					mSpriteNames.Add(s.name);
			}
			mSpriteNames.Sort();
		}
	}

	public void Reset()
	{
		mActive = true;
		mIndex = 0;
		if (mSprite != null && mSpriteNames.Count > 0)
		{
			mSprite.spriteName = mSpriteNames[mIndex];
			mSprite.MakePixelPerfect();
		}
	}
}
