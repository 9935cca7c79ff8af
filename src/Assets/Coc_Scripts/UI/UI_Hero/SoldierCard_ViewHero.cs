/*
 * Shows a hero card with a star-based background, the hero icon, its level and any recovery
 * discount. Init caches the hero's HeroState from the shrine when a shrine exists. Each frame,
 * Update mirrors that cached state as a countdown label and a fill mask. Update and OnClick read
 * only the cached state, so a card without one stays idle. Clicking a hero that is still
 * recovering opens a gem prompt to finish the recovery.
 */
using UnityEngine;

public class SoldierCard_ViewHero : MonoBehaviour
{
    public UILabel m_Level;
    public UISprite m_Icon;
    public UISprite m_Background;
    public UIFilledSprite mask;
    public UILabel lblTime;
    public UILabel m_DiscountInfo;
    
    private EFObjectID mId;
    
    private HeroState mState;

    public void Init(EFObjectID id, int level)
    {
        mId = id;
        // starValue is truncated to an int before it picks the background color.
        int star = (int)XCPlayerManager.instance.Player.heroDict[id].starValue;
        
        m_Background.spriteName = EFUtility.GetHeroColor((int)star);
        m_Icon.spriteName = EFUtility.GetHeroIconName(id,false);
        m_Icon.MakePixelPerfect();

        m_Icon.transform.localScale = m_Icon.transform.localScale * 0.85f;
        
        m_Level.text = level.ToString();

        Shrine shrine = EFCamera.instance.buildSceneManager.shrine ;
        if(shrine != null)
        {
           // TryGetValue leaves mState at its default null when the shrine has no entry for this
           // id, and that switches off both Update and OnClick; when there is no shrine at all,
           // mState is left untouched.
           shrine.heroStateDict.TryGetValue(id, out mState);
        }
            
        // Timer and mask start cleared, so a healthy hero or one without state shows neither.
        lblTime.text = string.Empty;
        mask.fillAmount = 0;
        
        var discount = XCPlayerManager.instance.GetHeroDiscoverDiscount(id);
        if(discount != null)
        {
            m_DiscountInfo.gameObject.SetActive(true);
            m_DiscountInfo.text = string.Format(COCLocalization.L.DAILY_HeroRecoverTips,((int)discount.discountValue / 10).ToString("G1"));
        }
        else
        {
            m_DiscountInfo.gameObject.SetActive(false);
        }
     
    }
    public EFObjectID GetObjectId()
    {
        return mId;
    }
    
    
    void Update()
    {
        if(mState == null)
            return;
       
        if (mState != null 
            && mState.isHealth)
        {
            lblTime.text = string.Empty;
            mask.fillAmount = 0;
            return;
        }
        
        lblTime.text = EFUtility.ConvertToString(mState.recoverTime);
        // The mask shrinks as ratio grows: a ratio of 0.25 leaves a fillAmount of 0.75, and a
        // ratio of 1 empties it.
        mask.fillAmount = 1 - mState.ratio;
    }
    
    void OnClick()
    {
        if(mState != null && !mState.isHealth)
        {
            // The gem price comes from the remaining recovery time, and the discounted price is
            // passed to the prompt together with the original price.
            int orginalGem = EFUtility.ConvertTrainTimeToGem(mState.recoverTime);
            int discount = XCPlayerManager.instance.GetHeroDiscoverDiscount(mId, orginalGem);
            BrareVioManager.instance.gemPrompUI.RecoverHeroHP(mId, discount, orginalGem);
        }
    }
}
