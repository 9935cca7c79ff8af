using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Singleton that owns one looping BGM source and a pool of SE sources. Effects are looked up by
/// clip name, and some are throttled by a per-name minimum gap.
/// </summary>
public class XCMusicManager : MonoBehaviour {
	
	
	public AudioClip[] BGMClip;
	
	public AudioClip[] SEClip;
	
	public SELimit[] seLimit;
	
	AudioSource bgmSource;
	
	int curSeSlot = 0;
	
	List<AudioSource> seSource = new List<AudioSource>();
	/// <summary>
	/// Size of the SE pool. Awake creates this many sources, and PlaySE wraps its slot index at
	/// this value.
	/// </summary>
	int seSlotMax = 10;
	
	Dictionary<string, SEData> seDict = new Dictionary<string, SEData>();
	
	static XCMusicManager _instance = null;
	public static XCMusicManager instance
	{
		get
		{
			if(null == _instance)
			{
			}
			return _instance;
		}
	}
	
	// Use this for initialization
	void Awake () 
	{
		// A later copy keeps no audio sources, and the static reference stays on the first one.
		if(null != _instance)
		{
			return;
		}
		_instance = this;
		
		bgmSource = gameObject.AddComponent<AudioSource>();
		
		seDict.Clear();
		
		// Each clip is keyed by its asset name. Two SE clips with the same name make
		// Dictionary.Add throw, and a null entry throws on clip.name.
		foreach(AudioClip clip in SEClip)
		{
			SEData data = new SEData();
			
			bool findConfig = false;
			for(int i = 0; i < seLimit.Length; ++i)
			{
				if(seLimit[i].SEName == clip.name)
				{
					data.clip = clip;
					data.LimitTime = seLimit[i].LimitTime;
					data.Time = 0;
					findConfig = true;
					break;
				}
			}
			
			// A clip with no SELimit entry gets LimitTime 0, so PlaySE never throttles it.
			if(!findConfig)
			{
				data.clip = clip;
				data.LimitTime = 0;
				data.Time = 0;
			}
			
			seDict.Add(clip.name, data);
		}
		
		for(int i = 0; i < seSlotMax; ++i)
		{
			seSource.Add(gameObject.AddComponent<AudioSource>());
		}
	}
	
	void OnDestroy()
	{
		foreach(AudioSource source in seSource)
		{
			Destroy(source);
		}
		
		seSource.Clear();
	}
	
	public void PlayBGM(BGMIndex index)
	{
		// The same clip that is already playing is left alone rather than restarted from the
		// beginning.
		if(bgmSource.clip != BGMClip[(int)index] || !bgmSource.isPlaying)
		{
			bgmSource.clip = BGMClip[(int)index];
			bgmSource.loop = true;
			bgmSource.Play();
		}
	}
	
	public void StopBGM()
	{
		bgmSource.Stop();
	}
	
	public void PlaySE(string name)
	{
		if(!seDict.ContainsKey(name))
		{
			return;
		}
		
		SEData data = seDict[name];
		
		// Throttled effect. With LimitTime 0.5 and the last play at 10.0, a call at 10.3 is
		// dropped and a call at 10.6 plays. Time starts at 0, so the first play also has to wait
		// until game time passes LimitTime.
		if(data.LimitTime > 0)
		{
			if(Time.time - data.Time > data.LimitTime)
			{
				seSource[curSeSlot].PlayOneShot(data.clip);
				
				data.Time = Time.time;
			}
		}
		else
		{
			seSource[curSeSlot].PlayOneShot(data.clip);
		}
		
		// The slot advances even when a throttled effect was dropped. Slots run 0 to 9, then wrap.
		++curSeSlot;
		
		if(curSeSlot >= seSlotMax)
		{
			curSeSlot = 0;
		}
	}
	
	public static void PlaySE(AudioSource source, AudioClip clip, bool oneShot = true)
	{
		//若 SE 音量為 0 則不播放
		
		float _volume = XCSaveDataManager.instance.configData.seVolume;
		
		// Only an exact 0 skips playback. Any other value is used as the one-shot volume scale.
		if(_volume == 0)
		{
			return;
		}
		
		if(oneShot)
		{
			source.PlayOneShot(clip,_volume);
		}
		else
		{
			// The looped path plays at the source's own volume, because seVolume is applied only
			// to PlayOneShot.
			source.loop = true;
			source.clip = clip;
			source.Play();
		}
	}
	
	public void SetMusicValume(float valume)
	{
		bgmSource.volume = valume;
	}
	
