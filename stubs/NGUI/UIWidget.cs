// Stand-in for NGUI 2.x widgets (UIWidget, UISprite, UISlicedSprite, UIFilledSprite, UILabel, UITexture): they keep
// their state (colour, alpha, depth, pivot, sprite, text, fill...) and call OnFill when changed; no geometry is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mDepth = 0;
	[SerializeField] protected float mGrayScale = 0f;
	[SerializeField] protected float mBrightness = 0f;

	protected bool mChanged = true;
	Transform mTrans;
	UIPanel mPanel;
	BetterList<Vector3> mVerts;
	BetterList<Vector2> mUvs;
	BetterList<Color32> mCols;

	public Transform cachedTransform
	{
		get
		{
			if (mTrans == null)
				mTrans = transform;
			return mTrans;
		}
	}

	public Color color
	{
		get { return mColor; }
		set
		{
			if (mColor != value)
			{
				mColor = value;
				mChanged = true;
			}
		}
	}

	public float alpha
	{
		get { return mColor.a; }
		set
		{
			Color c = mColor;
			c.a = value;
			color = c;
		}
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot != value)
			{
				mPivot = value;
				mChanged = true;
			}
		}
	}

	public int depth
	{
		get { return mDepth; }
		set
		{
			if (mDepth != value)
			{
				mDepth = value;
				mChanged = true;
			}
		}
	}

	/// <summary>Grey-out amount of the game's widget shader (0 = colour, 1 = grey).</summary>
	public float grayScale
	{
		get { return mGrayScale; }
		set
		{
			if (mGrayScale != value)
			{
				mGrayScale = value;
				mChanged = true;
			}
		}
	}

	/// <summary>Brightening amount of the game's widget shader (0 = none).</summary>
	public float brightness
	{
		get { return mBrightness; }
		set
		{
			if (mBrightness != value)
			{
				mBrightness = value;
				mChanged = true;
			}
		}
	}

	public UIPanel panel
	{
		get { return mPanel != null ? mPanel : NGUITools.FindInParents<UIPanel>(gameObject); }
		set { mPanel = value; }
	}

	/// <summary>Offset of the widget's pivot in relative size units.</summary>
	public Vector2 pivotOffset
	{
		get
		{
			Vector2 v = Vector2.zero;
			if (mPivot == Pivot.Top || mPivot == Pivot.Center || mPivot == Pivot.Bottom)
				v.x = -0.5f;
			else if (mPivot == Pivot.TopRight || mPivot == Pivot.Right || mPivot == Pivot.BottomRight)
				v.x = -1f;
			if (mPivot == Pivot.Left || mPivot == Pivot.Center || mPivot == Pivot.Right)
				v.y = 0.5f;
			else if (mPivot == Pivot.BottomLeft || mPivot == Pivot.Bottom || mPivot == Pivot.BottomRight)
				v.y = 1f;
			return v;
		}
	}

	/// <summary>Size of the widget before the transform's scale.</summary>
	public virtual Vector2 relativeSize
	{
		get { return Vector2.one; }
	}

	public void MarkAsChanged()
	{
		mChanged = true;
	}

	public void MarkAsChangedLite()
	{
		mChanged = true;
	}

	internal void ParentHasChanged()
	{
		mPanel = null;
		mChanged = true;
	}

	public virtual void MakePixelPerfect()
	{
		Vector3 scale = cachedTransform.localScale;
		int width = Mathf.RoundToInt(scale.x);
		int height = Mathf.RoundToInt(scale.y);
		scale.x = width;
		scale.y = height;
		scale.z = 1f;
		Vector3 pos = cachedTransform.localPosition;
		pos.z = Mathf.RoundToInt(pos.z);
		if (width % 2 == 1 && (mPivot == Pivot.Top || mPivot == Pivot.Center || mPivot == Pivot.Bottom))
			pos.x = Mathf.Floor(pos.x) + 0.5f;
		else
			pos.x = Mathf.Round(pos.x);
		if (height % 2 == 1 && (mPivot == Pivot.Left || mPivot == Pivot.Center || mPivot == Pivot.Right))
			pos.y = Mathf.Ceil(pos.y) - 0.5f;
		else
			pos.y = Mathf.Round(pos.y);
		cachedTransform.localPosition = pos;
		cachedTransform.localScale = scale;
	}

	protected virtual void Awake()
	{
		mTrans = transform;
	}

	protected virtual void OnEnable()
	{
		mChanged = true;
	}

	/// <summary>Fills the geometry buffers; the stand-in draws nothing, so the base adds no vertices.</summary>
	public virtual void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
	}

	void LateUpdate()
	{
		if (!mChanged)
			return;
		mChanged = false;
		if (mVerts == null)
		{
			mVerts = new BetterList<Vector3>();
			mUvs = new BetterList<Vector2>();
			mCols = new BetterList<Color32>();
		}
		mVerts.Clear();
		mUvs.Clear();
		mCols.Clear();
		OnFill(mVerts, mUvs, mCols);
	}
}

