using UnityEngine;
using ValvaTix;

public class MagicMeteor : Magic
{
	public AudioClip m_Put;

	public override void UpdateLogic()
	{
		switch (_st)
		{
			case 0:
				MessageRouter router = MessageRouter.instance;
				foreach (var target in FindTargets())
					router.SendAttackMessage((int)_upgData.effectValue, target.uID, 0, true, EFObjectID.TMID_Meteor, 0, 0, 0, false);
				_t = 1;
				_st++;
				break;
			case 1:
				_DelayDestroy();
				break;
		}
	}

	internal override void Init(TemplePre tp, int level)
	{
		base.Init(tp, level);
		PlayAudio(m_Put, true);
	}
}