	public void SetSEValume(float valume)
	{
		// This sets the NGUI UI sound volume and every pooled SE source. The BGM source is not
		// changed.
		NGUITools.soundVolume = valume;
		
		for(int i = 0; i < seSource.Count; ++i)
		{
			seSource[i].volume = valume;
		}
	}
	
	public void PlayPutSE(EFObjectID objectID)
	{
		switch (objectID) {
		case EFObjectID.AID_Footman:
			PlaySE("35-PutFootman");
			break;
		case EFObjectID.AID_Archer:
			PlaySE("58-PutImperial");
			// These case lists overlap. Several ids share the same clip, and an id with no case
			// plays nothing.
			break;
		case EFObjectID.AID_Griffin:
			PlaySE("54-PutGriffin");
			break;
		case EFObjectID.AID_Thief:
			PlaySE("43-PutThief");
			break;
		case EFObjectID.AID_Imperian:
			PlaySE("39-PutScorpius");
			break;
		case EFObjectID.AID_BombTrojans:
			PlaySE("47-PutTrojan");
			break;
		case EFObjectID.AID_Cavalry:
			PlaySE("50-PutKnight");
			break;
		case EFObjectID.AID_Flamen:
			PlaySE("62-PutAquilifer");
			break;
		case EFObjectID.AID_Jakiro:
			PlaySE("70-PutIkaros");
			break;
		case EFObjectID.AID_Titan:
			PlaySE("85-PutGladiator");
			break;
		case EFObjectID.HID_Centurion:
		case EFObjectID.HID_Athena:
			break;
		}
	}
	
	public void PlayAttackSE(EFObjectID objectID)
	{
		switch (objectID) {
		case EFObjectID.AID_Footman:
			PlaySE("36-AttackFootman");
			break;
		case EFObjectID.AID_Archer:
			PlaySE("59-AttackImperial");
			break;
		case EFObjectID.AID_Griffin:
			PlaySE("55-AttackGriffin");
			break;
		case EFObjectID.AID_Thief:
			PlaySE("44-AttackThief");
			break;
		case EFObjectID.AID_Imperian:
			PlaySE("26-BallistaFire");
			break;
		case EFObjectID.AID_BombTrojans:
			PlaySE("48-BombTrojan");
			break;
		case EFObjectID.AID_Cavalry:
			PlaySE("51-AttackKnight");
			break;
		case EFObjectID.AID_Flamen:
			PlaySE("63-CureAquilifer");
			break;
		case EFObjectID.AID_Jakiro:
			PlaySE("71-AttackIkaros");
			break;
		case EFObjectID.AID_Titan:
			PlaySE("86-AttackGladiator");
			break;
		case EFObjectID.HID_Centurion:
			PlaySE("90-Attack1Hero1");
			break;
		case EFObjectID.HID_Athena:
			PlaySE("100-Attack1Hero3");
			break;
		}
	}
	
	public void PlayDeadSE(EFObjectID objectID)
	{
		switch (objectID) {
		case EFObjectID.AID_Footman:
			PlaySE("38-DeadFootman");
			break;
		case EFObjectID.AID_Archer:
			PlaySE("61-DeadImperial");
			break;
		case EFObjectID.AID_Griffin:
			PlaySE("57-DeadGriffin");
			break;
		case EFObjectID.AID_Thief:
			PlaySE("46-DeadThief");
			break;
		case EFObjectID.AID_Imperian:
			PlaySE("42-DeadScorpius");
			break;
		case EFObjectID.AID_BombTrojans:
			PlaySE("49-DeadTrojan");
			break;
		case EFObjectID.AID_Cavalry:
			PlaySE("53-DeadKnight");
			break;
		case EFObjectID.AID_Flamen:
			PlaySE("64-DeadAquilifer");
			break;
		case EFObjectID.AID_Jakiro:
			PlaySE("73-DeadIkaros");
			break;
		case EFObjectID.AID_Titan:
			PlaySE("88-DeadGladiator");
			break;
		case EFObjectID.HID_Centurion:
			PlaySE("93-DeadHero1");
			break;
		case EFObjectID.HID_Athena:
			PlaySE("103-DeadHero3");
			break;
		}
	}
	
