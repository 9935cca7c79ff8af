using System;
using System.Collections.Generic;
using COCLocalization;
using EZProtocol;
using UnityEngine;

// 聊天窗口：世界、势力、帝国、私聊四个频道的消息卡片，卡片菜单，援兵弹窗，语音播放
public class XCChatManager : MonoBehaviour
{
	// 卡片类型，按频道排列：帝国、世界、势力、私聊
	public enum MsgType
	{
		UnionText,
		UnionNotify,
		UnionGift,
		UnionArmy,
		BattleLog,
		GlobalText,
		GlobalVoice,
		BattleLogG,
		ForceText,
		PrivateText,
		PrivateTryBattle
	}

	public enum RecType
	{
		Idle,
		Stoping
	}

	public enum Channel
	{
		Global,
		Force,
		Union,
		Private
	}

	const int kMaxMessages = 50;
	const int kVoiceFrequency = 8000;	// 语音数据：8000Hz 单声道 16 位 PCM

	public static XCChatManager instance;

	public Camera				m_ChatCamera;
	public UILabel				m_UnionName;
	public UILabel				m_UnionLevel;
	public GameObject			m_ShowButton;		// 打开聊天的按钮
	public GameObject			m_Window;
	public GameObject[]			m_Tabs;				// 按 Channel
	public Transform[]			m_Lists;			// 按 Channel，卡片的父节点
	public MsgBase[]			m_Prefabs;			// 按 MsgType
	public UIInput				m_Input;
	public ChatPopupUI			m_PopupMenu;
	public PopupSoldierRequest	m_PopupSoldierRequest;
	public AudioSource			m_AudioSource;

	Channel _channel;
	List<MsgBase>[] _cards = { new List<MsgBase>(), new List<MsgBase>(), new List<MsgBase>(), new List<MsgBase>() };
	List<UIAudioPlayer> _fetching = new List<UIAudioPlayer>();
	UIAudioPlayer _playing;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	public void SetShowButton(bool show)
	{
		m_ShowButton.SetActive(show);
		if (!show)
			m_Window.SetActive(false);
	}

	public void SetGuildStatus(bool hasGuild)
	{
		m_Tabs[(int)Channel.Union].SetActive(hasGuild);
		m_UnionName.gameObject.SetActive(hasGuild);
		m_UnionLevel.gameObject.SetActive(hasGuild);
		if (!hasGuild && _channel == Channel.Union)
			ShowChannel(Channel.Global);
	}

	// 清空帝国频道
	public void ClearMessage()
	{
		Clear(Channel.Union);
	}

	public void AddMessage(ChatMessage cm)
	{
		Add(cm);
	}

	public void AddMessage(NotifyMessage nm)
	{
		if (nm.e_op_type != (int)NotifyOpType.NotifyOpType_LevelUp)
		{
			Add(nm);
			return;
		}
		foreach (MsgBase card in _cards[(int)Channel.Union])
		{
			if (card.Message.c0_player_id != nm.c0_player_id)
				continue;
			card.Message.z_player_exp = nm.z_player_exp;
			if (card.m_PlayerLevel != null)
				card.m_PlayerLevel.text = EFUtility.PlayerExp2Level(nm.z_player_exp).ToString();
		}
	}

	// 同一玩家的新请求替换旧请求
	public void AddMessage(ArmyMessage am)
	{
		List<MsgBase> cards = _cards[(int)Channel.Union];
		for (int i = cards.Count - 1; i >= 0; i--)
		{
			if (cards[i].Type == MsgType.UnionArmy && cards[i].Message.c0_player_id == am.c0_player_id)
			{
				Destroy(cards[i].gameObject);
				cards.RemoveAt(i);
			}
		}
		Add(am);
	}

	public void AddMessage(GlobalMessage gm)
	{
		Add(gm);
		if (gm is PrivateChatMessage && gm.c0_player_id != XCPlayerManager.instance.Player.GUID && (!m_Window.activeSelf || _channel != Channel.Private))
			EFGlobal.instance.popupTips.PushTip(string.Format(L.CT_RecieveMessage, gm.c1_player_name));
	}

	public void AddBattleLogUnionMessage(SCBattleLogUnion message)
	{
		Add(message);
	}

