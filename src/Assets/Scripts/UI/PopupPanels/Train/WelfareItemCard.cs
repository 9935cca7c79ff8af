/*
 * Shows one welfare reward, either as a resource block or as an item icon. Each Init method
 * activates its own widget and deactivates the other, so only one is visible.
 */
using UnityEngine;
using ValvaTix;

public class WelfareItemCard : MonoBehaviour {
    public SystemGiftBlockUI giftResource;
    public UIItemRef giftItemRef;

    public void InitWelfareResource(EFObjectID giftId, int num) {
        // Diamonds get orange quality, GID_RED gets purple, and every other resource gets blue.
        if (giftId == EFObjectID.GID_DIAMOND)
        {
            giftResource.Init(giftId, num,EConfig.QType.orange);
        }
        else if (giftId == EFObjectID.GID_RED)
        {
            giftResource.Init(giftId, num, EConfig.QType.purple);
        }
        else
        {
            giftResource.Init(giftId, num, EConfig.QType.blue);
        }
        giftItemRef.gameObject.SetActive(false);
        giftResource.gameObject.SetActive(true);
    }

    public void InitWelfareItem(WelfareRewardItem item) {
        // Turns off scaling and dragging and sets zoom to 1. It then builds a new Item at level 0
        // with a stack of item_num before refreshing.
        giftItemRef.useScale = false;
        giftItemRef.mTargetZoom = 1;
        giftItemRef.useDrag = false;
        giftItemRef.itRef = new Item();
        giftItemRef.itRef.item_code = item.item_code;
        giftItemRef.itRef.level = 0;
        giftItemRef.itRef.stack = item.item_num;
        giftItemRef.refresh(true);
        giftItemRef.gameObject.SetActive(true);
        giftResource.gameObject.SetActive(false);
    }
}
