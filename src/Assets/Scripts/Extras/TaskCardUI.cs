/*
 * Fills a task card in a draggable list. The common brief-box fields come from TaskBriefBoxUI, and
 * then one icon root is shown by task type. Build and upgrade tasks get a building model, single
 * tasks a battle icon, and train, research and exchange tasks a soldier sprite. Custom and remind
 * tasks get the task's own painting, with a generic icon as fallback. Claim starts the reward
 * flow; Go runs the task's guide and then closes the main UI.
 */
using UnityEngine;
using EZProtocol;
using ValvaTix;
using Type = PredefTasks.Type;

public class TaskCardUI : InboxCardUI
{
	public TaskBriefBoxUI.Common m_TaskCommon;
	public GameObject m_RootIconBattle;
	public GameObject m_RootIconBuilding;
	public GameObject m_RootIconOther;
	public GameObject m_RootIconSoldier;
	public UISprite m_SprIconSoldier;

	RuntimeTask mData;

	public void Init(RuntimeTask rt, UIDraggablePanel dgPanel)
	{
		mData = rt;
		CocUIUtility.SetDraggablePanel(this, dgPanel);

		TaskBriefBoxUI.InitCommon(m_TaskCommon, rt);

		switch (rt.Type)
		{
			case Type.Build:
			case Type.Upgrade:
				m_RootIconBuilding.SetActive(true);
			    CocUIUtility.CreateBuildingUI(rt.ObjectId, m_RootIconBuilding.transform, Vector3.zero, Vector3.one);
			    break;
			case Type.Single:
				m_RootIconBattle.SetActive(true);
				break;
			case Type.Train:
			case Type.Research:
			case Type.Exchange:
				m_RootIconSoldier.SetActive(true);
				// The sprite name is the avatar's predefined name, looked up by the task's object
				// id.
				AvatarBasePredefinedData predef = EFUtility.GetAvatarPredefinedData().GetData(rt.ObjectId);
				m_SprIconSoldier.spriteName = predef.name;
				m_SprIconSoldier.MakePixelPerfect();
				break;
			case Type.Custom:
			case Type.Remind:
				// A false result means the task drew nothing itself, so the generic icon is shown.
				if (!rt.PaintTaskCard(this))
				{
					m_RootIconOther.SetActive(true);
				}
				break;
		}
	}

	void OnClaimClick()
	{
		new RuntimeTask.RewardFlow(m_TaskCommon, mData, null);
	}

	void OnGoClick()
	{
		TaskGuide.Run(mData.Guide);

		EmpireAndRankUI.instance.SendMessage("OnCloseClick", SendMessageOptions.DontRequireReceiver);//关闭UI
	}
}
