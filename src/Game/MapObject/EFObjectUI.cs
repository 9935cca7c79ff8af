/*
 * Keeps a pooled UI element placed over a world object on screen. A subclass calls InitObjectUI to
 * take an element from XCObjectUIPoolManager. Each Update then projects an offset world point
 * through EFCamera's camera into the local coordinates of the UI root, and scales the element by
 * the camera's orthographic size ratio. Show and Hide toggle the element, and setting
 * mActiveNextFrame delays Show until the next Update. Clear hides the element and returns it to
 * the pool. A static list, shared by all instances, records the ones counted as hints.
 */
using UnityEngine;
using System.Collections.Generic;
using ValvaTix;

[AutoRecycle("ClearStaticFields")]
public class EFObjectUI : MonoBehaviour
{
	protected ObjectUI mObjectUI;
	/// <summary>
	/// Set by subclass Init methods so that the element is switched on inside Update, in the same
	/// pass that first positions it; Show and Hide reset it.
	/// </summary>
	protected bool mActiveNextFrame = false;
	/// <summary>
	/// Subclasses add and remove themselves here; uiHintList and inHintList read it, and
	/// ClearStaticFields empties it.
	/// </summary>
	protected static List<EFObjectUI> sUIHintList = new List<EFObjectUI>();
	public bool active
	{
		get
		{
			if(mObjectUI == null) return false;
			return mObjectUI.ui.activeSelf;
		}
	}
	
	public ObjectUI objectUI
	{
		get
		{
			return mObjectUI;
		}	
	}
	
	public static List<EFObjectUI> uiHintList
	{
		get
		{
			return sUIHintList;
		}	
	}

	public bool inHintList
	{
		get
		{
			return sUIHintList.Contains(this);
		}
	}

	protected Vector3 mPos;

	/// <summary>
	/// Shared by every instance: the root is found once, and the height stays 640 until a root
	/// supplies its activeHeight.
	/// </summary>
	static protected UIRoot mRoot = null;
	static protected int mUICameraHeight = 640;
	
	protected float mYOffset = 2.5f;

	private void Awake()
	{
		// Only an instance that wakes with no cached root searches the scene; if InGameUI or its
		// UIRoot is missing, later instances search again.
		if(mRoot == null)
		{
			GameObject obj = GameObject.Find("InGameUI");
			if(obj != null)
			{
				mRoot = obj.GetComponent<UIRoot>();
				if(mRoot != null)
				{
					mUICameraHeight = mRoot.activeHeight;
				}
			}
		}
	}

	protected void InitObjectUI(ObjectUIType type)
	{
		mObjectUI = XCObjectUIPoolManager.GetUI(type);
	}
	
	protected virtual void UpdateWorldPos()
	{
		mPos = transform.position;
		mPos.y += mYOffset;
	}
	
	protected virtual void Update()
	{
		if(mObjectUI == null) return;
		
		if(mActiveNextFrame)
		{
			Show ();
		}
		
		UpdateWorldPos();
		Vector3 pos = EFCamera.instance.camera.WorldToScreenPoint(mPos);
		// The screen centre becomes the origin, then the point is rescaled to the root's virtual
		// size. With a 1920x1080 screen and height 640, uiWidth is 1137 after integer division,
		// and screen x 1440 becomes 480 and then 1137*480/1920 = 284.25.
		pos.x -= Screen.width * 0.5f;
		pos.y -= Screen.height * 0.5f;
		pos.z = 0;
		int uiHeight = mUICameraHeight;
		int uiWidth = Screen.width * uiHeight / Screen.height;
		pos.x = uiWidth * pos.x / Screen.width;
		pos.y = uiHeight * pos.y / Screen.height;
		mObjectUI.ui.transform.localPosition = pos;
		mObjectUI.ui.transform.localScale = EFCamera.instance.GetOrthographicSizeRatio() * mObjectUI.orginalScale;
	}
	
	public virtual void Clear()
	{
		// Does nothing if no element was taken or the pool manager is gone; otherwise the element
		// is hidden before it is given back.
		if(mObjectUI == null || XCObjectUIPoolManager.instance == null) return;
		
		Hide();
		XCObjectUIPoolManager.Recycle(ref mObjectUI);
	}
	
	public void Show()
	{
		if(mObjectUI == null) return;
		mObjectUI.ui.SetActive(true);
		mActiveNextFrame = false;
	}
	
	public void Hide()
	{
		if(mObjectUI == null) return;
		if(mObjectUI.ui != null)
		{
			mObjectUI.ui.SetActive(false);
		}
		mActiveNextFrame = false;
	}

	public static void ClearStaticFields()
	{
		sUIHintList.Clear();
	}
}
