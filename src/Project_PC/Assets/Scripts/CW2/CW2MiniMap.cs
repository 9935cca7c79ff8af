/*
 * Builds and drives a minimap of the city-war world. Display toggles it, creating one icon per
 * city on the first opening and only refreshing them afterwards. City and avatar positions are
 * scaled from world-map space by dividing by 6 (and by mapScale for the avatar), with a 256 offset
 * on y. Clicking moves the main map's clip region to the matching spot, and OnMapRelease maps it
 * back the other way. The minimap texture is loaded on enable and unloaded on disable.
 */
using System.Collections.Generic;
using UnityEngine;

public class CW2MiniMap : MonoBehaviour
{
	public GameObject prefabCityIcon;

	public GameObject iconRoot;

	public GameObject selectIcon;

	public Transform logoTrans;

	public UISprite logoIcon;

	public UIPanel mapPanel;

	public Transform mapTrans;

	public GameObject UIRoot;

	/// <summary>
	/// Set after the first build of the icons, so later calls to Display skip the rebuild and only
	/// refresh.
	/// </summary>
	private bool isSet;

	private List<CW2MiniMapIcon> iconList = new List<CW2MiniMapIcon>();

	/// <summary>
	/// If already active, this just hides; otherwise it builds or refreshes the icons and the
	/// avatar logo before showing.
	/// </summary>
	public void Display()
	{
		if (!base.gameObject.activeSelf)
		{
			if (!isSet)
			{
				// Destroys any leftover icons so a rebuild never duplicates them.
				foreach (CW2MiniMapIcon icon in iconList)
				{
					Object.Destroy(icon.gameObject);
				}
				iconList.Clear();
				foreach (CW2CityData value in CityWar2Data.Instance.mCurrentWorld.mCities.Values)
				{
					// Map positions are scaled down by 6 into minimap space, e.g. a city at (600,
					// 300) lands at (100, 50).
					Vector3 pos = value.mPredefinedData.m_Position / 6f;
					GameObject gameObject = Object.Instantiate(prefabCityIcon);
					CW2MiniMapIcon component = gameObject.GetComponent<CW2MiniMapIcon>();
					component.gameObject.transform.parent = iconRoot.transform;
					component.gameObject.transform.localScale = Vector3.one;
					component.gameObject.transform.localPosition = pos;
					component.Init(value);
					iconList.Add(component);
				}
				OnMapRelease();
				// The frame is sized to the visible clip area in minimap units: a 1200-wide clip
				// at mapScale 2 gives 1200 / 6 / 2 = 100.
				float x = mapPanel.clipRange.z / 6f / BattleChooseUI.instance.m_CityWar2Root.mapScale;
				float y = mapPanel.clipRange.w / 6f / BattleChooseUI.instance.m_CityWar2Root.mapScale;
				selectIcon.gameObject.transform.localScale = new Vector3(x, y, 0f);
				isSet = true;
				LogoData.Instance.SetLogoDataIcon(logoIcon, XCPlayerManager.instance.Player.CurLogo);
				UpdateAvatarPos();
			}
			else
			{
				foreach (CW2MiniMapIcon icon2 in iconList)
				{
					icon2.UpdateIcon();
				}
				UpdateAvatarPos();
			}
			base.gameObject.SetActive(true);
		}
		else
		{
			base.gameObject.SetActive(false);
		}
	}

	public void UpdateAvatarPos()
	{
		// Dividing by mapScale undoes the map zoom, then dividing by 6 converts to minimap units,
		// and +256 on y matches the offset used in OnMapRelease.
		Vector3 localPosition = BattleChooseUI.instance.m_CityWar2Root.AvaterObject.transform.localPosition / BattleChooseUI.instance.m_CityWar2Root.mapScale;
		logoTrans.localPosition = new Vector3(localPosition.x / 6f, localPosition.y / 6f + 256f, -5f);
	}

	/// <summary>
	/// Updates only the first icon whose city ID matches; nothing happens if none matches.
	/// </summary>
	public void UpdateIcon(CW2CityData data)
	{
		foreach (CW2MiniMapIcon icon in iconList)
		{
			if (icon.mCityID == data.mCityId)
			{
				icon.UpdateIcon(data);
				break;
			}
		}
	}