public class UISprite : UIWidget
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;
	[SerializeField] float mFillAmount = 1f;
	[SerializeField] bool mInvert = false;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set
		{
			mAtlas = value;
			mChanged = true;
		}
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set
		{
			if (mSpriteName != value)
			{
				mSpriteName = value;
				mChanged = true;
			}
		}
	}

	public float fillAmount
	{
		get { return mFillAmount; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mFillAmount != v)
			{
				mFillAmount = v;
				mChanged = true;
			}
		}
	}

	public bool invert
	{
		get { return mInvert; }
		set
		{
			if (mInvert != value)
			{
				mInvert = value;
				mChanged = true;
			}
		}
	}

	public UIAtlas.Sprite GetAtlasSprite()
	{
		return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
	}

	public override void MakePixelPerfect()
	{
		UIAtlas.Sprite sp = GetAtlasSprite();
		if (sp != null)
		{
			Rect r = sp.outer;
			cachedTransform.localScale = new Vector3(Mathf.RoundToInt(r.width), Mathf.RoundToInt(r.height), 1f);
		}
		base.MakePixelPerfect();
	}
}

public class UISlicedSprite : UISprite
{
}

public class UIFilledSprite : UISprite
{
}

public class UILabel : UIWidget
{
	[SerializeField] UIFont mFont;
	[SerializeField] string mText = "";
	[SerializeField] int mLineWidth = 0;

	public UIFont font
	{
		get { return mFont; }
		set
		{
			mFont = value;
			mChanged = true;
		}
	}

	public string text
	{
		get { return mText; }
		set
		{
			if (value == null)
				value = "";
			if (mText != value)
			{
				mText = value;
				mChanged = true;
			}
		}
	}

	/// <summary>Maximum width of a line in pixels (0 = unlimited).</summary>
	public int lineWidth
	{
		get { return mLineWidth; }
		set
		{
			if (mLineWidth != value)
			{
				mLineWidth = value;
				mChanged = true;
			}
		}
	}

	/// <summary>Printed size of the text in font-size units: half an em for narrow glyphs, one em for wide ones, one per line; colour codes print nothing.</summary>
	public override Vector2 relativeSize
	{
		get
		{
			if (string.IsNullOrEmpty(mText))
				return Vector2.one;
			float width = 0f;
			float line = 0f;
			int lines = 1;
			for (int i = 0; i < mText.Length; ++i)
			{
				char c = mText[i];
				if (c == '\n')
				{
					width = Mathf.Max(width, line);
					line = 0f;
					++lines;
					continue;
				}
				int symbol = NGUITools.SymbolLength(mText, i);
				if (symbol > 0)
				{
					i += symbol - 1;
					continue;
				}
				line += c >= 0x2E80 ? 1f : 0.5f;
			}
			return new Vector2(Mathf.Max(width, line), lines);
		}
	}

	public override void MakePixelPerfect()
	{
		if (mFont != null)
			cachedTransform.localScale = new Vector3(mFont.size, mFont.size, 1f);
		base.MakePixelPerfect();
	}
}

public class UITexture : UIWidget
{
	[SerializeField] Texture mTexture;
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);

	public Texture mainTexture
	{
		get { return mTexture; }
		set
		{
			mTexture = value;
			mChanged = true;
		}
	}

	public Rect uvRect
	{
		get { return mRect; }
		set
		{
			mRect = value;
			mChanged = true;
		}
	}
}
