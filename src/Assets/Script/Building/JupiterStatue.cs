/*
 * A defence building that, outside the build and edit scenes, starts hidden and fades in when it
 * first attacks. Start gives the base renderer a per-instance copy of mOrginalMat with _CutOff at
 * 1, hides the root, ball and background, and disables the colliders. Setting stealth to true
 * shows those parts again. Update then ramps _CutOff up to 1 at appearSpeed per second and
 * afterwards puts the shared original material back. The electricity ball's local position follows
 * the level through electricityBallPos.
 */
using UnityEngine;


public class JupiterStatue : Defence
{
    /// <summary>
    /// Local positions for the electricity ball, one per level from 1 to 5; the index is the
    /// clamped level minus one.
    /// </summary>
    public Vector3[] electricityBallPos;

    private Transform mElectricityBall;
    private Transform buildingBase;
    private Material mInstanceMat;
    private bool mStartAppear;
    private float mCounter = 0.0f;
    public float appearSpeed = 1.0f;

    public bool stealth
    {
        get
        {
            return buildingRoot.gameObject.activeSelf;
        }
        set
        {            
            // True shows root, ball and background, sets _CutOff to 0 and starts the fade in
            // Update; false hides them and stops the fade.
            buildingRoot.gameObject.SetActive(value);
            mElectricityBall.gameObject.SetActive(value);
            buildingBG.gameObject.SetActive(value);
            mStartAppear = value;
            if( mStartAppear && mInstanceMat != null )
            {
                mInstanceMat.SetFloat( "_CutOff", 0.0f );
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
        mElectricityBall = this.transform.FindChild("ElectricityBall");
        buildingBase = buildingRoot.FindChild("BuildingBase");
    }

    protected override void Start()
    {
        base.Start();
        // Only scenes other than build and edit get the hidden start with a per-instance material
        // and disabled colliders.
        if ( !( EFCamera.instance.activeSceneManager is XCBuildSceneManager )
            && !( EFCamera.instance.activeSceneManager is XCEditSceneManager ) )
        {
            mInstanceMat = new Material( mOrginalMat );
            if( mInstanceMat != null )
            {
                mInstanceMat.SetFloat( "_CutOff", 1.0f );
            }
            buildingBase.GetComponent<Renderer>().sharedMaterial = mInstanceMat;
            stealth = false;
            buildingBG.GetComponent<Collider>().enabled = false;
            if ( buildingCollider != null )
            {
                buildingCollider.GetComponent<Collider>().enabled = false;
            }
        }
    }

    private void Update()
    {
        if ( mStartAppear && mInstanceMat != null )
        {
            // The fade takes 1/appearSpeed seconds: about one second at a speed of 1, and about
            // two at 0.5.
            mCounter += Time.deltaTime * appearSpeed;
            mCounter = Mathf.Clamp01( mCounter );
            mInstanceMat.SetFloat( "_CutOff", mCounter );
            // Clamp01 lands the counter exactly on 1, so this check ends the fade, resets the
            // counter and restores the shared original material.
            if ( Mathf.Abs( mCounter - 1.0f ) < Mathf.Epsilon  )
            {
                mStartAppear = false;
                mCounter = 0.0f;
                buildingBase.GetComponent<Renderer>().sharedMaterial = mOrginalMat;
            }
        }
    }

    public override void Init(ObjectData data)
    {
        base.Init(data);
        UpdateElectricityBall();
    }

    protected override void CompleteUpgrade()
    {
        base.CompleteUpgrade();

        UpdateElectricityBall();
    }

    public override void StateAttack()
    {
        // The statue is revealed as soon as it enters the attack state.
        stealth = true;
        base.StateAttack();
    }

    public override void StateDestory(int senderID)
    {
        base.StateDestory(senderID);
        mElectricityBall.gameObject.SetActive(false);
    }

    private void UpdateElectricityBall()
    {
        if (mElectricityBall == null || mLevel == 0 )
        {
            return;
        }

        // Levels above 5 reuse the last position, so level 7 gives index 4; level 0 has already
        // returned above.
        int mLevelIndex = Mathf.Clamp( mLevel, 1, 5 );

        mElectricityBall.localPosition = electricityBallPos[mLevelIndex - 1];
    }
}
