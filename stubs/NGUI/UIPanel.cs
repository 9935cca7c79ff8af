// Stand-in for NGUI 2.x panels: UIPanel (clip region, alpha, constraining content into the clip region), UIDrawCall's
// clipping modes, UIRoot (virtual screen height), UIDraggablePanel and UIDragPanelContents (dragging and resetting
// clipped content), UIScrollBar (bar size) and SpringPanel (springs a panel's content into place over time).
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping
	{
		None,
		HardClip,
		AlphaClip,
		SoftClip,
	}
}

public class UIPanel : MonoBehaviour
{
	[SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	[SerializeField] Vector4 mClipRange = Vector4.zero;
	[SerializeField] Vector2 mClipSoftness = new Vector2(40f, 40f);
	[SerializeField] float mAlpha = 1f;

	/// <summary>The game's switch for its advanced (depth-sorted) draw mode.</summary>
	public bool advanced = false;

	Transform mTrans;

	public Transform cachedTransform
	{
		get
		{
			if (mTrans == null)
				mTrans = transform;
			return mTrans;
		}
	}

	public UIDrawCall.Clipping clipping
	{
		get { return mClipping; }
		set { mClipping = value; }
	}

	/// <summary>Clip region: centre x, y and size z, w in the panel's local space.</summary>
	public Vector4 clipRange
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	public Vector2 clipSoftness
	{
		get { return mClipSoftness; }
		set { mClipSoftness = value; }
	}

	public float alpha
	{
		get { return mAlpha; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mAlpha != v)
			{
				mAlpha = v;
				Refresh();
			}
		}
	}

	/// <summary>Rebuilds every widget of the panel.</summary>
	public void Refresh()
	{
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true))
			w.MarkAsChanged();
	}

	/// <summary>Offset that brings the rectangle min..max inside the clip region.</summary>
	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		float offsetX = mClipRange.z * 0.5f;
		float offsetY = mClipRange.w * 0.5f;
		Vector2 minArea = new Vector2(mClipRange.x - offsetX, mClipRange.y - offsetY);
		Vector2 maxArea = new Vector2(mClipRange.x + offsetX, mClipRange.y + offsetY);
		if (mClipping == UIDrawCall.Clipping.SoftClip)
		{
			minArea.x += mClipSoftness.x;
			minArea.y += mClipSoftness.y;
			maxArea.x -= mClipSoftness.x;
			maxArea.y -= mClipSoftness.y;
		}
		return NGUIMath.ConstrainRect(min, max, minArea, maxArea);
	}

	public bool ConstrainTargetToBounds(Transform target, ref Bounds targetBounds, bool immediate)
	{
		Vector3 offset = CalculateConstrainOffset(targetBounds.min, targetBounds.max);
		if (offset.magnitude > 0f)
		{
			if (immediate)
			{
				target.localPosition += offset;
				targetBounds.center += offset;
				SpringPosition sp = target.GetComponent<SpringPosition>();
				if (sp != null)
					sp.enabled = false;
			}
			else
			{
				SpringPosition.Begin(target.gameObject, target.localPosition + offset, 13f);
			}
			return true;
		}
		return false;
	}

	public bool ConstrainTargetToBounds(Transform target, bool immediate)
	{
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(cachedTransform, target);
		return ConstrainTargetToBounds(target, ref bounds, immediate);
	}
}

public class UIRoot : MonoBehaviour
{
	public enum Scaling
	{
		PixelPerfect,
		FixedSize,
		FixedSizeOnMobiles,
	}

	public Scaling scalingStyle = Scaling.PixelPerfect;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	/// <summary>Height of the virtual screen the UI is laid out in.</summary>
	public int activeHeight
	{
		get
		{
			int height = Mathf.Max(2, Screen.height);
			if (scalingStyle == Scaling.FixedSize)
				return manualHeight;
			if (height < minimumHeight)
				return minimumHeight;
			if (height > maximumHeight)
				return maximumHeight;
			return height;
		}
	}

	/// <summary>UI units per screen pixel.</summary>
	public float pixelSizeAdjustment
	{
		get
		{
			int height = Mathf.Max(2, Screen.height);
			return (float)activeHeight / height;
		}
	}
}

