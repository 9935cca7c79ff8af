/*
 * Draws a health bar over a building or army unit and recolours it from its current hit points.
 * Init picks the bar kind from whether the object is an Army and its friend flag, finds the slider
 * and its foreground sprite, and sets the starting colour. UpdateHP then sets the fill fraction,
 * recolours friendly bars outside PVP scenes and records the time. Update hides non-enemy bars
 * once SHOW_TIME seconds pass with no update, and Clear drops the cached widgets so the next Init
 * looks them up again.
 */
using UnityEngine;
using EZProtocol;

public class HealthBar : EFObjectUI
{
    private const float SHOW_TIME = 2;

    protected UISlider mSlider;
    protected UISprite mEmpireBadge;

    protected float mTotalHP;

    protected float lastUpdateHPTime=0;


    /// <summary>
    /// Channels are written on a 0-255 scale, and each use divides by 255f to get the 0-1 range
    /// Unity colours use.
    /// </summary>
    private static readonly Color PURPLE_COLOR = new Color(133, 84, 241, 255);
    private static readonly Color GREEN_COLOR = new Color(162, 255, 0, 255);
    private static readonly Color ORANGE_COLOR = new Color(254, 152, 32, 255);
    private static readonly Color RED_COLOR = new Color(218, 29, 29, 255);


    protected Transform mBadgeRoot;
    protected UISprite mForeground;

    HealthBarType mType;
    


    public void Init(float yOffset, int totalHP,EFObject obj)
    {
        var troop = obj as Army;

        if (troop == null)
        {
            mType = HealthBarType.Building;
        }
        else
        {
            mType= troop.friend ? HealthBarType.FreindArmy : HealthBarType.EnemyArmy;
        }


        if (mObjectUI == null)
        {
            InitObjectUI(ObjectUIType.HealthBar);
        }

        mYOffset = yOffset;
        mTotalHP = totalHP;

        // Clear nulls mSlider, so after a Clear both the slider and its foreground sprite are
        // looked up again.
        if (mSlider == null)
        {
            mSlider = mObjectUI.ui.GetComponent<UISlider>();
            mForeground = mSlider.foreground.GetComponent<UISprite>();
        }
       

        switch (mType)
        {
            case HealthBarType.FreindArmy:
                mForeground.color = GREEN_COLOR / 255f;
                break;
            case HealthBarType.Building:
                mForeground.color = PURPLE_COLOR / 255f;
                break;
            case HealthBarType.EnemyArmy:
                mForeground.color = PURPLE_COLOR / 255f;
                // Outside PVP scenes an enemy bar also shows the opponent's guild banner, using a
                // sprite name of "ES" followed by the banner id.
                if(!(EFCamera.instance.activeSceneManager is XCPVPSceneManager))
                {
                    if (XCPlayerManager.instance.Opponent.GuildInfo.HasGuild)
                    {
                        if (mEmpireBadge == null)
                        {
                            mBadgeRoot = mObjectUI.ui.transform.Find("IconRoot");
                            mBadgeRoot.gameObject.SetActive(true);
                            var trans = mBadgeRoot.Find("Icon");
                            mEmpireBadge = trans.GetComponent<UISprite>();
                        }
                        mEmpireBadge.spriteName = "ES" + XCPlayerManager.instance.Opponent.GuildInfo.BannerId.ToString();
                    }
                }


                // Only enemy bars are flagged for activation here; other kinds wait for the first
                // UpdateHP.
                if (mActiveNextFrame == false)
                {
                    mActiveNextFrame = true;
                }
                break;
        }



	}

    public void UpdateHP(int curHP)
    {
        if (mActiveNextFrame == false)
        {
            mActiveNextFrame = true;
        }
		
		// With a zero total the bar is still flagged active, but it is left unfilled and the show
		// timer is not restarted.
		if(mTotalHP==0) {
			return;
		}
        float value = curHP/mTotalHP;
        mSlider.sliderValue = value;

        if (!(EFCamera.instance.activeSceneManager is XCPVPSceneManager) && mType== HealthBarType.FreindArmy)
        {
            // Above 0.6 is green, above 0.3 is orange, and anything lower is red. For example, 45
            // of 100 HP gives 0.45 and turns the bar orange.
            if (value > 0.6f)
            {
                mForeground.color = GREEN_COLOR / 255f;
            }
            else if (value <= 0.6f && value > 0.3f)
            {
                mForeground.color = ORANGE_COLOR / 255f;
            }
            else
            {
                mForeground.color = RED_COLOR / 255f;
            }
        }
		
		lastUpdateHPTime=Time.time;
    }

	protected override void Update() {
		
		base.Update();
		
		if(Time.time-lastUpdateHPTime>SHOW_TIME) {
			// The timer never hides enemy bars.
			if(mObjectUI!=null && mType!= HealthBarType.EnemyArmy) {
				mObjectUI.ui.SetActive(false);
			}
		}
	}

    public override void Clear()
    {
        base.Clear();
		
        mSlider = null;
        if (mBadgeRoot != null)
        {
            mBadgeRoot.gameObject.SetActive(false);
        }
        mEmpireBadge = null;
    }
}
