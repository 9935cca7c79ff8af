/*
 * Switches an optional weapon object off and on and plays an optional charge effect; each method
 * quietly returns when its field is unassigned.
 */
using UnityEngine;

public class AnimationEvents : MonoBehaviour {

    /// <summary>
    /// Public fields are serialized by Unity, so they can be assigned in the inspector.
    /// </summary>
    public GameObject weapon;
    public ParticleSystem chargeEffect;

    //视线不可见时关闭部分子物体
    //被通知Hide角色变为未激活
    private void Hide()
    {
        if (weapon == null)
        {
            return;
        }
        weapon.SetActive(false);
    }
    //显示时激活被隐藏的子物体
    private void Show()
    {
        if (weapon == null)
        {
            return;
        }
        weapon.SetActive(true);
    }
    //召唤天使时的特效
    private void Charge()
    {
        if (chargeEffect == null)
        {
            return;
        }
        chargeEffect.Play();
    }
}