[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
	public bool restrictWithinPanel = true;
	public Vector3 scale = Vector3.one;
	public Vector2 relativePositionOnReset = Vector2.zero;

	UIPanel mPanel;
	Bounds mBounds;
	bool mCalculatedBounds = false;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null)
				mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	/// <summary>Bounds of the panel's content in its local space.</summary>
	public Bounds bounds
	{
		get
		{
			if (!mCalculatedBounds)
			{
				mCalculatedBounds = true;
				mBounds = NGUIMath.CalculateRelativeWidgetBounds(transform, transform);
			}
			return mBounds;
		}
	}

	public void UpdateScrollbars(bool recalculateBounds)
	{
		if (recalculateBounds)
			mCalculatedBounds = false;
	}

	public bool RestrictWithinBounds(bool instant)
	{
		Bounds b = bounds;
		Vector3 constraint = panel.CalculateConstrainOffset(b.min, b.max);
		if (constraint.magnitude > 0.001f)
		{
			if (!instant)
				SpringPanel.Begin(gameObject, transform.localPosition + constraint, 13f);
			else
				MoveRelative(constraint);
			return true;
		}
		return false;
	}

	public void DisableSpring()
	{
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null)
			sp.enabled = false;
	}

	/// <summary>Scrolls to the relative position x, y (0 = left/top, 1 = right/bottom) of the content.</summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		DisableSpring();
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y)
			return;
		UIPanel p = panel;
		Vector4 cr = p.clipRange;
		float hx = cr.z * 0.5f;
		float hy = cr.w * 0.5f;
		float left = b.min.x + hx;
		float right = b.max.x - hx;
		float bottom = b.min.y + hy;
		float top = b.max.y - hy;
		if (p.clipping == UIDrawCall.Clipping.SoftClip)
		{
			left -= p.clipSoftness.x;
			right += p.clipSoftness.x;
			bottom -= p.clipSoftness.y;
			top += p.clipSoftness.y;
		}
		float ox = Mathf.Lerp(left, right, x);
		float oy = Mathf.Lerp(top, bottom, y);
		if (!updateScrollbars)
		{
			Vector3 pos = transform.localPosition;
			if (scale.x != 0f)
				pos.x += cr.x - ox;
			if (scale.y != 0f)
				pos.y += cr.y - oy;
			transform.localPosition = pos;
		}
		if (scale.x != 0f)
			cr.x = ox;
		if (scale.y != 0f)
			cr.y = oy;
		p.clipRange = cr;
		if (updateScrollbars)
			UpdateScrollbars(false);
	}

	public void ResetPosition()
	{
		mCalculatedBounds = false;
		SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y, false);
		SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y, true);
	}

	/// <summary>Moves the content by the offset and the clip region the other way, so the panel shows other content.</summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		Vector4 cr = panel.clipRange;
		cr.x -= relative.x;
		cr.y -= relative.y;
		panel.clipRange = cr;
		UpdateScrollbars(false);
	}

	public void Press(bool pressed)
	{
		if (pressed)
			DisableSpring();
		else if (restrictWithinPanel)
			RestrictWithinBounds(false);
	}

	public void Drag(Vector2 delta)
	{
		MoveRelative(Vector3.Scale(delta, scale));
	}
}

public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;

	UIDraggablePanel Target()
	{
		if (draggablePanel == null)
			draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		return draggablePanel;
	}

	void OnPress(bool pressed)
	{
		if (enabled && Target() != null)
			draggablePanel.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (enabled && Target() != null)
			draggablePanel.Drag(delta);
	}
}

public class UIScrollBar : MonoBehaviour
{
	[SerializeField] float mSize = 1f;

	/// <summary>Share of the bar the foreground covers (0..1).</summary>
	public float barSize
	{
		get { return mSize; }
		set { mSize = Mathf.Clamp01(value); }
	}
}

public class SpringPanel : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	float mThreshold = 0f;

	void Update()
	{
		UIPanel panel = GetComponent<UIPanel>();
		Transform trans = transform;
		if (mThreshold == 0f)
			mThreshold = (target - trans.localPosition).magnitude * 0.005f;
		Vector3 before = trans.localPosition;
		Vector3 after = NGUIMath.SpringLerp(before, target, strength, Time.deltaTime);
		if (mThreshold >= (after - target).magnitude)
		{
			after = target;
			enabled = false;
		}
		trans.localPosition = after;
		Vector3 offset = after - before;
		if (panel != null)
		{
			Vector4 cr = panel.clipRange;
			cr.x -= offset.x;
			cr.y -= offset.y;
			panel.clipRange = cr;
		}
		UIDraggablePanel drag = GetComponent<UIDraggablePanel>();
		if (drag != null)
			drag.UpdateScrollbars(false);
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null)
			sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		if (!sp.enabled)
		{
			sp.mThreshold = 0f;
			sp.enabled = true;
		}
		return sp;
	}
}