	public void SetMiniMapEvent(int cityID)
	{
		foreach (CW2MiniMapIcon icon in iconList)
		{
			if (icon.mCityID == cityID)
			{
				icon.SetEvent();
				break;
			}
		}
	}

	public void CloseMiniMapEvent(int cityID)
	{
		foreach (CW2MiniMapIcon icon in iconList)
		{
			if (icon.mCityID == cityID)
			{
				icon.CloseEvent();
				break;
			}
		}
	}

	public void OnMiniMapClick()
	{
		Vector3 localPosition = UIRoot.transform.InverseTransformPoint(UICamera.lastHit.point);
		Vector3 localScale = selectIcon.gameObject.transform.localScale;
		// These checks keep the frame inside ±256 scaled by this object's scale; at scale 1 with a
		// 40-wide frame, a click at x 250 would put its edge at 270, so x becomes 236.
		if (localPosition.x - localScale.x / 2f < -256f * base.transform.localScale.x)
		{
			localPosition.x = 0f - (256f * base.transform.localScale.x - localScale.x / 2f);
		}
		if (localPosition.x + localScale.x / 2f > 256f * base.transform.localScale.x)
		{
			localPosition.x = 256f * base.transform.localScale.x - localScale.x / 2f;
		}
		if (localPosition.y - localScale.y / 2f < -256f * base.transform.localScale.y)
		{
			localPosition.y = 0f - (256f * base.transform.localScale.y - localScale.y / 2f);
		}
		if (localPosition.y + localScale.y / 2f > 256f * base.transform.localScale.y)
		{
			localPosition.y = 256f * base.transform.localScale.y - localScale.y / 2f;
		}
		Vector4 clipRange = mapPanel.clipRange;
		// This is the reverse of OnMapRelease: multiply by 6 and mapScale and remove the 256 y
		// offset, so x 100 at mapScale 1 gives clip x 600.
		clipRange.x = localPosition.x * 6f * BattleChooseUI.instance.m_CityWar2Root.mapScale;
		clipRange.y = (localPosition.y - 256f) * 6f * BattleChooseUI.instance.m_CityWar2Root.mapScale;
		mapPanel.clipRange = clipRange;
		// The content moves opposite to the clip offset so the chosen area comes into view;
		// RestrictWithinBounds then pulls it back inside the panel limits at once.
		mapTrans.localPosition = new Vector3(0f - clipRange.x, 0f - clipRange.y, 0f);
		UIDraggablePanel component = BattleChooseUI.instance.m_CityWar2Root.m_CityWarPanel.GetComponent<UIDraggablePanel>();
		component.RestrictWithinBounds(instant: true);
		selectIcon.gameObject.transform.localPosition = new Vector3(localPosition.x, localPosition.y, 0f);
	}

	public void OnMapRelease()
	{
		// Places the frame from the clip offset, the reverse of the conversion in OnMiniMapClick.
		float x = mapPanel.clipRange.x / 6f / BattleChooseUI.instance.m_CityWar2Root.mapScale;
		float y = mapPanel.clipRange.y / 6f / BattleChooseUI.instance.m_CityWar2Root.mapScale + 256f;
		selectIcon.gameObject.transform.localPosition = new Vector3(x, y, 0f);
	}

	private void Update()
	{
		// The logo follows the avatar every frame only while it is moving.
		if (BattleChooseUI.instance.m_CityWar2Root.mLocalAvaterStatus == CW2CityManager.LocalAvaterStatus.Move)
		{
			UpdateAvatarPos();
		}
	}

	private UITexture GetMap()
	{
		return UIRoot.transform.Find("Map").GetComponent<UITexture>();
	}

	private void OnEnable()
	{
		// Reloads the texture on every enable, since OnDisable releases it.
		GetMap().mainTexture = Resources.Load<Texture2D>("UI/Map/MiniMap");
	}

	private void OnDisable()
	{
		// The reference is cleared before unloading so the UITexture no longer points at the
		// released asset.
		UITexture map = GetMap();
		Texture mainTexture = map.mainTexture;
		map.mainTexture = null;
		Resources.UnloadAsset(mainTexture);
	}
}
