using System.Collections;
using UnityEngine;

// 援兵弹窗里的一种士兵
public class SendSelectSoldier : MonoBehaviour
{
	public SoldierCard_View m_Card;

	PopupSoldierRequest _popup;
	ArmyData _army;

	public EFObjectID Id { get { return (EFObjectID)_army.avatar_id; } }

	public int HousingSpace { get { return EFUtility.GetAvatarPredefinedData().GetData(Id).housingSpace; } }

	// 一次捐一个
	public ArrayList SendData
	{
		get
		{
			Hashtable soldier = new Hashtable();
			soldier["avatar_id"] = _army.avatar_id;
			soldier["level"] = _army.level;
			soldier["num"] = 1;
			return new ArrayList { soldier };
		}
	}

	public void Init(PopupSoldierRequest popup, ArmyData army)
	{
		_popup = popup;
		_army = army;
		m_Card.Init(Id, army.num, army.level, SoldierCard_View.CardType.Solider);
	}

	void OnClick()
	{
		_popup.Send(this);
	}
}