	// 势力频道的全部消息
	public void AddMessage(List<EmpireChatMessage> messages)
	{
		Clear(Channel.Force);
		if (messages != null)
			foreach (EmpireChatMessage m in messages)
				Add(m);
	}

	// 加入帝国房间：帝国频道按时间合并，世界和私聊频道以服务器的记录为准
	public void AddMessage(List<ChatMessage> cml, List<NotifyMessage> nml, List<ArmyMessage> aml, List<GlobalMessage> gml, List<PrivateChatMessage> pml)
	{
		List<GeneralMessage> union = new List<GeneralMessage>();
		if (cml != null) union.AddRange(cml);
		if (nml != null) union.AddRange(nml);
		if (aml != null) union.AddRange(aml);
		union.Sort((a, b) => a.b_sendTime.CompareTo(b.b_sendTime));
		foreach (GeneralMessage m in union)
			Add(m);
		if (gml != null)
		{
			Clear(Channel.Global);
			foreach (GlobalMessage m in gml)
				Add(m);
		}
		if (pml != null)
		{
			Clear(Channel.Private);
			foreach (PrivateChatMessage m in pml)
				Add(m);
		}
	}

	public void SCMRecieveSoldier(string sendName, EFObjectID armyID, int armyLevel)
	{
		EFGlobal.instance.popupTips.PushTip(string.Format(L.SCM_RECIEVEDOLDIER, sendName, L.GetString("IN_" + armyID.ToString()), armyLevel));
	}

	static MsgType TypeOf(GeneralMessage m)
	{
		if (m is SCBattleLogUnion) return MsgType.BattleLog;
		if (m is ChatMessage) return MsgType.UnionText;
		if (m is NotifyMessage) return MsgType.UnionNotify;
		if (m is ArmyMessage) return MsgType.UnionArmy;
		if (m is PrivateChatTryBattleMessage) return MsgType.PrivateTryBattle;
		if (m is PrivateChatMessage) return MsgType.PrivateText;
		if (m is SCBattleLogWorld) return MsgType.BattleLogG;
		if (m is EmpireChatMessage) return MsgType.ForceText;
		return (m.a_type & 0xff) == 1 ? MsgType.GlobalVoice : MsgType.GlobalText;
	}

	static Channel ChannelOf(MsgType type)
	{
		if (type <= MsgType.BattleLog) return Channel.Union;
		if (type <= MsgType.BattleLogG) return Channel.Global;
		return type == MsgType.ForceText ? Channel.Force : Channel.Private;
	}

	void Add(GeneralMessage m)
	{
		MsgType type = TypeOf(m);
		Channel ch = ChannelOf(type);
		List<MsgBase> cards = _cards[(int)ch];
		MsgBase card = CocUIUtility.CreateInstance(m_Prefabs[(int)type], m_Lists[(int)ch]);
		card.gameObject.SetActive(true);
		card.Init(m, type);
		cards.Add(card);
		if (cards.Count > kMaxMessages)
		{
			Destroy(cards[0].gameObject);
			cards.RemoveAt(0);
		}
		Layout(ch);
	}

	void Clear(Channel ch)
	{
		foreach (MsgBase card in _cards[(int)ch])
			Destroy(card.gameObject);
		_cards[(int)ch].Clear();
	}

	// 最新的消息在最下面
	void Layout(Channel ch)
	{
		List<MsgBase> cards = _cards[(int)ch];
		float y = 0;
		for (int i = cards.Count - 1; i >= 0; i--)
		{
			cards[i].BasePosition = y;
			y += cards[i].Height;
		}
	}

	void ShowChannel(Channel ch)
	{
		_channel = ch;
		for (int i = 0; i < m_Lists.Length; i++)
			m_Lists[i].gameObject.SetActive(i == (int)ch);
		ClosePopup(true);
	}

	void OnClickGlobal() { ShowChannel(Channel.Global); }
	void OnClickForce() { ShowChannel(Channel.Force); }
	void OnClickUnion() { ShowChannel(Channel.Union); }
	void OnClickPrivate() { ShowChannel(Channel.Private); }

