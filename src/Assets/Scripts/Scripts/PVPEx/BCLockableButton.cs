/*
 * Button with a locked and an unlocked look. Unlocked, a click is forwarded to a receiver's named
 * method through SendMessage; locked, it shows a tip instead. Setting Unlock swaps the lock and
 * icon objects, fades the widgets and recolours the background.
 */
using UnityEngine;

public class BCLockableButton : MonoBehaviour
{
    private static readonly Color kNormalColor = new Color(0.6078432f, 0.5568628f, 0.4588235f, 0.5647059f);
    private static readonly Color kDisableColor = new Color(0.7607843f, 0.7607843f, 0.7607843f, 0.5647059f);
    public GameObject m_LockObject;
    public GameObject m_IconObject;

    public UIWidget[] m_VisualWidgets;
    public UISprite m_SprBackground;

    public GameObject m_MessageReceiver;
    public string m_CallbackName;

    /// <summary>
    /// Read from localization when the component instance is constructed.
    /// </summary>
    protected string _lockTip = COCLocalization.L.MSG_NeedShrine;

    /// <summary>
    /// Starts unlocked, but the visuals change only once Unlock is assigned.
    /// </summary>
    private bool _unlock = true;

    public bool Unlock
    {
        set
        {
            if (value)
            {
                m_LockObject.SetActive(false);
                m_IconObject.SetActive(true);
                foreach (var w in m_VisualWidgets)
                {
                    w.alpha = 1;
                }
                m_SprBackground.color = kNormalColor;
                _unlock = true;
            }
            else
            {
                m_LockObject.SetActive(true);
                m_IconObject.SetActive(false);
                foreach (var w in m_VisualWidgets)
                {
                    w.alpha = 0.3f;
                }
                m_SprBackground.color = kDisableColor;
                _unlock = false;
            }
        }
    }

    public void OnClick()
    {
        if (_unlock)
        {
            if (m_MessageReceiver != null && !string.IsNullOrEmpty(m_CallbackName))
            {
                // RequireReceiver makes Unity log an error if no component on the receiver has the
                // named method. The button passes itself as the argument.
                m_MessageReceiver.SendMessage(m_CallbackName, this, SendMessageOptions.RequireReceiver);
            }
        }
        else
        {
            EFGlobal.instance.popupTips.PushTipDefault(_lockTip);
        }
    }
}
