/*
 * Fills a guild-join row from GuildJoinData through the base Init and adds the requirement and
 * member-count text. A click asks the parent UI to open that guild's detail.
 */
using UnityEngine;
using EZProtocol;

public class EmpireJoinCardUI : EmpireDetailCardUI
{

	public UILabel	m_Requirement;
	public UILabel	m_Members;

	private GuildJoinData mData;

	public void Init(EmpireAndRankUI root, GuildJoinData data, int idx)
	{
		mData = data;
		
		Init (data.GuildName,
		      "ES" + data.BannerId.ToString (),
		      data.Level,
		      data.ReputationPoint, root);
		m_Requirement.text = CocUIUtility.ConvertJoinEmpireRequirementText (data.RequirementId);
		m_Members.text = string.Format (COCLocalization.L.IET_MEMBERS, data.MemberCount.ToString (), data.MaxCount.ToString ());
		SetStyle (idx&1);
	}

	void OnClick()
	{
		mMessageReceiver.SendMessage ("OnViewEmpireDetail", mData);
	}
}