	// 打开或收起聊天窗口；收起时菜单保留所选的卡片（拜访在收起后进行）
	void OnClickMove()
	{
		m_Window.SetActive(!m_Window.activeSelf);
		ClosePopup(m_Window.activeSelf);
	}

	// 发送输入框的文字到当前频道；私聊频道发给最近一条私聊的对方
	void OnSubmit()
	{
		string text = m_Input.text.Trim();
		if (text == string.Empty)
		{
			EFGlobal.instance.popupTips.PushTip(L.CT_IsEmptyMessage);
			return;
		}
		XCSocketMessageCenter center = XCSocketMessageCenter.instance;
		if (center == null || center.mStatus != XCSocketMessageCenter.SK_STATUS.normal)
		{
			EFGlobal.instance.popupTips.PushTip(L.CT_NoSocket);
			return;
		}
		string filtered = EFGlobal.instance.CheckBanString(text);
		switch (_channel)
		{
			case Channel.Global:
				center.SendGChatMessage(filtered);
				break;
			case Channel.Force:
				center.SendForceMessage(filtered);
				break;
			case Channel.Union:
				center.SendChatMessage(filtered);
				break;
			case Channel.Private:
				List<MsgBase> cards = _cards[(int)Channel.Private];
				if (cards.Count == 0)
					return;
				PrivateChatMessage last = (PrivateChatMessage)cards[cards.Count - 1].Message;
				if (last.c0_player_id == XCPlayerManager.instance.Player.GUID)
					CocUIUtility.FilterAndSendPrivateMessage(last.g_autor_id, last.d_message_id, text);
				else
					CocUIUtility.FilterAndSendPrivateMessage(last.c0_player_id, last.c1_player_name, text);
				break;
		}
		m_Input.text = string.Empty;
	}

	public void ClosePopup(bool clearData)
	{
		m_PopupMenu.Close(clearData);
	}

	public void PopupMenu(MsgBase card)
	{
		m_PopupMenu.Init(card);
	}

	// 长按卡片：把消息文字放进输入框
	public void OnMessageLongPressed(MsgBase card)
	{
		if (card.m_Message != null)
			m_Input.text = card.m_Message.text;
	}

	public void PopupSendSoldier(MsgSendSoldier card)
	{
		m_PopupSoldierRequest.Init(card);
	}

	public bool FetchVoiceData(UIAudioPlayer player)
	{
		XCSocketMessageCenter center = XCSocketMessageCenter.instance;
		if (center == null || center.mStatus != XCSocketMessageCenter.SK_STATUS.normal)
		{
			EFGlobal.instance.popupTips.PushTip(L.CT_NoSocket);
			return false;
		}
		if (!_fetching.Contains(player))
		{
			_fetching.Add(player);
			center.SendGetVoiceChatData(player.MessageId);
		}
		return true;
	}

	public void OnReturnVoiceData(SCGetVoiceChat data)
	{
		for (int i = _fetching.Count - 1; i >= 0; i--)
		{
			UIAudioPlayer player = _fetching[i];
			if (player != null && player.MessageId != data.KeyMessageID)
				continue;
			_fetching.RemoveAt(i);
			if (player == null)
				continue;
			player.Data = data.KeyVoiceData;
			OnClickAudioPlayer(player);
		}
	}

	// 播放或停止一条语音
	public void OnClickAudioPlayer(UIAudioPlayer player)
	{
		if (_playing == player)
		{
			StopAudio(player);
			return;
		}
		if (_playing != null)
			StopAudio(_playing);
		byte[] data = player.Data;
		float[] samples = new float[Math.Max(1, data.Length / 2)];
		for (int i = 0; i + 1 < data.Length; i += 2)
			samples[i / 2] = (short)(data[i] | data[i + 1] << 8) / 32768f;
		AudioClip clip = AudioClip.Create(player.MessageId, samples.Length, 1, kVoiceFrequency, false);
		clip.SetData(samples, 0);
		m_AudioSource.clip = clip;
		m_AudioSource.Play();
		_playing = player;
		player.OnPlay(m_AudioSource);
	}

	public void StopAudio(UIAudioPlayer player)
	{
		if (_playing != player)
			return;
		_playing = null;
		m_AudioSource.Stop();
		player.OnStop();
	}
}
