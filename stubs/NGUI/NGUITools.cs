// Stand-in for NGUI 2.x helpers: NGUITools (hierarchy, activity, colour codes, sound volume), NGUIMath (widget
// bounds, constraint and spring maths) and BetterList<T> (NGUI's growable list).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	static bool mLoaded = false;
	static float mGlobalVolume = 1f;

	/// <summary>Global volume of NGUI's sounds, kept in the player preferences.</summary>
	public static float soundVolume
	{
		get
		{
			if (!mLoaded)
			{
				mLoaded = true;
				mGlobalVolume = PlayerPrefs.GetFloat("Sound", 1f);
			}
			return mGlobalVolume;
		}
		set
		{
			if (mGlobalVolume != value)
			{
				mLoaded = true;
				mGlobalVolume = value;
				PlayerPrefs.SetFloat("Sound", value);
			}
		}
	}

	public static bool GetActive(GameObject go)
	{
		return go && go.activeInHierarchy;
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null)
			return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.gameObject.GetComponent<T>();
			if (comp != null)
				return comp;
		}
		return null;
	}

	/// <summary>Tells the widgets under the object that a parent changed, so they find their panel again.</summary>
	public static void MarkParentAsChanged(GameObject go)
	{
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>())
			w.ParentHasChanged();
	}

	/// <summary>Colour as the six hex digits of NGUI's [RRGGBB] codes.</summary>
	public static string EncodeColor(Color c)
	{
		Color32 c32 = c;
		return c32.r.ToString("X2") + c32.g.ToString("X2") + c32.b.ToString("X2");
	}

	public static Color ParseColor(string text, int offset)
	{
		int r = (HexToDecimal(text[offset]) << 4) | HexToDecimal(text[offset + 1]);
		int g = (HexToDecimal(text[offset + 2]) << 4) | HexToDecimal(text[offset + 3]);
		int b = (HexToDecimal(text[offset + 4]) << 4) | HexToDecimal(text[offset + 5]);
		float f = 1f / 255f;
		return new Color(f * r, f * g, f * b);
	}

	static int HexToDecimal(char ch)
	{
		if (ch >= '0' && ch <= '9')
			return ch - '0';
		if (ch >= 'a' && ch <= 'f')
			return ch - 'a' + 10;
		if (ch >= 'A' && ch <= 'F')
			return ch - 'A' + 10;
		return 0xF;
	}

	/// <summary>Length of the colour code ([RRGGBB] or [-]) at the index, 0 when there is none.</summary>
	internal static int SymbolLength(string text, int index)
	{
		if (text[index] != '[')
			return 0;
		if (index + 2 < text.Length && text[index + 1] == '-' && text[index + 2] == ']')
			return 3;
		if (index + 7 < text.Length && text[index + 7] == ']')
		{
			for (int i = 1; i < 7; ++i)
			{
				if (!System.Uri.IsHexDigit(text[index + i]))
					return 0;
			}
			return 8;
		}
		return 0;
	}
}

public static class NGUIMath
{
	/// <summary>Bounds of the widgets under the transform, in its own local space.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform trans)
	{
		return CalculateRelativeWidgetBounds(trans, trans);
	}

	/// <summary>Bounds of the widgets under child, in the local space of root.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform root, Transform child)
	{
		UIWidget[] widgets = child.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0)
			return new Bounds(Vector3.zero, Vector3.zero);
		Vector3 vMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 vMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		foreach (UIWidget w in widgets)
		{
			Vector2 size = w.relativeSize;
			Vector2 offset = w.pivotOffset;
			float x = (offset.x + 0.5f) * size.x;
			float y = (offset.y - 0.5f) * size.y;
			size *= 0.5f;
			Transform toWorld = w.cachedTransform;
			for (int i = 0; i < 4; ++i)
			{
				Vector3 corner = new Vector3(i < 2 ? x - size.x : x + size.x, (i & 1) == 0 ? y - size.y : y + size.y, 0f);
				Vector3 v = root.InverseTransformPoint(toWorld.TransformPoint(corner));
				vMax = Vector3.Max(v, vMax);
				vMin = Vector3.Min(v, vMin);
			}
		}
		Bounds b = new Bounds(vMin, Vector3.zero);
		b.Encapsulate(vMax);
		return b;
	}

	/// <summary>Offset that moves the rectangle min..max inside the area areaMin..areaMax.</summary>
	public static Vector2 ConstrainRect(Vector2 minRect, Vector2 maxRect, Vector2 minArea, Vector2 maxArea)
	{
		Vector2 offset = Vector2.zero;
		float contentX = maxRect.x - minRect.x;
		float contentY = maxRect.y - minRect.y;
		float areaX = maxArea.x - minArea.x;
		float areaY = maxArea.y - minArea.y;
		if (contentX > areaX)
		{
			float diff = contentX - areaX;
			minArea.x -= diff;
			maxArea.x += diff;
		}
		if (contentY > areaY)
		{
			float diff = contentY - areaY;
			minArea.y -= diff;
			maxArea.y += diff;
		}
		if (minRect.x < minArea.x)
			offset.x += minArea.x - minRect.x;
		if (maxRect.x > maxArea.x)
			offset.x -= maxRect.x - maxArea.x;
		if (minRect.y < minArea.y)
			offset.y += minArea.y - minRect.y;
		if (maxRect.y > maxArea.y)
			offset.y -= maxRect.y - maxArea.y;
		return offset;
	}

	/// <summary>Share of the way a spring of this strength covers in deltaTime seconds.</summary>
	public static float SpringLerp(float strength, float deltaTime)
	{
		if (deltaTime > 1f)
			deltaTime = 1f;
		int ms = Mathf.RoundToInt(deltaTime * 1000f);
		deltaTime = 0.001f * strength;
		float cumulative = 0f;
		for (int i = 0; i < ms; ++i)
			cumulative = Mathf.Lerp(cumulative, 1f, deltaTime);
		return cumulative;
	}

	public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		return Vector3.Lerp(from, to, SpringLerp(strength, deltaTime));
	}
}

public class BetterList<T> : IEnumerable<T>
{
	public T[] buffer = new T[0];
	public int size = 0;

	public T this[int i]
	{
		get { return buffer[i]; }
		set { buffer[i] = value; }
	}

	public void Add(T item)
	{
		if (size == buffer.Length)
			System.Array.Resize(ref buffer, size == 0 ? 32 : size * 2);
		buffer[size++] = item;
	}

	public void Clear()
	{
		size = 0;
	}

	public T[] ToArray()
	{
		T[] list = new T[size];
		System.Array.Copy(buffer, list, size);
		return list;
	}

	public IEnumerator<T> GetEnumerator()
	{
		for (int i = 0; i < size; ++i)
			yield return buffer[i];
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
