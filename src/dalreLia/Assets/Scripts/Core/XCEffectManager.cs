/*
 * Spawns pooled visual effects, and some matching sound effects, at world positions for building,
 * resource, combat and projectile events. On Awake the first instance becomes the static
 * singleton, clears the shared ObjectPoolManager and registers each effect prefab with a
 * per-prefab count, so every later effect is taken from the pool with Spawn. Selection,
 * building-hit and death effects are throttled by flags and counters kept on the manager, which
 * coroutines reset after a delay. Projectile and hit lookups map an EFObjectID to one of the
 * prefab fields and return the spawned object to the caller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class XCEffectManager : MonoBehaviour 
{
    /// <summary>
    /// Base size multiplier: build effects use (EffectScale * scale) / 4, while select effects use
    /// it unchanged.
    /// </summary>
    public float EffectScale = 2;
    /// <summary>
    /// Subtracted from y for put-down and select effects, so they appear below the passed position.
    /// </summary>
    public float EffectYOffset = 1;

    public GameObject UpdateComplete;
    public GameObject DestoryFire;
	public GameObject BuildBroke;

    public GameObject PutDown;

    public GameObject SelectGold;
	/// <summary>
	/// Building that last triggered the gold select effect; with SelectGoldFlag it suppresses
	/// repeats on that same building until the flag resets.
	/// </summary>
	private int SelectGoldBuildID; 
	private bool SelectGoldFlag;
	
	public GameObject SelectFood;
	private int SelectFoodBuildID;
	private bool SelectFoodFlag;
	
    public GameObject LootGold;
    public GameObject LootFood;

    public GameObject BombStartEffect;
    public GameObject BombHitEffect;

    public GameObject FireworkExploEffect; 
    
    public GameObject archerPrefab;
    public GameObject archerTowerPrefab;
    public GameObject ballistaPrefab;
    public GameObject cannonPrefab;
    public GameObject imperialPrefab;
    public GameObject fallBombPrefab;
    public GameObject fireMagicPrefab;
    public GameObject lightMagicPrefab;
    public GameObject antiAitPrefab;
    public GameObject healPrefab;
    public GameObject jakiroPrefab;
    public GameObject athenaShootPrefab;

    public GameObject bombTowerShootPrefab;
    public GameObject bombTowerStep1Prefab;
    public GameObject bombTowerStep2Prefab;

    public GameObject iceTowerHitPrefab;
    public GameObject iceTowerPrefab;
    public GameObject LollipopHitPrefab;

    public GameObject AphroditeAttackPrefab;

    public GameObject TrojanExplosion;

    public GameObject MinotaurAttack;
	public GameObject HitBuilding;
	/// <summary>
	/// With HitCount, this limits building-hit effects: up to 6 spawns, then the next call sets
	/// this flag and blocks further calls for 0.5 seconds.
	/// </summary>
	private bool HitFlag; 
	private int HitCount;
	public GameObject Dead;
    public GameObject RecallPrefab;
	/// <summary>
	/// With DeadCount, this limits death effects: up to 15 spawns, then the next call blocks
	/// further calls for 2 seconds.
	/// </summary>
	private bool DeadFlag;
	private int DeadCount;
	public GameObject lightHit;
	public GameObject dcShootPrefab;

    public ParticleSystem buildingBoost;
	/// <summary>
	/// Set only by the first Awake, so instance stays null until a manager has awoken.
	/// </summary>
	private static XCEffectManager _instance = null;
	public static XCEffectManager instance
	{
		get
		{
			return _instance;
		}
	}
	
	void Awake()
	{
		// A later manager leaves the existing singleton and the pool untouched, so effects
		// requested through instance keep using the first manager's prefabs.
		if (null != _instance)
		{
			// Can't have 2 XCEffectManager
			return;
		}
		
		_instance = this;
		
		// The pool is cleared and then refilled with registrations; archer, building-hit, death
		// and recall effects get 6, the rest 1 to 3.
		ObjectPoolManager.ClearAll();
		ObjectPoolManager.New(BuildBroke, 1);
        ObjectPoolManager.New(UpdateComplete, 1);
        ObjectPoolManager.New(DestoryFire, 1);
        ObjectPoolManager.New(PutDown, 1);
		ObjectPoolManager.New(SelectGold, 2);
		ObjectPoolManager.New(SelectFood, 2);
        ObjectPoolManager.New(LootGold, 2);
        ObjectPoolManager.New(LootFood, 2);
        ObjectPoolManager.New(BombStartEffect, 1);
        ObjectPoolManager.New(BombHitEffect, 1);
        ObjectPoolManager.New(FireworkExploEffect, 1);
        ObjectPoolManager.New(archerPrefab, 6);
        ObjectPoolManager.New(archerTowerPrefab, 2);
        ObjectPoolManager.New(ballistaPrefab, 2);
        ObjectPoolManager.New(imperialPrefab, 2);
        ObjectPoolManager.New(cannonPrefab, 2);
        ObjectPoolManager.New(fallBombPrefab, 2);
        ObjectPoolManager.New(fireMagicPrefab, 2);
        ObjectPoolManager.New(lightMagicPrefab, 2);
        ObjectPoolManager.New(antiAitPrefab, 2);
        ObjectPoolManager.New(healPrefab, 1);
        ObjectPoolManager.New(TrojanExplosion, 1);
        ObjectPoolManager.New(MinotaurAttack, 1);
        ObjectPoolManager.New(HitBuilding, 6);
        ObjectPoolManager.New(Dead, 6);
        ObjectPoolManager.New(lightHit, 1);

        ObjectPoolManager.New(jakiroPrefab, 1);
        ObjectPoolManager.New(athenaShootPrefab, 1);
        ObjectPoolManager.New(LollipopHitPrefab, 1);
        ObjectPoolManager.New(bombTowerShootPrefab, 3);
        ObjectPoolManager.New(bombTowerStep1Prefab, 3);
        ObjectPoolManager.New(bombTowerStep2Prefab, 3);

        ObjectPoolManager.New(AphroditeAttackPrefab, 3);

        ObjectPoolManager.New(dcShootPrefab,1);
        ObjectPoolManager.New(iceTowerHitPrefab, 1);
        ObjectPoolManager.New(iceTowerPrefab, 1);

        ObjectPoolManager.New(RecallPrefab, 6);

    }
    void Start()
    {
    }

    void Update()
    {

    }

    public void EffectCompleteUpgrade(Vector3 position, int scale)
    {
        if (UpdateComplete != null)
        {
            Vector3 newPosition = position;
            GameObject newEffect = (ObjectPoolManager.Spawn(UpdateComplete, newPosition, UpdateComplete.transform.rotation));
			// The float EffectScale makes the division floating point: EffectScale 2 and scale 3
			// give 1.5 rather than an integer.
			float scaleAll = (EffectScale * scale)/4;
			newEffect.transform.localScale = new Vector3(scaleAll, scaleAll, scaleAll);
            
			// The finish sound plays only when the prefab is assigned, because it sits inside the
			// null check.
			XCMusicManager.instance.PlaySE("09-buildingFinish");
        }
    }
    public void EffectDestory(Vector3 position, int scale)
    {
        if (BuildBroke != null)
        {
            Vector3 newPosition = position;
            GameObject newEffect = (ObjectPoolManager.Spawn(BuildBroke, newPosition, BuildBroke.transform.rotation));
			float scaleAll = (EffectScale * scale)/4;
			newEffect.transform.localScale = new Vector3(scaleAll, scaleAll, scaleAll);
        }

        // Outside the null check, so the destroy sound plays even when BuildBroke is unassigned.
        XCMusicManager.instance.PlaySE("23-BuildDestory");
    }


    /// <summary>
    /// Same scaling as the upgrade effect, lowered by EffectYOffset and with no sound.
    /// </summary>
    public void EffectPutDown(Vector3 position, int scale)
    {
        if (PutDown != null)
        {
            Vector3 newPosition = position;
            newPosition.y -= EffectYOffset;              
            GameObject newEffect = (ObjectPoolManager.Spawn(PutDown, newPosition, PutDown.transform.rotation));
			float scaleAll = (EffectScale * scale)/4;
			newEffect.transform.localScale = new Vector3(scaleAll, scaleAll, scaleAll);
        }
    }
   


	/// <summary>
	/// Spawns at most once per building while SelectGoldFlag is set: pressing the same buildID
	/// again does nothing, while a different buildID spawns at once and starts another reset
	/// coroutine. Each spawn starts its own coroutine, and whichever finishes first clears the
	/// flag.
	/// </summary>
	public void EffectSelectGold(Vector3 position, int buildID)
	{
		if (SelectGold != null)
		{
			if(SelectGoldFlag==false || buildID != SelectGoldBuildID)
			{
				SelectGoldBuildID = buildID;

				Vector3 newPosition = position;

				newPosition.y -= EffectYOffset;

				GameObject newEffect = (ObjectPoolManager.Spawn(SelectGold, newPosition, SelectGold.transform.rotation));

				// Select effects use EffectScale as is, so with EffectScale 2 the effect is twice
				// its prefab size.
				newEffect.transform.localScale = new Vector3(EffectScale, EffectScale, EffectScale);

				SelectGoldFlag = true;
				
				StartCoroutine(WaitAndResetGoldFlag());

                XCMusicManager.instance.PlaySE("19-GainGold");
            }
		}
	}

	/// <summary>
	/// Clears the gold flag after 2 seconds, after which the same building can trigger the effect
	/// again.
	/// </summary>
	private IEnumerator WaitAndResetGoldFlag()
	{
		yield return new WaitForSeconds(2.0f);
		SelectGoldFlag = false;
	}
	
	/// <summary>
	/// Mirrors EffectSelectGold, using its own food flag and building id so gold and food
	/// selections never block each other.
	/// </summary>
	public void EffectSelectFood(Vector3 position, int buildID)
	{
		if (SelectFood != null)
		{
			if(SelectFoodFlag==false || buildID != SelectFoodBuildID)
			{
				SelectFoodBuildID = buildID;
				
				Vector3 newPosition = position;
				
				newPosition.y -= EffectYOffset;
				
				GameObject newEffect = (ObjectPoolManager.Spawn(SelectFood, newPosition, SelectFood.transform.rotation));
				
				newEffect.transform.localScale = new Vector3(EffectScale, EffectScale, EffectScale);
				
				SelectFoodFlag = true;
				
				StartCoroutine(WaitAndResetFoodFlag());

                XCMusicManager.instance.PlaySE("20-GainFood");
            }
        }
	}

	
	private IEnumerator WaitAndResetFoodFlag()
	{
		yield return new WaitForSeconds(2.0f);
		SelectFoodFlag = false;
	}
	
    /// <summary>
    /// The scale is set back to 1, independent of EffectScale.
    /// </summary>
    public void EffectTrojanExplosion(Vector3 position)
    {
        if (TrojanExplosion != null)
        {
            Vector3 newPosition = position;
            GameObject newEffect = (ObjectPoolManager.Spawn(TrojanExplosion, newPosition, TrojanExplosion.transform.rotation));
            newEffect.transform.localScale = new Vector3(1, 1, 1);
        }
    }
    /// <summary>
    /// Spawned with the prefab's own rotation and no scale change.
    /// </summary>
    public void EffectMinotaurAttack(Vector3 position)
    {
        if (MinotaurAttack != null)
        {
            ObjectPoolManager.Spawn(MinotaurAttack, position, MinotaurAttack.transform.rotation);
        }
    }
	/// <summary>
	/// Raised 1 unit above the position. Calls 1 to 6 each spawn an effect; call 7 spawns nothing
	/// and only sets HitFlag. Later calls return early until WaitAndResetHit clears the flag and
	/// the counter.
	/// </summary>
	public void EffectHitBuilding(Vector3 position)
	{
		if (HitBuilding != null && HitFlag==false)
		{
			if(HitCount<6)
			{
			Vector3 newPosition = position;
			newPosition.y += 1;
			GameObject newEffect = (ObjectPoolManager.Spawn(HitBuilding, newPosition, HitBuilding.transform.rotation));
			newEffect.transform.localScale = new Vector3(1, 1, 1);
			HitCount++;
			}
			else
			{
			HitFlag = true;
			StartCoroutine(WaitAndResetHit());
			}
		}
	}
	
	/// <summary>
	/// Restores both the flag and the count, so after 0.5 seconds another six hit effects can
	/// spawn.
	/// </summary>
	private IEnumerator WaitAndResetHit()
	{
		yield return new WaitForSeconds(0.5f);
		HitFlag = false;
		HitCount = 0;
	}
	/// <summary>
	/// Calls 1 to 15 each spawn an effect at the unchanged position; call 16 spawns nothing and
	/// starts a 2-second block. isHero is not read.
	/// </summary>
	public void EffectDead(Vector3 position, bool isHero)
	{
		if (Dead != null && DeadFlag==false)
		{
			if(DeadCount<15)
			{
			Vector3 newPosition = position;
			GameObject newEffect = (ObjectPoolManager.Spawn(Dead, newPosition, Dead.transform.rotation));
			newEffect.transform.localScale = new Vector3(1, 1, 1);
			DeadCount++;
			}
			else
			{
				DeadFlag = true;
				StartCoroutine(WaitAndResetDeadFlag());
			}
		}
	}
    /// <summary>
    /// Spawned at the given position with the prefab rotation; the scale is left as the pool
    /// returns it.
    /// </summary>
    public void EffectBombStep1(Vector3 position)
    {
        if (bombTowerStep1Prefab != null)
        {
            ObjectPoolManager.Spawn(bombTowerStep1Prefab, position, bombTowerStep1Prefab.transform.rotation);
        }
    }
    public void EffectBombStep2(Vector3 position)
    {
        if (bombTowerStep2Prefab != null)
        {
            ObjectPoolManager.Spawn(bombTowerStep2Prefab, position, bombTowerStep2Prefab.transform.rotation);
        }
    }
	/// <summary>
	/// Resets both values, so after the 2-second block up to 15 more death effects can spawn.
	/// </summary>
	private IEnumerator WaitAndResetDeadFlag()
	{
		yield return new WaitForSeconds(2.0f);
		DeadFlag = false;
		DeadCount = 0;
	}
    /// <summary>
    /// The bomb start and hit effects are forced to unit scale, as the Trojan explosion is.
    /// </summary>
    public void EffectBombStart(Vector3 position)
    {
        if (BombStartEffect != null)
        {
            Vector3 newPosition = position;

            GameObject newEffect = (ObjectPoolManager.Spawn(BombStartEffect, newPosition, BombStartEffect.transform.rotation));
            
			newEffect.transform.localScale = new Vector3(1,1,1);
        }
    }
    public void EffectBombHit(Vector3 position)
    {
        if (BombHitEffect != null)
        {
            Vector3 newPosition = position;

            GameObject newEffect = (ObjectPoolManager.Spawn(BombHitEffect, newPosition, BombHitEffect.transform.rotation));
            
			newEffect.transform.localScale = new Vector3(1,1,1);
        }
    }

    /// <summary>
    /// Uses Quaternion.identity rather than the prefab's rotation, unlike the other effects.
    /// </summary>
    public void FireworkExplo(Vector3 pos)
    {
        if (FireworkExploEffect != null)
        {
            GameObject newEffect = (ObjectPoolManager.Spawn(FireworkExploEffect, pos, Quaternion.identity));
            newEffect.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Sets startSize on every ParticleSystem in the spawned object and its children to scale, so a
    /// scale of 2 gives a size of 2. The object's own transform scale is not changed.
    /// </summary>
    public void EffectHeal(Vector3 position,float scale)
    {
        if (healPrefab != null)
        {
            GameObject obj = ObjectPoolManager.Spawn(healPrefab, position, healPrefab.transform.rotation);

            ParticleSystem[] particles = obj.GetComponentsInChildren<ParticleSystem>();
            foreach (var particle in particles)
            {
                particle.startSize = 1 * scale;
            }
        }       
    }
    /// <summary>
    /// The effect is placed at the world position first and then parented, so it moves with parent
    /// from then on.
    /// </summary>
    public void EffectRecall(Vector3 position, Transform parent)
    {
        if (RecallPrefab != null)
        {
            GameObject newEffect = (ObjectPoolManager.Spawn(RecallPrefab, position, RecallPrefab.transform.rotation));
            newEffect.transform.parent = parent;
        }
    }
    /// <summary>
    /// The shoot sound plays before the lookup, so an unmapped id still plays its sound and then
    /// returns null. Some ids share a prefab: archer and anti-air towers, and ballista tower and
    /// centaur.
    /// </summary>
    public GameObject NewArrow(Vector3 position, EFObjectID objectID)
    {
        //播放射击音效
        XCMusicManager.instance.PlayShootFireSE(objectID);

        GameObject _prefab = null;
        switch (objectID)
        {
            case EFObjectID.AID_Archer:
                _prefab = archerPrefab;
                break;
            case EFObjectID.BID_ArcherTower:
            case EFObjectID.BID_AntiAirTower:
                _prefab = archerTowerPrefab;
                break;
            case EFObjectID.HID_Athena:
                 _prefab = athenaShootPrefab;
                 break;
            case EFObjectID.BID_BallistaTower:
            case EFObjectID.AID_Centaur:
                _prefab = ballistaPrefab;
                break;
            case EFObjectID.BID_FireBombard:
                _prefab = cannonPrefab;
                break;
            case EFObjectID.AID_Imperian:
                _prefab = imperialPrefab;
                break;
            case EFObjectID.AID_Griffin:
                _prefab = fallBombPrefab;
                break;
            case EFObjectID.BID_VulcanStatue:
                _prefab = fireMagicPrefab;
                break;
            case EFObjectID.BID_JupiterStatue:
                _prefab = lightMagicPrefab;
                break;
            case EFObjectID.AID_Jakiro:
                _prefab = jakiroPrefab;
                break;
            case EFObjectID.BID_BombTower:
                _prefab = bombTowerShootPrefab;
                break;
            case EFObjectID.HID_Aphrodite:
                _prefab = AphroditeAttackPrefab;
                break;
            case EFObjectID.BID_IceTower:
                _prefab = iceTowerPrefab;
                break;
            case EFObjectID.HID_Artemis:
                _prefab = dcShootPrefab;
                break;
            default:
                return null;

        }

        // Unlike the other methods, this has no null check, so every mapped prefab field must be
        // assigned.
        GameObject arrow = ObjectPoolManager.Spawn(_prefab, position, _prefab.transform.rotation);
        return arrow;
    }
    /// <summary>
    /// Returns the root ParticleSystem, or null when LootGold is unassigned or the root has none.
    /// The caller hands the object back through UnSpawnLootObject.
    /// </summary>
    public ParticleSystem EffectLootGold(Vector3 position)
    {
		if (LootGold != null)
		{
			Vector3 newPosition = position;
			
			GameObject newEffect = (ObjectPoolManager.Spawn(LootGold, newPosition, LootGold.transform.rotation));
			
            newEffect.transform.localScale = new Vector3(1, 1, 1);
            return newEffect.GetComponent<ParticleSystem>();
		}
        return null;
    }
    /// <summary>
    /// Loot effects are returned to the pool here by whoever holds them, since this class never
    /// releases them itself.
    /// </summary>
    public void UnSpawnLootObject(GameObject go)
    {
        ObjectPoolManager.Unspawn(go);
    }
    public ParticleSystem EffectLootFood(Vector3 position)
    {
		if (LootFood != null)
		{
			Vector3 newPosition = position;
			
			GameObject newEffect = (ObjectPoolManager.Spawn(LootFood, newPosition, LootFood.transform.rotation));
            newEffect.transform.localScale = new Vector3(1, 1, 1);
            return newEffect.GetComponent<ParticleSystem>();
		}
        return null;
    }

    /// <summary>
    /// Only BID_JupiterStatue and BID_IceTower have hit effects; any other id returns null without
    /// spawning.
    /// </summary>
    public GameObject HitEffect(Vector3 position, EFObjectID objectID)
    {
        if (objectID == EFObjectID.BID_JupiterStatue)//雷神雷电
        {
            GameObject hit = (ObjectPoolManager.Spawn(lightHit, position, lightHit.transform.rotation));
            return hit;
        }
        else if (objectID == EFObjectID.BID_IceTower)//冰塔冰雹
        {
            GameObject hit = (ObjectPoolManager.Spawn(iceTowerHitPrefab, position, iceTowerHitPrefab.transform.rotation));
            return hit;
        }
        return null;
    }
    public GameObject WeaponHitSPEffect(Vector3 position, string weaponSprite)
    {
        // An exact, case-sensitive match on the sprite name; any other weapon gets no special hit
        // effect.
        if (weaponSprite == "ITEM_Lollipop")
        {
            GameObject hit = (ObjectPoolManager.Spawn(LollipopHitPrefab, position, LollipopHitPrefab.transform.rotation));
            return hit;
        }
        return null;
    }
}
