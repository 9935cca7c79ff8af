/*
 * Reports each press at most once, as either long or short. A press enables the component so
 * LateUpdate can time it. Whichever comes first, the 1-second timeout or the release, sends
 * LongPressData to m_Method on m_Handler and disables it again.
 */
using UnityEngine;

public class UILongPressButton : MonoBehaviour 
{

    private const float kLongPressDuration = 1.0f;

    /// <summary>
    /// 长按处理.
    /// </summary>
    public GameObject m_Handler;
    public string m_Method;

    private float _pst;


    void Awake()
    {
        // The component stays off until pressed, so LateUpdate does not run.
        enabled = false;
    }

    void LateUpdate()
    {
        if (Time.realtimeSinceStartup - _pst >= kLongPressDuration)
        {
            enabled = false;

            CallHandler(true);
        }
    }

    protected virtual void OnPress(bool isPress)
    {
        if (isPress)
        {
            enabled = true;

            _pst = Time.realtimeSinceStartup;
        }
        else
        {
            // If the component is already disabled, the long press has fired, so the release sends
            // nothing.
            if (!enabled) return;

            enabled = false;

            CallHandler(false);
        }

    }

    void CallHandler(bool isLongPress)
    {
        if (m_Handler != null && !string.IsNullOrEmpty(m_Method))
        {

            LongPressData ldta = new LongPressData{Sender = this, IsLongPress = isLongPress};

            m_Handler.SendMessage(m_Method, ldta, SendMessageOptions.DontRequireReceiver);
        }
    }
}
