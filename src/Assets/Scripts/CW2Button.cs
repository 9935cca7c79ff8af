/*
 * Toggles a button's collider and fill sprite together, where disabled means no clicks and an
 * empty fill. FillButton sets a partial fill without touching the collider.
 */
using UnityEngine;

public class CW2Button : MonoBehaviour {
    public UISprite sprFill;
    public BoxCollider collider;

    public void SetEnable(bool enable)
    {
        if (enable)
        {
            collider.enabled = true;
            sprFill.fillAmount = 1.0f;
        }
        else
        {
            collider.enabled = false;
            sprFill.fillAmount = 0.0f;
        }
    }

    public void FillButton(float fillAmount)
    {
        sprFill.fillAmount = fillAmount;
    }
}
