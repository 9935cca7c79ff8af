/*
 * Pools radial city menus. Each manager adds itself to a static list on Awake. OpenOrCreate closes
 * every open menu, then reopens the first closed one or creates a new one from the prefab. Open
 * places the menu on the city, lets each child button decide whether to show, spreads the shown
 * ones on a circle and marks the city on the minimap. Close disables the buttons and plays the
 * scale tween. mIsClosed becomes true only when that tween finishes, so a menu that is still
 * closing is not reused.
 */
using System.Collections.Generic;
using ValvaTix;
using UnityEngine;

[ExecuteInEditMode]
[AutoRecycle]
public class CW2CityOperationManager : MonoBehaviour
{
	public float m_Radius;

	[System.NonSerialized]
	public bool mIsClosed;

	private Transform mCachedTransform;

	private GameObject mCachedGameObject;

	private Transform[] mTsfOperationButtons;

	private GameObject[] mGOOperationButtons;

	private CW2CityOperationButton[] mOperationButtons;

	private TweenScale mTweenScale;

	private CW2City mOwner;

	private static List<CW2CityOperationManager> sListOperationManagers = new List<CW2CityOperationManager>();

	/// <summary>
	/// Only forgets the registered managers and leaves their objects in place, so later
	/// OpenOrCreate calls create new instances.
	/// </summary>
	public static void Clear()
	{
		sListOperationManagers.Clear();
	}

	private void Awake()
	{
		mCachedTransform = base.transform;
		mCachedGameObject = base.gameObject;
		int childCount = mCachedTransform.childCount;
		mTsfOperationButtons = new Transform[childCount];
		mGOOperationButtons = new GameObject[childCount];
		mOperationButtons = new CW2CityOperationButton[childCount];
		// Every child is expected to carry a CW2CityOperationButton, because Open and Close call
		// into each entry of the array.
		for (int i = 0; i < childCount; i++)
		{
			mTsfOperationButtons[i] = mCachedTransform.GetChild(i);
			mGOOperationButtons[i] = mTsfOperationButtons[i].gameObject;
			mOperationButtons[i] = mGOOperationButtons[i].GetComponent<CW2CityOperationButton>();
		}
		mTweenScale = GetComponent<TweenScale>();
		// A fresh menu counts as closed, so OpenOrCreate can hand it out.
		mIsClosed = true;
		sListOperationManagers.Add(this);
	}

	public void Open(CW2City city)
	{
		mCachedGameObject.SetActive(true);
		mCachedTransform.localPosition = city.mCachedTransform.localPosition;
		CW2CityOperationButton[] array = mOperationButtons;
		for (int i = 0; i < array.Length; i++)
		{
			array[i].Init(city);
		}
		Reposition();
		// Clears the handler set by Close, so a close tween still pending cannot hide the reopened
		// menu.
		mTweenScale.callWhenFinished = null;
		mTweenScale.Play(false);
		mTweenScale.Reset();
		mIsClosed = false;
		mOwner = city;
		BattleChooseUI.instance.m_CityWar2Root.m_MiniMapPanel.SetMiniMapEvent(mOwner.m_Data.mCityId);
	}

	public void Close()
	{
		// A menu with no owner is already closed or closing, so a second call does nothing.
		if (!(mOwner == null))
		{
			BattleChooseUI.instance.m_CityWar2Root.m_MiniMapPanel.CloseMiniMapEvent(mOwner.m_Data.mCityId);
			CW2CityOperationButton[] array = mOperationButtons;
			for (int i = 0; i < array.Length; i++)
			{
				array[i].Disable();
			}
			mTweenScale.callWhenFinished = "OnTweenFinished";
			mTweenScale.Play(true);
			mOwner = null;
		}
	}

	private void OnDestroy()
	{
		sListOperationManagers.Remove(this);
	}

	private void Reposition()
	{
		int num = 0;
		GameObject[] array = mGOOperationButtons;
		foreach (GameObject gameObject in array)
		{
			if (gameObject.activeSelf)
			{
				num++;
			}
		}
		// The angle step splits a full turn among the active buttons. Three buttons start at the
		// top and sit at 90, 210 and 330 degrees. Two buttons start at 0 and sit at 0 and 180
		// degrees, side by side.
		float num2 = (float)System.Math.PI * 2f / (float)num;
		float num3 = ((num == 2) ? 0f : ((float)System.Math.PI / 2f));
		for (int j = 0; j < mGOOperationButtons.Length; j++)
		{
			if (mGOOperationButtons[j].activeSelf)
			{
				mTsfOperationButtons[j].localPosition = new Vector3(Mathf.Cos(num3) * m_Radius, Mathf.Sin(num3) * m_Radius, 0f);
				num3 += num2;
			}
		}
	}

	private void OnTweenFinished()
	{
		mCachedGameObject.SetActive(false);
		mIsClosed = true;
	}

	public static void OpenOrCreate(CW2City city, CW2CityOperationManager prefab, Transform container)
	{
		CloseAll();
		foreach (CW2CityOperationManager sListOperationManager in sListOperationManagers)
		{
			if (sListOperationManager.mIsClosed)
			{
				sListOperationManager.Open(city);
				return;
			}
		}
		CW2CityOperationManager cW2CityOperationManager = CocUIUtility.CreateInstance(prefab, container);
		cW2CityOperationManager.Open(city);
	}

	public static void CloseAll()
	{
		foreach (CW2CityOperationManager sListOperationManager in sListOperationManagers)
		{
			if (!sListOperationManager.mIsClosed)
			{
				sListOperationManager.Close();
			}
		}
	}
}