	public void PlayShootHitSE(EFObjectID objectID)
	{
		switch (objectID) {
		case EFObjectID.AID_Archer:
			PlaySE("60-HitImperial");
			break;
		case EFObjectID.BID_ArcherTower:
			PlaySE("25-ArrowHit");
			break;
		case EFObjectID.AID_Griffin:
			PlaySE("56-HitGriffin");
			break;
		case EFObjectID.AID_Imperian:
			PlaySE("41-HitScorpius");
			break;
		case EFObjectID.BID_BallistaTower:
			PlaySE("27-BallistaHit");
			break;
		case EFObjectID.BID_FireBombard:
			PlaySE("29-CannonHit");
			break;
		case EFObjectID.AID_Jakiro:
			PlaySE("71-AttackIkaros");
			break;
		case EFObjectID.BID_AntiAirTower:
			PlaySE("34-AntiAirTowerHi");
			break;
		case EFObjectID.AID_Titan:
			PlaySE("87-HitGladiator");
			break;
		case EFObjectID.BID_VulcanStatue:
			PlaySE("31-FireCannonHit");
			break;
		}
	}
	
	public void PlayFightHitSE(EFObjectID objectID)
	{
		switch (objectID) {
		case EFObjectID.AID_Footman:
			PlaySE("37-HitFootman");
			break;
		case EFObjectID.AID_Cavalry:
			PlaySE("52-HitKnight");
			break;
		case EFObjectID.AID_Thief:
			PlaySE("45-HitThief");
			break;
		case EFObjectID.HID_Centurion:
			PlaySE("92-HitHero1");
			break;
		case EFObjectID.HID_Athena:
			PlaySE("102-HitHero3");
			break;
		}
	}
	
	public void PlayShootFireSE(EFObjectID objectID)
	{
		switch (objectID) {
		case EFObjectID.AID_Archer:
			PlaySE("59-AttackImperial");
			break;
		case EFObjectID.BID_ArcherTower:
			PlaySE("24-ArrowFire");
			break;
		case EFObjectID.BID_AntiAirTower:
			PlaySE("33-AntiAirTowerFire");
			break;
		case EFObjectID.BID_BallistaTower:
			PlaySE("26-BallistaFire");
			break;
		case EFObjectID.BID_FireBombard:
			PlaySE("28-CannonFire");
			break;
		case EFObjectID.AID_Imperian:
			PlaySE("26-BallistaFire");
			break;
		case EFObjectID.AID_Griffin:
			PlaySE("55-AttackGriffin");
			break;
		case EFObjectID.BID_VulcanStatue:
			PlaySE("30-FireCannonFire");
			break;
		case EFObjectID.BID_JupiterStatue:
		case EFObjectID.BID_BombTower:
			PlaySE("32-JupiterStatueFire");
			break;
		}
	}
	
	public void SelectAndPutSE(EFObjectID objectID)
	{
		switch (objectID) {
		case EFObjectID.BID_Barracks:
		case EFObjectID.BID_MilitaryCamp:
		case EFObjectID.BID_EmpireCastle:
			PlaySE("12-BuildArmyChecked");
			break;
		case EFObjectID.BID_Farm:
		case EFObjectID.BID_Barn:
			PlaySE("11-BarnChecked");
			break;
		case EFObjectID.BID_GoldMine:
		case EFObjectID.BID_GoldStorage:
			PlaySE("10-GoldStorageChecked");
			break;
		case EFObjectID.BID_ArcherTower:
		case EFObjectID.BID_FireBombard:
		case EFObjectID.BID_IceTower:
		case EFObjectID.BID_RocketDefence:
		case EFObjectID.BID_VulcanStatue:
		case EFObjectID.BID_JupiterStatue:
		case EFObjectID.BID_BallistaTower:
			PlaySE("16-DefenceChecked");
			break;
		// Any building not listed above gets the generic put-down sound.
		default:
			PlaySE("13-BuildPutDown");
			break;
		}
	}
	
	public void PlayBirdSE()
	{
		// This plays the bird sound on about 60% of calls.
		if(UnityEngine.Random.value < 0.6f)
		{
			PlaySE("04-Bird");
		}
	}
	
	public void PlaySeaSE()
	{
		PlaySE("06-Sea");
	}
	
	public void PlaySillSE(EFObjectID objectID)
	{
		switch (objectID) {
		case EFObjectID.HID_Centurion:
			PlaySE("91-Attack2Hero1");
			break;
		case EFObjectID.HID_Athena:
			PlaySE("101-Attack2Hero3");
			break;
		}
	}
	
	static internal void MuteBGM(bool mute)
	{
		// This does nothing when no instance exists or the BGM source is gone.
		if (_instance != null && _instance.bgmSource != null)
		{
			_instance.bgmSource.mute = mute;
		}
	}
}
