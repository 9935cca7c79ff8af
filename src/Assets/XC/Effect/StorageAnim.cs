/*
 * Adds an optional storage indicator sprite whose frame is StorageLevel. SetIdle applies that
 * frame again, and the destroyed and upgrading states hide the indicator. Every use first checks
 * that the indicator is set.
 */
using UnityEngine;

public class StorageAnim : ObjectAnim
{
	public tk2dBaseSprite StorageNumObject;
	public int StorageLevel;
	
	public void SetStorageLevel( int storageLevel )
	{
		StorageLevel = storageLevel;
		// The frame is StorageLevel itself, so level 0 shows frame 0, unlike the level - 1 mapping
		// of NeedLevelList.
		if (StorageNumObject != null) {
			(StorageNumObject as tk2dAnimatedSprite).SetFrame(StorageLevel);
		}
	}
	
	public override void SetIdle()
	{
		base.SetIdle();
		if (StorageNumObject != null) {
			(StorageNumObject as tk2dAnimatedSprite).SetFrame(StorageLevel);
		}
	}
	
	public override void SetDestory()
	{
		if(StorageNumObject != null) {
			StorageNumObject.gameObject.SetActive(false);
		}
		base.SetDestory();
	}
    
	public override void SetInUpdate()
    {
		if(StorageNumObject != null) {
			StorageNumObject.gameObject.SetActive(false);
		}
		base.SetInUpdate();
	}
}
