/*
 * Shows one item config as a quality frame plus icon sprite, and passes single and double clicks
 * to the callbacks the owner assigned; the owner sets itemCf, then calls refreshUI.
 */
using UnityEngine;

public class UIConfigCellRef : MonoBehaviour
{
    public UISprite  spriteQuality;
    public UISprite  spriteIcon;

    [HideInInspector]
    public ItemConfig itemCf;

    public System.Action<UIConfigCellRef> evtOnCellClick;
    public System.Action<UIConfigCellRef> evtOnDoubleClick;


    void Start()
    {

    }

    void OnClick()
    {
        // With no callback assigned, the click is ignored.
        if (evtOnCellClick == null)
        {
            return;
        }
        evtOnCellClick(this);
    }

    void OnDoubleClick()
    {
        if (evtOnDoubleClick == null)
        {
            return;
        }
        evtOnDoubleClick(this);
    }

    public void refreshUI()
    {
        // A null config hides both sprites, leaving an empty slot.
        if (itemCf == null)
        {
            spriteIcon.gameObject.SetActive(false);
            spriteQuality.gameObject.SetActive(false);
            return;
        }

        spriteIcon.gameObject.SetActive(true);
        spriteQuality.gameObject.SetActive(true);

        spriteQuality.spriteName = "V2-ITEM_" + itemCf.quality.ToString();
        spriteIcon.spriteName = itemCf.sprite;

        // Only CompoundsConfig items are drawn grayscale; all other items reset grayScale to 0, so
        // a grayscale set by an earlier refresh does not stay.
        if (itemCf is CompoundsConfig)
        {
            spriteIcon.grayScale = 1.0f;
        }
        else
        {
            spriteIcon.grayScale = 0.0f;
        }

    }

}
