/*
 * Shows the gold and food bars and runs the row of operation buttons for the selected building.
 * Start collects the BuildingOperate children of m_OperateGrid, sorts them by object name and
 * gives each one its bit in BuildingOperate.Type, so a selection arrives as a bitmask. OnSelect
 * first flies out every visible button and waits until each one reports through OnOperateFlyEnd.
 * Only then does it fly in the buttons from the new mask with staggered delays and show the
 * selection name. LateUpdate eases the resource bars toward the player's amounts whenever
 * PlayerData raises an update flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CommomUI : MonoBehaviour
{
	private PlayerData ptrPlayerData;

	public UILabel GoldNumTxt;

	public UILabel GoldMaxNumTxt;

	public UISlider GoldBar;

	public Animation GoldAnim;

	public UILabel FoodNumTxt;

	public UILabel FoodMaxNumTxt;

	public UISlider FoodBar;

	public Animation FoodAnim;

	public UICenterGrid m_OperateGrid;

	public UILabel m_SelectionName;

	public float m_BOLowPosition;

	public float m_BOHighPosition;

	public AnimationCurve m_BOAnimationCurve = new AnimationCurve(new Keyframe[]
	{
		new Keyframe(0f, 0f),
		new Keyframe(1f, 1f)
	});

	public AnimationCurve m_BOAlphaAnimationCurve = new AnimationCurve(new Keyframe[]
	{
		new Keyframe(0f, 0f),
		new Keyframe(1f, 1f)
	});

	public float m_BOFlyDeltaValue;

	public float m_WaitingTimeInterval = 0.2f;

	/// <summary>
	/// Indices into mOperates of the buttons chosen by the last OnSelect, in ascending order.
	/// </summary>
	private List<int> mOperateUIList = new List<int>();

	/// <summary>
	/// Buttons still flying out; the fly-in waits until this reaches 0.
	/// </summary>
	private int mWaitingOperateUIFlyoutCount;

	private EFBuilding mSelectedBuilding;

	private BuildingOperate[] mOperates;

	private CardFadeEffect m_SelectionNameAnimation;

	private void Start()
	{
		this.ptrPlayerData = XCPlayerManager.instance.Player;
		Transform transform = this.m_OperateGrid.transform;
		int childCount = transform.childCount;
		this.mOperates = new BuildingOperate[childCount];
		for (int i = 0; i != childCount; i++)
		{
			Transform child = transform.GetChild(i);
			this.mOperates[i] = child.GetComponent<BuildingOperate>();
		}
		// Sorting by name makes each button's bit depend only on the child names, not on their
		// order in the hierarchy.
		Array.Sort<BuildingOperate>(this.mOperates, new Comparison<BuildingOperate>(this.SortBuildingOperate));
		Type typeFromHandle = typeof(BuildingOperate.Type);
		for (int j = 0; j != childCount; j++)
		{
			// Each type string must name a public static field of BuildingOperate.Type, because
			// the GetField result is used unchecked; an int mask holds at most 32 distinct bits.
			typeFromHandle.GetField(this.mOperates[j].type).SetValue(null, 1 << j);
		}
		this.m_SelectionNameAnimation = this.m_SelectionName.GetComponent<CardFadeEffect>();
		this.GoldBar.sliderValue = 0f;
		this.FoodBar.sliderValue = 0f;
	}

	public bool showBuildingOperate
	{
		set
		{
			// Only listed buttons are toggled; OPERATE_MulUpgrade and OPERATE_Rotate keep their
			// current active state.
			if (this.mOperateUIList.Count > 0)
			{
				foreach (int current in this.mOperateUIList)
				{
					if (!(this.mOperates[current].type == "OPERATE_MulUpgrade") && !(this.mOperates[current].type == "OPERATE_Rotate"))
					{
						this.mOperates[current].gameObject.SetActive(value);
					}
				}
			}
		}
	}

	public void ResetBuildingOperate()
	{
		if (this.mOperateUIList.Count > 0)
		{
			foreach (int current in this.mOperateUIList)
			{
				this.mOperates[current].Reset();
			}
		}
	}

	/// <summary>
	/// This method and OnUnSelect both do nothing in edit mode or before Start has built mOperates.
	/// </summary>
	public void OnSelect(int operateList, EFBuilding building)
	{
		if (EFGlobal.instance.isEditMode || this.mOperates == null)
		{
			return;
		}
		// This clears the list and starts the fly-out before the new indices are added, so
		// CheckReadyFlyin below runs the fly-in at once only if no button was visible.
		this.OnUnSelect();
		this.mSelectedBuilding = building;
		for (int i = 0; i != this.mOperates.Length; i++)
		{
			// Bit i selects mOperates[i]; for example, mask 0b101 lists buttons 0 and 2.
			if ((operateList & 1 << i) != 0)
			{
				this.mOperateUIList.Add(i);
			}
		}
		this.CheckReadyFlyin();
	}

	public void OnUnSelect()
	{
		if (EFGlobal.instance.isEditMode || this.mOperates == null)
		{
			return;
		}
		this.mWaitingOperateUIFlyoutCount = 0;
		this.mOperateUIList.Clear();
		float num = 0f;
		for (int i = 0; i != this.mOperates.Length; i++)
		{
			GameObject gameObject = this.mOperates[i].gameObject;
			if (gameObject.activeSelf)
			{
				// Delays grow by m_WaitingTimeInterval for each visible button; with three visible
				// buttons and an interval of 0.2 they start at 0, 0.2 and 0.4 seconds.
				this.mOperates[i].Play(num, 0f);
				num += this.m_WaitingTimeInterval;
				this.mWaitingOperateUIFlyoutCount++;
			}
		}
		this.m_SelectionNameAnimation.Play(0f, this.m_BOFlyDeltaValue, new Action<CardFadeEffect>(this.OnSelectionNameFadeEnd));
	}

	public void OnOperateFlyEnd(BuildingOperate bo, float target)
	{
		// The ends of fly-ins (target 1) are ignored here; only fly-outs count down.
		if (target == 0f)
		{
			this.mWaitingOperateUIFlyoutCount--;
			bo.gameObject.SetActive(false);
			this.CheckReadyFlyin();
		}
	}

	private void OnSelectionNameFadeEnd(CardFadeEffect fx)
	{
		this.m_SelectionName.gameObject.SetActive(false);
	}

	private void CheckReadyFlyin()
	{
		// Called after every fly-out ends, but it acts only once the last one has.
		if (this.mWaitingOperateUIFlyoutCount > 0)
		{
			return;
		}
		if (this.mOperateUIList.Count > 0)
		{
			foreach (int current in this.mOperateUIList)
			{
				this.mOperates[current].gameObject.SetActive(true);
			}
			// Reposition runs after activation so the grid lays out exactly the chosen buttons.
			this.m_OperateGrid.Reposition();
			BrareVioManager.instance.buildUI.CloseStretchButton();
			float num = 0f;
			foreach (int current2 in this.mOperateUIList)
			{
				BuildingOperate buildingOperate = this.mOperates[current2];
				buildingOperate.Init(this.mSelectedBuilding);
				buildingOperate.Play(num, 1f);
				num += this.m_WaitingTimeInterval;
			}
			if (this.mSelectedBuilding != null)
			{
				this.m_SelectionName.gameObject.SetActive(true);
				UpdateObjectNameLabel component = this.m_SelectionName.GetComponent<UpdateObjectNameLabel>();
				// Natural objects and decorations show the plain name with level -1; other
				// buildings append their level unless it is 0.
				if (this.mSelectedBuilding is EFNatural)
				{
					NaturalBasePredefinedData data = EFUtility.GetNaturalPreData().GetData(this.mSelectedBuilding.objectID);
					if (data != null)
					{
						this.m_SelectionName.text = COCLocalization.L.GetString(data.name);
						component.name = data.name;
						component.level = -1;
					}
				}
				else if (this.mSelectedBuilding is EFDecoration)
				{
					DecorationBasePreData data2 = EFUtility.GetDecorationPreData().GetData(this.mSelectedBuilding.objectID);
					if (data2 != null)
					{
						this.m_SelectionName.text = COCLocalization.L.GetString(data2.name);
						component.name = data2.name;
						component.level = -1;
					}
				}
				else
				{
					BuildingBasePredefinedData data3 = EFUtility.GetBuildingPredefinedData().GetData(this.mSelectedBuilding.objectID);
					if (data3 != null)
					{
						if (this.mSelectedBuilding.level == 0)
						{
							this.m_SelectionName.text = COCLocalization.L.GetString(data3.name);
						}
						else
						{
							this.m_SelectionName.text = COCLocalization.L.GetString(data3.name) + " (" + COCLocalization.L.IBI_LEVEL + " " + this.mSelectedBuilding.level + ")";
						}
						component.name = data3.name;
						component.level = this.mSelectedBuilding.level;
					}
				}
				this.m_SelectionNameAnimation.Play(1f, this.m_BOFlyDeltaValue, null);
			}
		}
	}

	private int SortBuildingOperate(BuildingOperate bo1, BuildingOperate bo2)
	{
		return string.CompareOrdinal(bo1.name, bo2.name);
	}

	private void LateUpdate()
	{
		PlayerData playerData = this.ptrPlayerData;
		if (playerData.NeedUpdateGoldUI && CommomUI.UpdateResBar(this.GoldBar, this.GoldNumTxt, this.GoldAnim, playerData.GetGold(), playerData.GetGoldMax()))
		{
			playerData.NeedUpdateGoldUI = false;
		}
		if (playerData.NeedUpdateFoodUI && CommomUI.UpdateResBar(this.FoodBar, this.FoodNumTxt, this.FoodAnim, playerData.GetFood(), playerData.GetFoodMax()))
		{
			playerData.NeedUpdateFoodUI = false;
		}
		// Because of the else, at most one maximum is refreshed per frame; a pending food maximum
		// waits a frame while the gold one is handled.
		if (playerData.NeedUpdateGoldMaxUI)
		{
			playerData.NeedUpdateGoldMaxUI = false;
			CommomUI.UpdateResMax(this.GoldBar, this.GoldMaxNumTxt, playerData.GetGold(), playerData.GetGoldMax());
		}
		else if (playerData.NeedUpdateFoodMaxUI)
		{
			playerData.NeedUpdateFoodMaxUI = false;
			CommomUI.UpdateResMax(this.FoodBar, this.FoodMaxNumTxt, playerData.GetFood(), playerData.GetFoodMax());
		}
	}

	private static bool UpdateResBar(UISlider bar, UILabel lbl, Animation anim, int cur, int max)
	{
		// The clip is restarted whenever it has stopped, so it keeps replaying while the bar is
		// still moving.
		if (!anim.isPlaying)
		{
			anim.clip.wrapMode = WrapMode.Once;
			anim.Play();
		}
		float num = bar.sliderValue;
		// A max of 0 gives a target of 0 instead of dividing by zero.
		float num2 = (max > 0) ? ((float)cur / (float)max) : 0f;
		// The bar moves at most 0.5 of its length per second; going from 0.2 to 0.8 with 0.02 s
		// frames is 0.01 per frame, about 60 frames. Meanwhile the label shows the in-between
		// amount.
		float num3 = 0.5f * Time.deltaTime;
		float num4 = num2 - num;
		if (num4 > num3)
		{
			num += num3;
		}
		else if (num4 < -num3)
		{
			num -= num3;
		}
		else
		{
			// Within one step of the target the bar snaps to it, shows the exact amount and
			// reports done, so the caller clears its flag.
			bar.sliderValue = num2;
			lbl.text = cur.ToString();
			return true;
		}
		bar.sliderValue = num;
		lbl.text = ((int)(num * (float)max)).ToString();
		return false;
	}

	private static void UpdateResMax(UISlider bar, UILabel lbl, int cur, int max)
	{
		lbl.text = max.ToString();
		// With a max of 0 only the label changes.
		if (max > 0)
		{
			bar.sliderValue = (float)cur / (float)max;
		}
	}
}
