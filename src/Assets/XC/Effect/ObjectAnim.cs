/*
 * Switches a 2D building's tk2d sprites between idle, upgrading and destroyed looks by turning
 * groups of sprite objects on and off, and records the state in currentStatus. Sprites in
 * NeedLevelList do not play; they show one frame per building level. Level 0 instead selects the
 * under-construction look through SetInUpdate. The Effect methods hand this object's position, or
 * its parent's, to XCEffectManager.
 */
using UnityEngine;

// 2D建筑动作
public class ObjectAnim : MonoBehaviour
{
	public tk2dBaseSprite[] NeedLevelList;
    public tk2dBaseSprite[] IdleEffectList;
	public tk2dBaseSprite[] IdleAnimList;
	public tk2dBaseSprite[] DestoryAnimList;
	public tk2dBaseSprite[] InbuildingAnimList;
	public tk2dBaseSprite[] InUpdateAnimList;
	protected int Level;
	protected enum BuildStatus
	{
		Idle,
		Update,
		Destory
	}
	protected BuildStatus currentStatus;
	
	protected void Awake()
	{
        // Copies the effect camera's forward axis, so EFCamera.instance must already exist when
        // Awake runs.
        gameObject.transform.forward = EFCamera.instance.transform.forward;
		SetIdle();
		// Level sprites act as frame pickers, so autoplay is turned off. Each entry must be a
		// tk2dAnimatedSprite, because the as-cast gives null otherwise and this line throws.
		for(int i = 0; i < NeedLevelList.Length; i++) {
			(NeedLevelList[i] as tk2dAnimatedSprite).playAutomatically = false;
		}
	}
	
	public virtual void SetLevel(int level)
	{
		Level = level;
		// The frame index is level - 1, so level 3 shows frame 2. Each sprite is stopped first so
		// playback can't move it off that frame. Level 0 skips the frames and shows construction
		// instead.
		if (Level != 0){
			for(int i = 0; i < NeedLevelList.Length; i++) {
				(NeedLevelList[i] as tk2dAnimatedSprite).Stop();
				(NeedLevelList[i] as tk2dAnimatedSprite).SetFrame(level - 1);
			}
		}else{
			SetInUpdate();
		}
	}
	
	public virtual void UpdateLogic()
	{
	}

	public virtual void SetIdle()
	{
		currentStatus = BuildStatus.Idle;
		
		// Each setter turns groups off before turning groups on, so a sprite listed in two groups
		// ends in the state set by the last loop that touches it.
		for (int i = 0; i < DestoryAnimList.Length; ++i)
			DestoryAnimList[i].gameObject.SetActive(false);
		for (int i = 0; i < InbuildingAnimList.Length; ++i)
			InbuildingAnimList[i].gameObject.SetActive(false);
		for (int i = 0; i < InUpdateAnimList.Length; ++i)
			InUpdateAnimList[i].gameObject.SetActive(false);

		for (int i = 0; i < IdleAnimList.Length; ++i)
			IdleAnimList[i].gameObject.SetActive(true);
		for (int i = 0; i < IdleEffectList.Length; ++i)
			IdleEffectList[i].gameObject.SetActive(true);
	}
	
	public virtual void SetDestory()
	{
		// Only the destroy group stays visible; the idle effects are hidden as well.
		currentStatus = BuildStatus.Destory;
		
		// update anim
		for (int i = 0; i < IdleAnimList.Length; ++i)
			IdleAnimList[i].gameObject.SetActive(false);
		for (int i = 0; i < InbuildingAnimList.Length; ++i)
			InbuildingAnimList[i].gameObject.SetActive(false);
		for (int i = 0; i < InUpdateAnimList.Length; ++i)
			InUpdateAnimList[i].gameObject.SetActive(false);
		for (int i = 0; i < DestoryAnimList.Length; ++i)
			DestoryAnimList[i].gameObject.SetActive(true);
		
		// update effect
		for (int i = 0; i < IdleEffectList.Length; ++i)
			IdleEffectList[i].gameObject.SetActive(false);
	}
	
	public virtual void SetInUpdate()
	{
		currentStatus = BuildStatus.Update;
		// Level 0 is a first build, so only the construction sprites show. At higher levels the
		// upgrade sprites show alongside the idle sprites, which stay active.
		if (Level == 0)
		{
			for (int i = 0; i < DestoryAnimList.Length; ++i)
				DestoryAnimList[i].gameObject.SetActive(false);
			for (int i = 0; i < IdleAnimList.Length; ++i)
				IdleAnimList[i].gameObject.SetActive(false);
			for (int i = 0; i < InUpdateAnimList.Length; ++i)
				InUpdateAnimList[i].gameObject.SetActive(false);
			for (int i = 0; i < InbuildingAnimList.Length; ++i)
				InbuildingAnimList[i].gameObject.SetActive(true);
		}
		else
		{
			for (int i = 0; i < DestoryAnimList.Length; ++i)
				DestoryAnimList[i].gameObject.SetActive(false);
			for (int i = 0; i < InbuildingAnimList.Length; ++i)
				InbuildingAnimList[i].gameObject.SetActive(false);
			for (int i = 0; i < InUpdateAnimList.Length; ++i)
				InUpdateAnimList[i].gameObject.SetActive(true);
			for (int i = 0; i < IdleAnimList.Length; ++i)
				IdleAnimList[i].gameObject.SetActive(true);
		}

		// update effect
		for (int i = 0; i < IdleEffectList.Length; ++i)
			IdleEffectList[i].gameObject.SetActive(false);		
    }
    
    public void EffectSelectFood( int buildID )
    {
        XCEffectManager.instance.EffectSelectFood(this.transform.position, buildID);
    }
    
    public void EffectSelectGold( int buildID )
    {
        XCEffectManager.instance.EffectSelectGold(this.transform.position, buildID);
    }
    
    public void EffectPutDown( int scale )
    {
        XCEffectManager.instance.EffectPutDown(this.transform.position, scale);
    }
    
    public void EffectDestory( int scale )
    {
        XCEffectManager.instance.EffectDestory(this.transform.position, scale);
    }
    
    public void EffectCompleteUpgrade( int scale )
    {
        // Unlike the other effect calls, this uses the parent's position; on a root object
        // transform.parent is null and this throws.
        XCEffectManager.instance.EffectCompleteUpgrade(this.transform.parent.position, scale);
    }
}
