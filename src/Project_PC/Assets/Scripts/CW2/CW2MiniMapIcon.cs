/*
 * Draws one city on the minimap. The owning force sets the icon color, one marker shows while the
 * city is under attack, and another shows when any force task targets it. SetEvent and CloseEvent
 * toggle the event marker.
 */
using UnityEngine;

public class CW2MiniMapIcon : MonoBehaviour
{
	public UISprite iconSprite;

	public GameObject eventObject;

	public GameObject warObject;

	public GameObject attackObject;

	public int mCityID;

	public CW2CityData mData;

	public void Init(CW2CityData data)
	{
		mCityID = data.mCityId;
		mData = data;
		UpdateIcon(data);
	}

	public void UpdateIcon()
	{
		UpdateIcon(mData);
	}

	public void UpdateIcon(CW2CityData data)
	{
		// Force one is red, force two green, force three blue, and any other owner gray.
		if (data.mForceID == EFObjectID.FCID_ONE)
		{
			iconSprite.color = Color.red;
		}
		else if (data.mForceID == EFObjectID.FCID_TWO)
		{
			iconSprite.color = Color.green;
		}
		else if (data.mForceID == EFObjectID.FCID_THREE)
		{
			iconSprite.color = Color.blue;
		}
		else
		{
			iconSprite.color = Color.gray;
		}
		if (data.mCityStatus == CW2CityData.CityStatus.BeAttack)
		{
			attackObject.SetActive(true);
		}
		else
		{
			attackObject.SetActive(false);
		}
		// Every refresh turns the event marker off, so SetEvent has to be called again after
		// UpdateIcon.
		eventObject.gameObject.SetActive(false);
		warObject.gameObject.SetActive(false);
		foreach (ForceTaskData task in CityWar2Data.Instance.Tasks)
		{
			if (task.cityID == mCityID)
			{
				warObject.gameObject.SetActive(true);
			}
		}
	}

	public void SetEvent()
	{
		eventObject.gameObject.SetActive(true);
	}

	public void CloseEvent()
	{
		eventObject.gameObject.SetActive(false);
	}
}
