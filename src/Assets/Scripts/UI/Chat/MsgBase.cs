/*
 * Displays one chat message as a card and handles the player's taps on it. Init binds a message,
 * fills in the name, the level and the avatar, and chooses the popup menu buttons. Height and
 * BasePosition rely on the transform and collider cached in Init, so Init must run first. Update
 * counts down the long-press timer, refreshes the elapsed-time label once a minute, and fades
 * every child widget in over 0.3 seconds. OnPress and OnDrag decide whether a release is a click,
 * follows a drag, or comes after a long press has already fired.
 */
using System;
using UnityEngine;
using EZProtocol;
using CustomPlugins;
using COCLocalization;

public abstract class MsgBase : MonoBehaviour
{
    protected const float kFontSize = 22.0f;
    protected const float kBaseHeight = 82.0f;
    protected const float kCardWidth = 360.0f;
    const float kLongPressTime = 1.0f;
	public UILabel			m_PlayerName;
	[SerializeField]
	public UILabel          m_PlayerLevel;
	public UILabel			m_ExtraInfo;
	public UISprite			m_Avatar;
	[SerializeField]
	Transform				m_Footer;
	[SerializeField]
	protected UILabel		m_RecvTime;
	public UILabel			m_Message;

	Transform				_thisTransform;
	BoxCollider				_thisCollider;
	GeneralMessage			_msg;
	float					_height;
	bool					_drag;
	float					_lprTime;
	float					_lurTime;
	UIWidget[]				_aw;
	float					_fadeIn;

	public XCChatManager.MsgType Type { get; private set; }
	public float Height { 
		get { return _height; }
		// The card grows downward from its pivot. For a height of 155, the footer sits at y=-155
		// and the 360-wide collider is centred at y=-77.5, so it covers the whole card.
		protected set {
			_height = value;
			m_Footer.localPosition = new Vector3(0, -value);
			_thisCollider.size = new Vector3(kCardWidth, value);
			_thisCollider.center = new Vector3(0, -value * 0.5f);
		}
	}
	/// <summary>
	/// Puts the pivot at value plus the height, so the card's bottom rests on value. With value 0
	/// and height 82, the pivot sits at y=82.
	/// </summary>
	public float BasePosition	{ set { _thisTransform.localPosition = new Vector3(0, value + _height); } }
	public ChatPopupUI.Buttons MenuButtons { get; protected set; }

	public Transform ThisTransform { get { return _thisTransform; } }
	public GeneralMessage Message { get { return _msg; } }

	public virtual void Init(GeneralMessage gm, XCChatManager.MsgType mt)
	{
		_thisTransform = transform;
		_thisCollider = (BoxCollider)GetComponent<Collider>();
		_msg = gm;
		Type = mt;
		m_PlayerName.text = gm.c1_player_name;
        if (m_PlayerLevel)
        {
            m_PlayerLevel.text = EFUtility.PlayerExp2Level(gm.z_player_exp).ToString();
        }
		// The player's own messages get no menu buttons (0); anyone else's get Norm.
		MenuButtons = gm.c0_player_id != XCPlayerManager.instance.Player.GUID ? 
			ChatPopupUI.Buttons.Norm : (ChatPopupUI.Buttons)0;
		
        if (m_Avatar != null)
        {
            // The avatar id is bits 16 to 30 of a_type: shift right 16, then keep 15 bits.
            LogoData.Instance.SetLogoDataIcon(m_Avatar, (EFObjectID)((gm.a_type >> 16) & 0x7fff));
        }
		UpdateTime();
	}

	public void UpdateTime()
	{
		int sec = (int)(EFGlobal.ServerTimeStamp - _msg.b_sendTime);
		// A message sent less than 5 seconds ago shows the right-now text instead of an elapsed
		// time.
		m_RecvTime.text = sec < 5 ? L.CT_RIGHTNOW : EFUtility.ConvertToString(sec);
		_lurTime = Time.time;
	}

	void OnDrag()
	{
		_drag = true;
		_lprTime = -1.0f;
	}

	void OnPress(bool pressed)
	{
		if (pressed)
		{
			// Arms the one-second long-press timer that Update counts down.
			_lprTime = kLongPressTime;
            XCChatManager.instance.ClosePopup(false);
		}
		else if (_drag)
		{
			_drag = false;
			XCChatManager.instance.ClosePopup(true);
		}
		else
		{
			// A release counts as a click only if the timer is still positive, meaning no long
			// press fired and no drag reset it to -1.
			if (_lprTime > 0) ClickEvent();
			_lprTime = -1.0f;
		}
	}

	protected virtual void ClickEvent()
	{
		XCChatManager.instance.PopupMenu(this);
	}

	void Start()
	{
		_aw = gameObject.GetComponentsInChildren<UIWidget>();
		_fadeIn = 0.3f;
		// Widgets start fully transparent before the fade-in.
		alpha = 0.0f;
	}

	void Update()
	{
		float dt = Time.deltaTime;

		if (_lprTime > 0)
		{
			_lprTime -= dt;
			// This fires once, because the timer stays at or below zero until the next press.
			if (_lprTime <= 0) XCChatManager.instance.OnMessageLongPressed(this);
		}

		// 每分钟刷新界面一次时间
		if ((Time.time - _lurTime) > 60f)
		{
			UpdateTime();
		}

		if (_fadeIn > 0)
		{
			_fadeIn -= dt;
			// With 0.15 s left, alpha is 0.5.
			if (_fadeIn > 0) alpha = 1.0f - _fadeIn / 0.3f;
			else alpha = 1.0f;
		}
	}

	float alpha
	{
		set
		{
			for (int ai = 0; ai < _aw.Length; ai++)
				_aw[ai].alpha = value;
		}
	}
}
