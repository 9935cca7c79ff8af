/*
 * Opens the empire and rank view: in the build scene on the joined or no-empire tab by the
 * player's guild, in a friend's scene with the opponent's guild info, and not at all elsewhere.
 */
using UnityEngine;

public class BOViewEmpire : BuildingOperate
{
	protected override void OnClick()
	{
		EmpireAndRankUI view = EmpireAndRankUI.instance;
		PlayerData playerData = XCPlayerManager.instance.Player;
		if (EFCamera.instance.activeSceneManager is XCBuildSceneManager)
		{
			if (playerData.GuildInfo.HasGuild)
			{
				view.Init(EmpireAndRankUI.TabGroup.Joined);
			}
			else
			{
				view.Init(EmpireAndRankUI.TabGroup.NoEmpire);
			}
		}
		else if (EFCamera.instance.activeSceneManager is XCFriendSceneManager)
		{
			view.Init(XCPlayerManager.instance.Opponent.GuildInfo);
		}

	}

	public override string type { get { return "OPERATE_ViewEmpire"; } }
}
