/*
 * Fills one entry in the server list from a ServerData record and forwards taps to its
 * SelectServerUI owner. Init must run before SetAppearance or a click, since both read the stored
 * record. SetAppearance then highlights only the card whose server matches the given selection.
 */
using UnityEngine;


public class ServerCard : MonoBehaviour
{
	public UILabel m_ServerName;
	public UILabel m_ServerCount;

	public UISprite m_StateBackground;
	public UILabel m_StateText;
	public UISprite m_BtnBackground;

	private SelectServerUI mRoot;
	private ServerData mData;

	public void Init(SelectServerUI root, ServerData data, ServerData lastPlayData, bool newServer)
	{
		mRoot = root;
		mData = data;

		m_ServerName.text = data.name;
		m_ServerCount.text = string.Empty;
		// The last-login tag appears only when the given last-played record has the same serverID
		// as this card's server.
		if (lastPlayData != null && lastPlayData.serverID == data.serverID)
		{
			m_ServerCount.text += COCLocalization.L.FLT_LASTLOGIN;
		}
		if (newServer)
		{
			m_StateBackground.gameObject.SetActive(true);
			m_StateBackground.color = new Color(0, 1, 0);
			m_StateText.text = COCLocalization.L.FLT_SERVERNORMAL;
		}
		else
		{
			m_StateBackground.gameObject.SetActive(false);
			m_StateText.text = string.Empty;
		}
	}

	public void SetAppearance(ServerData data)
	{
		if (data != null && data.serverID == mData.serverID)
		{
			m_BtnBackground.spriteName = "V2-ProgressBlue";
		}
		else
		{
			m_BtnBackground.spriteName = "V2-ProgressGray";
		}
	}

	private void OnClick()
	{
		mRoot.OnServerSelected(mData);
	}
}
