/*
 * Base for the buttons in a city's operation menu. Init shows the button and binds it to a city,
 * and Enable and Disable keep mEnabled in step with the button state.
 */
using UnityEngine;

public abstract class CWCityOperationButton : UIButtonEx2
{
    public UILabel m_Tip;

    protected CWCity mCity;
    protected bool mEnabled;

    public virtual void Init(CWCity city)
    {
        gameObject.SetActive(true);

        mCity = city;
    }

    public override void Disable()
    {
        base.Disable();
        mEnabled = false;
    }

    public override void Enable()
    {
        base.Enable();
        mEnabled = true;
    }

    /// <summary>
    /// Each concrete button supplies its own click action.
    /// </summary>
    protected abstract void OnClick();
}
