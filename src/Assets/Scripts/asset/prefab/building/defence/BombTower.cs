using UnityEngine;

// 加农炮塔：以食物或红水晶为弹药，每次攻击消耗弹药，弹药不足时不攻击；红水晶弹药额外增加攻击力和射程
public class BombTower : Defence
{
	public BombTowerData mBTData
	{
		get { return mBuildingData as BombTowerData; }
	}

	BombTowerUpgradePredefinedData UpgradeData
	{
		get { return EFUtility.GetBuildingPredefinedData().GetUpgradeData(objectID, (int)mLevel) as BombTowerUpgradePredefinedData; }
	}

	// cost: 装满该资源还需的数量；capacity: 该资源的装填上限
	public void GetResourceCost(Resource res, out int cost, out int capacity)
	{
		BombTowerUpgradePredefinedData up = UpgradeData;
		capacity = 0;
		if (up != null)
		{
			switch (res)
			{
				case Resource.RESOURCE_Gold: capacity = up.m_LoadCapacityGold; break;
				case Resource.RESOURCE_Food: capacity = up.m_LoadCapacityFood; break;
				case Resource.RESOUECE_Red: capacity = up.m_LoadCapacityRuby; break;
			}
		}
		BombTowerData data = mBTData;
		int loaded = (data != null && data.resourceType == res) ? data.resourceNum : 0;
		cost = Mathf.Max(0, capacity - loaded);
	}

	// 装填弹药：换一种资源时原有弹药作废
	public void FillResource(Resource res)
	{
		BombTowerData data = mBTData;
		int cost, capacity;
		GetResourceCost(res, out cost, out capacity);
		if (data == null || cost <= 0)
		{
			return;
		}

		XCBuildSceneManager buildSceneManager = EFCamera.instance.buildSceneManager;
		if (!buildSceneManager.HasEnoughResource(res, -cost))
		{
			buildSceneManager.gemExchangeResDelegate = OnGemExchange;
			return;
		}
		buildSceneManager.ChangeResource(res, -cost, 27);
		data.resourceType = res;
		data.resourceNum = capacity;
		mDirty = true;
		ApplyAmmo();
		buildSceneManager.UpdateBuildingOperate();
	}

	// 宝石补足所缺资源后装填
	void OnGemExchange(Resource res, int gemNum, int resourceNum)
	{
		XCBuildSceneManager buildSceneManager = EFCamera.instance.buildSceneManager;
		if (XCPlayerManager.instance.Player.GetGem() < gemNum)
		{
			BrareVioManager.instance.gemPrompUI.EnterGemShop();
			return;
		}
		buildSceneManager.ChangeResource(Resource.RESOURCE_Diamond, -gemNum, EFUtility.EXR(res));
		buildSceneManager.ChangeResource(res, resourceNum, -1);
		BrareVioManager.instance.gemPrompUI.OnClickClose();
		FillResource(res);
	}

	int ShootCost
	{
		get
		{
			BombTowerUpgradePredefinedData up = UpgradeData;
			BombTowerData data = mBTData;
			if (up == null || data == null)
			{
				return 0;
			}
			switch (data.resourceType)
			{
				case Resource.RESOURCE_Gold: return up.m_ShootCostGold;
				case Resource.RESOURCE_Food: return up.m_ShootCostFood;
				case Resource.RESOUECE_Red: return up.m_ShootCostRuby;
			}
			return 0;
		}
	}

	bool HasAmmo
	{
		get
		{
			BombTowerData data = mBTData;
			return data != null && data.resourceType != Resource.RESOURCE_None && data.resourceNum >= Mathf.Max(1, ShootCost);
		}
	}

	protected override void InitWithPredefinedData()
	{
		base.InitWithPredefinedData();
		ApplyAmmo();
	}

	// 红水晶弹药：攻击力和射程加成
	void ApplyAmmo()
	{
		BombTowerUpgradePredefinedData up = UpgradeData;
		BombTowerPredefinedData pre = EFUtility.GetBuildingPredefinedData().GetData(objectID) as BombTowerPredefinedData;
		if (mAttackComponent == null || up == null || pre == null)
		{
			return;
		}
		bool ruby = HasAmmo && mBTData.resourceType == Resource.RESOUECE_Red;
		mAttackComponent.damage = up.attackValue + (ruby ? (int)up.m_AddtionalAttackValue : 0);
		mAttackComponent.range = pre.attackRange + (ruby ? (float)pre.m_AddtionalAttackRange : 0f);
	}

	protected override void FindTarget()
	{
		if (!HasAmmo)
		{
			target = null;
			return;
		}
		base.FindTarget();
	}

	public override void AttackDelegate()
	{
		if (mCurState != EFStateID.STATE_Attack || mTarget == null || mTarget.State == EFStateID.STATE_Destroy)
		{
			return;
		}
		if (!HasAmmo)
		{
			return;
		}
		mBTData.resourceNum -= ShootCost;
		mDirty = true;
		base.AttackDelegate();
		if (!HasAmmo)
		{
			ApplyAmmo();
		}
	}
}
