/// <summary>
/// Pools radial city-action menus; each instance adds itself to a shared static list on Awake and
/// removes itself on destroy. OpenOrCreate calls Close on every open menu, then reuses the first
/// fully closed one or instantiates the prefab. Open moves the menu onto the city, lets each child
/// button set its own visibility, and places the visible ones on a circle. Close plays the scale
/// tween; the object is hidden and marked closed only when the tween finishes, so a menu still
/// closing is not reused.
/// </summary>
[ValvaTix.AutoRecycle]
[UnityEngine.ExecuteInEditMode]
public class CWCityOperationManager : UnityEngine.MonoBehaviour
{
	public float m_Radius;

	[System.NonSerialized]
	public bool mIsClosed;

	private UnityEngine.Transform mCachedTransform;

	private UnityEngine.GameObject mCachedGameObject;

	/// <summary>
	/// Parallel arrays indexed by child order; an entry in mOperationButtons is null for a child
	/// without a CWCityOperationButton.
	/// </summary>
	private UnityEngine.Transform[] mTsfOperationButtons;

	private UnityEngine.GameObject[] mGOOperationButtons;

	private CWCityOperationButton[] mOperationButtons;

	private TweenScale mTweenScale;

	private static System.Collections.Generic.List<CWCityOperationManager> sListOperationManagers = new System.Collections.Generic.List<CWCityOperationManager>();

	/// <summary>
	/// Only empties the registry; the menus themselves remain.
	/// </summary>
	public static void Clear()
	{
		CWCityOperationManager.sListOperationManagers.Clear();
	}

	private void Awake()
	{
		this.mCachedTransform = base.transform;
		this.mCachedGameObject = base.gameObject;
		int childCount = this.mCachedTransform.childCount;
		this.mTsfOperationButtons = new UnityEngine.Transform[childCount];
		this.mGOOperationButtons = new UnityEngine.GameObject[childCount];
		this.mOperationButtons = new CWCityOperationButton[childCount];
		for (int i = 0; i < childCount; i++)
		{
			this.mTsfOperationButtons[i] = this.mCachedTransform.GetChild(i);
			this.mGOOperationButtons[i] = this.mTsfOperationButtons[i].gameObject;
			this.mOperationButtons[i] = this.mGOOperationButtons[i].GetComponent<CWCityOperationButton>();
		}
		this.mTweenScale = base.GetComponent<TweenScale>();
		// Starts closed so that OpenOrCreate can pick this instance.
		this.mIsClosed = true;
		CWCityOperationManager.sListOperationManagers.Add(this);
	}

	public void Open(CWCity city)
	{
		this.mCachedGameObject.SetActive(true);
		this.mCachedTransform.localPosition = city.mCachedTransform.localPosition;
		CWCityOperationButton[] array = this.mOperationButtons;
		for (int i = 0; i < array.Length; i++)
		{
			CWCityOperationButton cwcityOperationButton = array[i];
			cwcityOperationButton.Init(city);
		}
		this.Reposition();
		// Drops a pending OnTweenFinished from an interrupted Close, which would otherwise hide
		// the menu that was just opened.
		this.mTweenScale.callWhenFinished = null;
		this.mTweenScale.Play(false);
		this.mTweenScale.Reset();
		this.mIsClosed = false;
	}

	public void Close()
	{
		CWCityOperationButton[] array = this.mOperationButtons;
		for (int i = 0; i < array.Length; i++)
		{
			CWCityOperationButton cwcityOperationButton = array[i];
			// Every button is disabled before the tween starts.
			cwcityOperationButton.Disable();
		}
		this.mTweenScale.callWhenFinished = "OnTweenFinished";
		this.mTweenScale.Play(true);
	}

	private void OnDestroy()
	{
		CWCityOperationManager.sListOperationManagers.Remove(this);
	}

	private void Reposition()
	{
		int num = 0;
		UnityEngine.GameObject[] array = this.mGOOperationButtons;
		for (int i = 0; i < array.Length; i++)
		{
			UnityEngine.GameObject gameObject = array[i];
			if (gameObject.activeSelf)
			{
				num++;
			}
		}
		// Spaces the buttons evenly around the circle, starting at the top. With exactly two
		// visible buttons, the start angle is 0, so they sit right and left. For example, three
		// buttons land at 90°, 210° and 330°.
		float num2 = 6.28318548f / (float)num;
		float num3 = (float)((num != 2) ? 1.57079637f : 0.0);
		for (int j = 0; j < this.mGOOperationButtons.Length; j++)
		{
			if (this.mGOOperationButtons[j].activeSelf)
			{
				this.mTsfOperationButtons[j].localPosition = new UnityEngine.Vector3(UnityEngine.Mathf.Cos(num3) * this.m_Radius, UnityEngine.Mathf.Sin(num3) * this.m_Radius, 0f);
				num3 += num2;
			}
		}
	}

	private void OnTweenFinished()
	{
		this.mCachedGameObject.SetActive(false);
		this.mIsClosed = true;
	}

	public static void OpenOrCreate(CWCity city, CWCityOperationManager prefab, UnityEngine.Transform container)
	{
		CWCityOperationManager.CloseAll();
		foreach (CWCityOperationManager current in CWCityOperationManager.sListOperationManagers)
		{
			if (current.mIsClosed)
			{
				current.Open(city);
				return;
			}
		}
		CWCityOperationManager cWCityOperationManager = CocUIUtility.CreateInstance<CWCityOperationManager>(prefab, container);
		cWCityOperationManager.Open(city);
	}

	public static void CloseAll()
	{
		foreach (CWCityOperationManager current in CWCityOperationManager.sListOperationManagers)
		{
			if (!current.mIsClosed)
			{
				current.Close();
			}
		}
	}
}
