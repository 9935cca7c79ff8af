/*
 * Sets up a building or decoration card. Its built-count text and availability come from the
 * town-center limit table, the letter-decoration total or the decoration flag. It then rebuilds
 * the preview icon and runs the shared _Init. Last, it fills the name, build time, price and
 * description from the decoration or building tables.
 */
using System;
using UnityEngine;


public class ShopItemCard_Building : ShopItemCard
{
	public GameObject m_TimeIcon;
	public UILabel m_BuiltCount;

	public Transform m_BuildingIconRoot;

    UIButtonEx2 m_BuildingIconEffects;
	

	public override void Init(ShopItemDatabase.ItemBuilding data, bool isAvailable)
	{
		var id = data.Id;
		int count;
		// A building id missing from the cached overview counts as none built.
		if (!ShopItemDatabase.sCachedBuildingOverview.TryGetValue(id, out count))
		{
			count = 0;
		}

		var preData = EFUtility.GetTownCenterLevelPreData();
		var bcData = preData.GetData(data.Id);
		if (bcData != null)
		{
			//fixed building
			if (bcData.count == 0)
			{
				m_BuiltCount.text = string.Format(COCLocalization.L.IST_LEVELLIMIT, bcData.requirement);
			}
			else
			{
				m_BuiltCount.text = COCLocalization.L.IST_BUILT + count + @"/" + bcData.count;
			}
			// The building is buyable only while below its limit, so 2 of 3 built is available. A
			// limit of 0, shown as the level requirement, is never available.
			isAvailable = count < bcData.count;
		}
		else if (EFUtility.IsLetterDecoration(data.Id))
		{
			var letterCount = EFCamera.instance.buildSceneManager.CachedLetterCount;

			var letterTotalCount = EFUtility.GetDecorationPreData().letterTotalCount;

			m_BuiltCount.text = COCLocalization.L.IST_BUILT + letterCount + @"/" + letterTotalCount;

			isAvailable = letterCount < letterTotalCount;
		}
		else
		{
			//decoration
			m_BuiltCount.text = string.Empty;
			// Items outside both tables are available only when flagged as decorations.
			isAvailable = data.m_IsDecoration;
		}

		//remove all old buildings in the view
		foreach (Transform child in m_BuildingIconRoot)
		{
			UnityEngine.Object.Destroy(child.gameObject);
		}
		// The previous preview children are destroyed first so the card holds only this item's
		// icon. The button effect component is added only once and is pointed at the new icon's
		// widgets, inactive ones included.
		var gob = CocUIUtility.CreateBuildingUI(data.Id, m_BuildingIconRoot, Vector3.zero, Vector3.one);
		if (gob != null)
		{
			if (m_BuildingIconEffects == null)
			{
				m_BuildingIconEffects = gameObject.AddComponent<UIButtonEx2>();
			}

			m_BuildingIconEffects.m_Targets = gob.GetComponentsInChildren<UIWidget>(true);
		}

		//collect common data first
		_Init(data, isAvailable);

		//collect further data in either situation
		if (data.m_IsDecoration)
		{
			var decoPreData = EFUtility.GetDecorationPreData();
			var decoData = decoPreData.GetData(mData.Id);

			Debug.Log(mData.Id);

			m_ItemName.text = COCLocalization.L.GetString(decoData.name);

			m_TimeIcon.SetActive(false);
			m_TimeLabel.gameObject.SetActive(false);

			m_OutgoResourceIcon.spriteName = CocUIUtility.ConvertResourceType2Constant(decoData.buildResource);
			m_OutgoResourceIcon.MakePixelPerfect();

			var resCount = decoData.buildCost;
			m_OutgoResourceCount.text = resCount.ToString();

			var desc = data.Desc;
			if (string.IsNullOrEmpty(desc))
			{
				m_BtnInfo.SetActive(false);
				m_Intro.text = string.Empty;
			}
			else
			{
				m_BtnInfo.SetActive(true);
				m_Intro.text = data.Desc;
			}

			CheckResource(decoData.buildResource, resCount);
		}
		else
		{
			var bldPreData = EFUtility.GetBuildingPredefinedData();
			var bldBaseData = bldPreData.GetData(data.Id);
			var bldUgLv0Data = bldPreData.GetUpgradeData(data.Id, 0);

			m_ItemName.text = COCLocalization.L.GetString(bldBaseData.name);

			var time = EFUtility.ConvertToString(
				(int)bldUgLv0Data.buildTimeDay,
				(int)bldUgLv0Data.buildTimeHour,
				(int)bldUgLv0Data.buildTimeMinute,
				(int)bldUgLv0Data.buildTimeSecond);

			// The build-time row appears only when the time text exists and the limit table allows
			// more than zero of this building.
			if (time != null && bcData.count != 0)
			{
				m_TimeIcon.SetActive(true);
				m_TimeLabel.gameObject.SetActive(true);
				m_TimeLabel.text = time;
			}
			else
			{
				m_TimeIcon.SetActive(false);
				m_TimeLabel.gameObject.SetActive(false);
			}

			m_OutgoResourceIcon.spriteName = CocUIUtility.ConvertResourceType2Constant(bldBaseData.buildResource);
			m_OutgoResourceIcon.MakePixelPerfect();

			int resCount = 0;
			// Hut prices come from the gemNeed table, indexed by the built count: with 2 huts
			// built the price is gemNeed[1]. A count past the table's length gives a price of 0.
			if (data.Id == EFObjectID.BID_Hut)
			{
				var hutbldBase = bldBaseData as HutPredefinedData;
				var gemNeed = hutbldBase.gemNeed;
				if (count > gemNeed.Length)
				{
					resCount = 0;
				}
				else
				{
					resCount = gemNeed[count - 1];
				}
			}
			else
			{
				resCount = (int)bldUgLv0Data.buildCost;
			}
			
			m_OutgoResourceCount.text = resCount.ToString();

			//buildings must have the desc info
			m_BtnInfo.SetActive(true);
			m_Intro.text = data.Desc;

			CheckResource(bldBaseData.buildResource, resCount);
		}

		gameObject.name = id.ToString();
	}
}
