/*
 * Shows equipment on a hero model by toggling child objects. Init hides every child whose name
 * contains "c_" and indexes the three-part names by slot and variant. UpdateDress maps equipped
 * items to slots. For every indexed slot it hides the previous variant and shows the item's
 * variant or "default", adjusting material brightness and an extra enchant pass. UpdateAnim plays
 * the change animation for a slot name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ValvaTix;

public class DressSystem : MonoBehaviour
{
    private const string equipDefaultName = "default";
    private const string bobdyExternalPartName = "shoulder";
    private const string neckExternalWingName = "wing";
    private const string neckExternalShieldName = "dunpai";
	private const string neckExternalPandaName = "panda";

    /// <summary>
    /// Maps slot name to variant name to child transform, built from names such as c_head_default.
    /// </summary>
    private Dictionary<string, Dictionary<string, Transform>> mEquipmentTrans;
	private Dictionary<string, string> mEquipedList; // 已经装备的部件

    private AnimControl mAnim;
    private Hero mHero;

    public void Init() {
        // Only this overload sets mHero; without it UpdateDress skips the wing update.
        Init(transform);
        mHero = gameObject.GetComponent<Hero>();
    }

    public void Init( Transform transform ) {
	
        mEquipedList = new Dictionary<string, string>();
        mEquipmentTrans = new Dictionary<string, Dictionary<string, Transform>>();

        Transform[] allTrans = transform.GetComponentsInChildren<Transform>();
        foreach( Transform item in allTrans ) {
            // Contains matches "c_" anywhere in the name, and every match is hidden, even names
            // that do not split into three parts and so are not indexed.
            if( item.name.Contains("c_")) {
                string[] split = item.name.Split('_');
                if( split.Length == 3 ) {
                    Dictionary<string, Transform> dict = null;
                    if( !mEquipmentTrans.TryGetValue( split[1], out dict ) ) {
                        dict = new Dictionary<string, Transform>();
                        mEquipmentTrans.Add( split[1], dict );
                    }
                    // On a duplicate slot and variant, the first transform is kept and an error is
                    // logged.
                    if( !dict.ContainsKey( split[2] ) ) {
                        dict.Add( split[2], item );
                    }else                    {
                        Debug.LogError("key: "+ split[1] +" value: "+ split[2] + " already exists in dict" );
                    }
                }
				item.gameObject.SetActive(false);
            }
        }
        mAnim = GetComponentInChildren<AnimControl>();
    }

    public void UpdateDress(List<Item> equipList, bool ui = false)
    {
        if (mEquipmentTrans == null)
            Init();

		bool hasWing = false;
		long serverTime = EFGlobal.ServerTimeStamp;
		Shader shader = null;
		bool needShowRif = !XCSaveDataManager.instance.configData.hideItemEnchanceEffect;

		Dictionary<string, Item> partItemDict = new Dictionary<string, Item>();
        foreach (Item item in equipList)
        {
			EquipmentConfig config = item.ItCf as EquipmentConfig; // 所有的部件都是Equipment类型
            EConfig.Parts type = config.part;
			
			string key = type.ToString();
			// The duplicate check uses the slot name before the neck remapping, and the first item
			// per slot wins.
			if(partItemDict.ContainsKey(key))
				continue;
			
			if (type == EConfig.Parts.neck)
			{
				// The fourth character of the item code moves a neck item to the wing, shield or
				// panda slot; any other code stays in the neck slot.
				switch(config.item_code[3])
				{
				case '2':
					key = neckExternalWingName;
					hasWing = true;
					break;
				case '3':
					key = neckExternalShieldName;
					break;
				case '4':
					key = neckExternalPandaName;
					break;
				default : break;
				}
			}
			partItemDict.Add(key, item);
			
			// Body items also drive the shoulder slot.
			if(type == EConfig.Parts.body)
				partItemDict.Add(bobdyExternalPartName, item);
        }
		
		if(mHero != null)
		{
			if(ui)
				mHero.UpdateWing(hasWing, 0);
			else
				mHero.UpdateWing(hasWing);
		}

		// 更换部件
		foreach(var item in mEquipmentTrans)
		{
			var part = item.Key;
			var dict = item.Value;
			Transform instance = null;
			string instanceName;
			// The remembered variant may be missing from dict, in which case only the record is
			// dropped.
			if(mEquipedList.TryGetValue(part, out instanceName)) // 先卸载
			{
				if(dict.TryGetValue(instanceName, out instance))
				{
					instance.gameObject.SetActive(false);
				}
				mEquipedList.Remove(part);
			}
			
			Item config;
			if(partItemDict.TryGetValue(part, out config)) // 新部件
			{
				instanceName = (config.ItCf as EquipmentConfig).equipName;
				
				if(!dict.ContainsKey(instanceName)) // 除了默认外，可能部件并不是配置文件中存在的
					instanceName = equipDefaultName;
			}
			else // 部件不存在，需要使用默认的
				instanceName = equipDefaultName;
			
			if(dict.TryGetValue(instanceName, out instance))
			{
				instance.gameObject.SetActive(true);
				
				if(instanceName != equipDefaultName)
				{
					var renderer = instance.GetComponent<Renderer>();
					var mats = renderer.sharedMaterials;
					
					if(mats.Length > 0)
					{
						var lv = config.level;
						// Brightness rises with item level up to 20; for example, level 10 gives
						// 0.5.
						var c = Mathf.Clamp01(lv / 20f);
						
						// _Bright is set on the shared material itself, not on a per-renderer
						// copy.
						mats[0].SetFloat("_Bright", c);
						// The enchant pass needs the effect enabled in settings, level 25 or more
						// and a rif time later than the server time; otherwise any second material
						// is removed.
						if(needShowRif && lv >= 25 && (config as Equipment).rif > serverTime)
						{
							if(mats.Length == 1) // 如果仍未复制并制作过材质，则先制作出一个
							{
								if(shader == null)
									shader = Shader.Find("EF/HeroRif"); // 因为下列代码可能被循环调动而反复读数，放在外面可以先读取
								
								// 将Shader替换
								var rifMat = new Material(shader);
                                rifMat.mainTexture = mats[0].GetTexture("_MaskTex");
								
								renderer.sharedMaterials = new Material[2] { mats[0], rifMat };
							}
						}
						else if(mats.Length > 1)
						{
							renderer.sharedMaterials = new Material[1] { mats[0] }; // 将multi pass材置降级
						}
					}
				}
			}
			// The variant is recorded even when no transform had that name, so the next call just
			// drops it.
			mEquipedList.Add(part, instanceName);
		}
    }

    public void UpdateAnim( string part )
    {
        // AnimControl is looked up lazily, and without one the call does nothing.
        if (mAnim == null)
        {
            mAnim = GetComponentInChildren<AnimControl>();
            if (mAnim == null)
            {
                return;
            }
        }
        // Other slot names are ignored.
        switch( part )
        {
            case "body":
                mAnim.ActionChange(AnimationType.ChangeCloth, false);
                break;
            case "head":
                mAnim.ActionChange(AnimationType.ChangeHead, false);
                break;
            case "weapon":
                mAnim.ActionChange(AnimationType.ChangeWeapon, false);
                break;
        }
    }
}
