/*
 * Gathers PvP battle settings in one asset, loaded by name through GameDataLoader on the first
 * access to Instance and cached afterwards. It covers battle time, army and hero caps and spread,
 * reductions for each target, collider sizes, formations with their stat benefits, skill costs and
 * recharge, and pairing bonuses between formations, heroes and armies. It also holds rank
 * segments, purchase counts and match range. The small classes below are the entries of those
 * arrays.
 */
using UnityEngine;

[System.Serializable]
public class PvPPredefinedData : ScriptableObject
{
	/// <summary>
	/// Resource name that Instance uses to load the asset.
	/// </summary>
	public const string RES_NAME = "PVPAssets";
	
	public bool PVPOpen = false;
	public bool HasReteat = false;
	
	public CWorseInt pvpBattleTime;
	
	public Vector2 ArmyMaxPos;
	public int ArmyMax;
	public int HeroMax;
	
	public Vector2 ArmySpread;
	public int HeroYSpread;
	public CWorseInt RecallScale;
	public int moveDistance;
	public CWorseFloat moveSpeedReduce;
	public CWorseFloat skillAttackReduce;
	
	public bool HasRandomAttack;
	public Vector2 RandomAttackArea;
	
	public PVPReduce[] pvpReduce;
	
	public float defaultColliderSize;
	public PVPColliderSize[] pvpColliderSize;
	public Vector2[] HeroStartPos;
	
	public PVPForm[] pvpForm;
	
	public CWorseFloat pvpSkillRecoverSpeed;
	public CWorseFloat pvpSkillBarMax;
	
	public PVPSkillCost[] pvpSkillCost;
	
	public float CutWaitingTime;
	
	public FormAddition[] pvpFormAddition;
	public HeroAddition[] pvpHeroAddition;
	public ArmyAddition[] pvpArmyAddition;
	
	public CWorseInt pvpWin;
	public CWorseInt pvpFailed;
	
	public int[] pvpRankSegmentMaxValues;
	
	public int buyDiamondCount;
	public int buyChallengeCount;
	
	public CWorseInt matchRange;
	
	private static PvPPredefinedData _instance = null;
	public static PvPPredefinedData Instance {
		get {
			if (null == _instance) {
				// Loaded once and returned from the cache on later reads. If the load returns
				// null, the next access tries again.
				_instance = GameDataLoader.Load<PvPPredefinedData>(RES_NAME);
			}
			return _instance;
		}
	}
	
}

[System.Serializable]
public class PVPReduce
{
	public EFObjectID targetID;
	public EConfig.Attrs att;
	public CWorseFloat reduceValue;
}

[System.Serializable]
public class FormBinifit
{
	public EConfig.Attrs att;
	public CWorseFloat value;
}

[System.Serializable]
public class PVPColliderSize
{
	public EFObjectID targetID;
	public float size;
}

[System.Serializable]
public class PVPForm
{
	public EFObjectID formID;
	public string[] form;
	public FormBinifit[] benefits;
	/// <summary>
	/// Hero placement defaults to Tail when not set.
	/// </summary>
	public HeroPos pos = HeroPos.Tail;
}

[System.Serializable]
public class PVPSkillCost
{
	public EFObjectID targetID;
	public CWorseFloat skillCost;
}

[System.Serializable]
public class FormAddition
{
	public EFObjectID formID;
	public EFObjectID[] targetFormID;//互补的阵法
	public CWorseFloat attackAddition;//增益的幅度
}

[System.Serializable]
public class HeroAddition
{
	public EFObjectID heroID;
	public EFObjectID[] targetHeroID;//互补的武将
	public CWorseFloat attackAddition;
}

[System.Serializable]
public class ArmyAddition
{
	public EFObjectID armyID;
	public EFObjectID[] targetArmyID;//互补的军队
	public CWorseFloat attackAddition;
}
