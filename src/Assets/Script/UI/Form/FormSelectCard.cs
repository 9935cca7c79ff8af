using UnityEngine;

/// <summary>
/// 阵型编辑的地图选择卡片：地图0-1用于寻宝赛，2-3用于城市战争，标出当前使用中的地图
/// </summary>
public class FormSelectCard : MonoBehaviour
{
	public int mapIndex;
	public GameObject inUseMark;
	public UILabel lblInUse;

	public void Init()
	{
		MePlayerData player = XCPlayerManager.instance.Player;
		if (mapIndex <= 1 && mapIndex == player.mCurMatchMapNo)
		{
			inUseMark.SetActive(true);
			lblInUse.text = COCLocalization.L.IBT_CurMatchMap;
		}
		else if (mapIndex >= 2 && mapIndex <= 3 && mapIndex == player.mCurCityWarMapNo)
		{
			inUseMark.SetActive(true);
			lblInUse.text = COCLocalization.L.IBT_CurCityWarMap;
		}
		else
		{
			inUseMark.SetActive(false);
		}
	}

	void OnClick()
	{
		UIFormEditMode.instance.OnClickMatchMap(mapIndex);
	}
}
