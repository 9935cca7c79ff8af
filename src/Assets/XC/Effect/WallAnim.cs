/*
 * Wall variant whose sprite sheet holds six frames per level, indexed by direction plus (Level -
 * 1) * 6. Walls at level 11 or higher show a fire particle effect while their map point equals
 * EFGlobal's WallEffectIndex; the particle system is picked by direction.
 */
using UnityEngine;

public class WallAnim : ObjectAnim
{
	public ParticleSystem[] FireEffectList;
	public tk2dAnimatedSprite WallObject;
	
	private int currentDir;
	
	public Wall mWall;
	
	private ParticleSystem curAnim;
	
	/// <summary>
	/// Runs base.Awake first, so camera alignment and the idle setup still happen, and then hides
	/// every fire effect.
	/// </summary>
	protected new void Awake()
	{
		base.Awake();

		for (int i = 0; i < FireEffectList.Length; ++i)
			FireEffectList[i].gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Unlike the base class, level 0 changes nothing here and the sprites are not stopped. For
	/// example, direction 2 at level 3 gives frame 2 + 2*6 = 14.
	/// </summary>
	public override void SetLevel(int level)
	{
		Level = level;
		if (Level != 0){
			for(int i = 0; i < NeedLevelList.Length; i++) {
                (NeedLevelList[i] as tk2dAnimatedSprite).SetFrame( currentDir + (Level - 1) * 6 );
			}
		}
	}
	
    /// <summary>
    /// Stops playback so the chosen frame stays shown. The frame uses the Level already stored, so
    /// it follows the last SetLevel call.
    /// </summary>
    public void SetDirect( WallDirect dir )
    {
        currentDir = (int)dir;
		WallObject.gameObject.SetActive(true);
		if (WallObject.Playing) {
			WallObject.Stop();
		}
		WallObject.SetFrame( currentDir + (Level - 1) * 6);
    }
    
	public override void SetDestory()
	{
		for (int i = 0; i < FireEffectList.Length; ++i)
			FireEffectList[i].gameObject.SetActive(false);
		WallObject.gameObject.SetActive(false);
		base.SetDestory();
	}
	
	public override void SetInUpdate()
	{
		for (int i = 0; i < FireEffectList.Length; ++i)
			FireEffectList[i].gameObject.SetActive(false);
		WallObject.gameObject.SetActive(false);
		base.SetInUpdate();
	}	
	
	void Update()
	{
        // This runs every frame, so while the index matches, StartWallFireEffect deactivates and
        // replays the chosen system on each frame.
        if (Level >= 11)
        {
            int ct_position = EFGlobal.instance.WallEffectIndex;
            if (mWall.mapPoint() == ct_position)
                StartWallFireEffect();
        }
	}
	
	void StartWallFireEffect()
	{
		for (int i = 0; i < FireEffectList.Length; ++i)
			FireEffectList[i].gameObject.SetActive(false);

		// Direction 2 uses the second fire system, 4 the third, and any other direction the first,
		// so FireEffectList needs entries at those indices.
		if (currentDir == 2)
        {
			FireEffectList[1].gameObject.SetActive(true);
			curAnim = FireEffectList[1];
        }
        else if(currentDir == 4)
        {
			FireEffectList[2].gameObject.SetActive(true);
			curAnim = FireEffectList[2];
        }
        else
        {
			FireEffectList[0].gameObject.SetActive(true);
			curAnim = FireEffectList[0];
        }
        
		curAnim.Play();
	}
}
