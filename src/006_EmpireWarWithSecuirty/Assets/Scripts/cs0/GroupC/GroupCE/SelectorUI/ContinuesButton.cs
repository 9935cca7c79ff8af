/*
 * Turns a press on its widget into trigger events: a tap fires OnTrigger(true) on release, a hold
 * fires it after 0.7 s and then every 0.1 s, and releasing while disabled fires OnTrigger(false).
 * The component's enabled flag serves as the timer switch, because LateUpdate only runs while the
 * component is on.
 */
using UnityEngine;

public class ContinuesButton : MonoBehaviour
{
    private enum State
    {
        Idle,
        Disabled,
        Pressed,
        Triggered
    }

    private float _t;
    private State _s;

    public event System.Action<bool> OnTrigger;

    internal bool IsDisabled
    {
        get
        {
            return _s == State.Disabled;
        }
        set
        {
            if (value)
            {
                if (_s != State.Disabled)
                {
                    _s = State.Disabled;
                    // Switching the component off also runs OnDisable, which keeps the Disabled
                    // state and stops any hold timer.
                    enabled = false;
                }
            }
            else
            {
                if (_s == State.Disabled)
                {
                    _s = State.Idle;
                }
            }
        }
    }

    private void OnPress(bool isPress)
    {
        if (isPress)
        {
            if (_s == State.Disabled)
            {
                return;
            }
            _s = State.Pressed;
            _t = 0.7f;
            enabled = true;
        }
        else
        {
            // On release, a press still in Pressed fires once, Triggered fires nothing because the
            // hold has already fired, and Disabled reports false.
            if (OnTrigger != null)
            {
                switch (_s)
                {
                    case State.Disabled:
                        OnTrigger(false);
                        break;
                    case State.Pressed:
                        OnTrigger(true);
                        break;
                }
            }
            enabled = false;
        }
    }

    private void OnDisable()
    {
        if (_s != State.Disabled)
        {
            _s = State.Idle;
        }
        enabled = false;
    }

    private void OnDrag(Vector2 delta)
    {
        // Dragging cancels a pending press, so a drag never ends in a tap.
        if (_s != State.Idle)
        {
            OnDisable();
        }
    }

    private void LateUpdate()
    {
        // This relies on enum order: Idle and Disabled sit below Pressed, so only a live press
        // counts down.
        if (_s <= State.Disabled)
        {
            return;
        }
        _t -= Time.deltaTime;
        if (_t > 0f)
        {
            return;
        }
        _s = State.Triggered;
        _t = 0.1f;
        if (OnTrigger != null)
        {
            OnTrigger(true);
        }
    }

    public static ContinuesButton FindAndInit(Transform root, System.Action<bool> handler)
    {
        ContinuesButton cb = root.Find("CB").GetComponent<ContinuesButton>();
        cb.OnTrigger += handler;
        return cb;
    }

    public static ContinuesButton Final(ContinuesButton cb, System.Action<bool> handler)
    {
        if (cb != null)
        {
            cb.OnTrigger -= handler;
        }
        return null;
    }
}
