/*
 * Base for the buttons that ring a selected city. Init shows the button and records the city, and
 * Enable and Disable also copy the state into mEnabled.
 */
using UnityEngine;

public abstract class CW2CityOperationButton : UIButtonEx2
{
	public UILabel m_Tip;

	protected CW2City mCity;

	protected bool mEnabled;

	protected abstract void OnClick();

	public virtual void Init(CW2City city)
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
}
