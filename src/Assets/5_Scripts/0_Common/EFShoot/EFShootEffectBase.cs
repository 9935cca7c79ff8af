/*
 * Shared base for projectiles. Shoot stores the owner, takes the owner's current target and clears
 * the hit flag. Subclasses drive motion in UpdateLogic and call Hit, which applies damage and
 * sound, plays hit effects, removes the object from scene logic, returns it to the pool and marks
 * it hit.
 */
using UnityEngine;

public abstract class EFShootEffectBase : ValvaTix.AbstractLogicBehaviour
{
    protected static readonly Quaternion sPlaneSelfRotation = Quaternion.Euler(0, 90, 90);

    protected EFObject mTarget;

    public EFObject owner { get { return mOwner; } }
    protected EFObject mOwner;

    public AudioClip shootAudio;
    public AudioClip hitAudio;

    public GameObject shootEffect;
    public GameObject hitEffect;

    protected bool mHitted;
    
    private bool mIsCrt;
    public virtual void Shoot(EFObject owner, bool isCrt = false)
    {
        mOwner = owner;
        mTarget = owner.target;
        mHitted = false;
        mIsCrt = isCrt;
    }

    protected void Hit(Vector3 pos)
    {
        if(mOwner.attackComponent != null)
        {
            mOwner.attackComponent.Damage(pos, mIsCrt);
            if (mOwner.attackComponent.shakeCamera)
            {
                EFCamera.instance.Shake();
            }
            XCMusicManager.instance.PlayShootHitSE(mOwner.objectID);
        }

		
		if(hitEffect != null)
		{
			XCEffectManager.instance.EffectBombHit(pos);
		}

		if(mOwner.objectID == EFObjectID.BID_IceTower)
		{
			XCEffectManager.instance.HitEffect(pos, EFObjectID.BID_IceTower);
		}
		else if(mOwner.objectID == EFObjectID.BID_FireBombard)
		{
			XCEffectManager.instance.EffectBombHit(pos);
		}
		
		// The object leaves scene logic and goes back to the pool here, so subclasses rely on
		// mHitted to skip any further Hit calls.
		EFCamera.instance.activeSceneManager.RemoveLogicObject(this);
		ObjectPoolManager.Unspawn(gameObject);
		
		mOwner.attackComponent.Hit();
        mHitted = true;
    }
	
	public override void OnLogicClear()
	{
		ObjectPoolManager.Unspawn(gameObject);
	}
}
