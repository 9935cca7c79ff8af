/*
 * Drives one building card in the ambush screen. It shows the building's level and icon, and the
 * avatar and count of the ambush type assigned to it. Clicks are passed to
 * Ambsys.Instance.SelectBuildingCard. Callers fill mBuilding, mAmbType, mAmbCount and mAmbSpace,
 * then call UpdateState. Hide clears mBuilding, so any later UpdateState does nothing until a
 * building is set again.
 */
using UnityEngine;

public class AmbBuilding : MonoBehaviour {

	public UISprite m_Bg;
	public UILabel m_Level;
	public UILabel m_Count;
	
	// 这些信息不会用于 Ambsys 业务逻辑之外
	public UISprite m_AvatarIcon;
	public UISprite m_BuildIcon;
	
	// 这些信息会用于 Ambsys 业务逻辑之外
	internal EFObjectID mAmbType;
	internal int mAmbCount;
	internal int mAmbSpace;
	internal EFBuilding mBuilding;
	
	// 这些信息会频繁使用，时刻保持有效
	internal Transform mThisTrans;
	private Transform _iconTrans;
	
	
	/// <summary>
	/// Caches transforms once, so m_AvatarIcon must be assigned before Awake runs.
	/// </summary>
	void Awake() {
		mThisTrans = transform;
		_iconTrans = m_AvatarIcon.cachedTransform;
	}
	
	public void UpdateState() {
		if (mBuilding == null) {
			return;
		}
		
		m_Level.text = COCLocalization.L.IBI_LEVEL + mBuilding.level.ToString();
		UpdateBuildingIcon();
		UpdateAmbush(true);
	}
	
	private void UpdateBuildingIcon() {
		m_BuildIcon.spriteName = mBuilding.anim.NeedLevelList[0].GetCurrentSpriteDef().name;
		m_BuildIcon.MakePixelPerfect();
		
		Transform tsfBuildIcon = m_BuildIcon.cachedTransform;
		// MakePixelPerfect just reset the size, so the icon ends at 80% of its pixel size.
		tsfBuildIcon.localScale *= 0.8f;
		if (m_BuildIcon.GetAtlasSprite().rotated) { // 对穿透性资源图就需要某些情况下旋转了
			tsfBuildIcon.localRotation = Quaternion.Euler(0, 0, 90);
		} else {
			tsfBuildIcon.localRotation = Quaternion.identity;
		}
	}
	
	public void UpdateAmbush(bool updateType) {
		if (Ambsys.IsValidAmbushType(mAmbType)) {
			m_Count.text = "×" + mAmbCount.ToString();
			// Zero or negative counts turn red to flag an empty slot.
			m_Count.color = mAmbCount <= 0 ? Color.red : new Color(0.259f, 0.259f, 0.259f);

			if (updateType) {
				m_AvatarIcon.spriteName = Ambsys.GetAmbushAvatarName(mAmbType);
				m_AvatarIcon.MakePixelPerfect();
				// The multiplier sits on top of the fresh pixel-perfect size, so the scale does
				// not compound. Calls with updateType false leave it untouched.
				_iconTrans.localScale *= 0.314f;
				_iconTrans.gameObject.SetActive(true);
			}
		} else { // 有可能刚刚解锁，然后正在摆地方的时候，写入数据 (放虫营里面)
			m_Count.text = COCLocalization.L.IRT_NONE;
			m_Count.color = Color.red;
			_iconTrans.gameObject.SetActive(false);
		}
	}
	
	public int UsedSpace {
		// Three ambushes of space 5 use 15; an invalid type uses nothing.
		get { return Ambsys.IsValidAmbushType(mAmbType) ? mAmbCount * mAmbSpace : 0; }
	}
	
	public void Hide() {
		gameObject.SetActive(false);
		mBuilding = null;
	}
	
	public void OnSelectionChanged(bool isSelected) {
		m_Bg.color = isSelected ? Color.white : new Color(0.8f, 0.8f, 0.8f);
	}
	
	void OnClick() {
		Ambsys.Instance.SelectBuildingCard(this);
	}
}
