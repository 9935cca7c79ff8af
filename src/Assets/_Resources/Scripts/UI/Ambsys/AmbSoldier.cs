/*
 * A long-press button for one soldier type in the ambush picker. Init sets the avatar and sends
 * events to the Ambsys object. UpdateState lights the level stars, shows the space cost and resets
 * both counts to the given number. A non-null _disReason disables the button, and pressing it then
 * shows that reason as a tip instead of acting.
 */
using UnityEngine;

public class AmbSoldier : UILongPressButton {

	public UISprite m_AvatarIcon;
	public UILabel m_Count;
	public UILabel m_Pop;
	public GameObject[] m_LevelStars;

	internal int mSpace;
	internal int mRestCount;
	internal int mTotalCount;
	internal EFObjectID mId;
	private UIButtonEx2 _btnex;
	private string _disReason;
	
	
	void Awake() {
		_btnex = GetComponent<UIButtonEx2>();
	}
	
	public void Init() {
		m_AvatarIcon.spriteName = EFUtility.GetAvatarPredefinedData().GetData(mId).name;
		m_AvatarIcon.MakePixelPerfect();
		
		m_Handler = Ambsys.Instance.gameObject;
	}
	
	public void UpdateState(int count) {
		int lvl = XCPlayerManager.instance.Player.GetSoldierLevel(mId);
		for (int i = 0; i < m_LevelStars.Length; ++i) {
			// Level 2 lights the first two stars and hides the rest.
			m_LevelStars[i].SetActive(i < lvl);
		}
		m_Pop.text = mSpace.ToString();
		
		mTotalCount = count;
		mRestCount = count;
		UpdateCount();
	}
	
	public void UpdateCount() {
		if (mRestCount > 0) {
			m_Count.text = "×" + mRestCount.ToString();
			_disReason = null;
		} else {
			m_Count.text = string.Empty;
			_disReason = COCLocalization.L.AMB_NOAMBUSH;
		}
		UpdateButtonEx();
	}
	
	private void UpdateButtonEx() {
		if (_disReason != null) {
			_btnex.Disable();
		} else {
			_btnex.Enable();
		}
	}
	
	protected override void OnPress(bool isPress) {
		if (_disReason != null) {
			if (isPress) {
				EFGlobal.instance.popupTips.PushTip(_disReason);
			}
			return;
		}
		
		base.OnPress(isPress);
	}
	
	public void OnSelectionChanged() {
		// With none left, the "no ambush" reason set by UpdateCount is kept rather than
		// overwritten.
		if (mRestCount == 0) {
			return;
		}
		int rest = Ambsys.Instance.GetRestSpace(mId);
		// A soldier of space 5 with 3 space left is marked full.
		if (mSpace > rest) {
			_disReason = COCLocalization.L.AMB_CURRFULL;
		} else {
			_disReason = null;
		}
		UpdateButtonEx();
	}
}
