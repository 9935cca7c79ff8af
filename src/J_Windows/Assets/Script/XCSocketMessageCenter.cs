/*
 * Keeps one Photon UDP peer connected to a chat and notification socket server, and routes what
 * arrives to the chat, guild, player and UI managers. CreateSocket builds the address from
 * ServerConfig and connects. Update then pumps the peer at a rate set by mStatus, and Photon's
 * Connect status triggers the raw-byte login. A successful login reply joins the global chat log,
 * the force chat and, if the player has one, the guild room. Error statuses set mReconnectFlag,
 * and a following Disconnect status retries through a coroutine until SocketRetryCount is reached.
 * The other Send methods wrap an EZProtocol object under one parameter key through SendOpCustom.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using EZProtocol;

//消息中心
public class XCSocketMessageCenter : MonoBehaviour, IPhotonPeerListener
{
	/// <summary>
	/// init means Update never services the peer, so nothing is sent or received; connectGame
	/// services it every LoginServiceInterval and normal every GameServiceInterval.
	/// </summary>
	public enum SK_STATUS
	{
		init = 0,
		connectGame,
		normal
	};
	public const int SERVER_CLOSE = 9001;
	public const int TIME_ACCESS_PROTECT = 0xffff;
	public const int DATA_CHECKERROR = -10000;
    /// <summary>
    /// Written by CreateSocket, CloseSocket, WaitAndReconnect and OnStatusChanged, and read only by
    /// Update to choose the servicing interval.
    /// </summary>
    public SK_STATUS mStatus;
    /// <summary>
    /// Seconds between peer.Service calls; the 0.1 s login interval services the peer about three
    /// times as often as the 0.3 s interval used once connected.
    /// </summary>
    public const float GameServiceInterval = 0.3f;
    public const float LoginServiceInterval = 0.1f;
    /// <summary>
    /// Time.realtimeSinceStartup of the last Service call; real time is used, so the pump rate does
    /// not change with Time.timeScale.
    /// </summary>
    private float mLastServiceTime;
    
    /// <summary>
    /// Set only by the first Awake; later components of this type leave it alone.
    /// </summary>
    private static XCSocketMessageCenter _instance = null;
	/// <summary>
	/// Returns null until some instance has run Awake.
	/// </summary>
	public static XCSocketMessageCenter instance
	{
		get 
		{
			if (null == _instance)
			{
			}
			return _instance;
		}
	}
    
    private string playerID;
    private string playerName;
    /// <summary>
    /// Set by the error branches of OnStatusChanged; read by the Disconnect branch to decide on a
    /// retry, and by the OP_LOGIN reply to tell a reconnect from a first login.
    /// </summary>
    public bool mReconnectFlag;
    /// <summary>
    /// Retries made since the last successful login or give-up; compared with SocketRetryCount in
    /// OnStatusChanged.
    /// </summary>
    public int mReconnectCount;
    protected PhotonPeer peer;
    /// <summary>
    /// Saved by CreateSocket so that WaitAndReconnect can reach the same server and application
    /// again.
    /// </summary>
    protected string SocketGameServer;
    protected string SocketGameApp;
    
	/// <summary>
	/// Only the first instance registers itself and builds a peer; a second copy returns at once
	/// and creates no peer of its own.
	/// </summary>
	public void Awake()
	{
		if (null != _instance)
			return;
        _instance = this;
        mStatus = SK_STATUS.init;
        
        // This object is the listener, so OnEvent, OnOperationResponse and OnStatusChanged run
        // inside peer.Service, which this class calls only from Update.
        peer = new PhotonPeer(this, ConnectionProtocol.Udp);
        // Timeout, send allowance and ping interval all come from GameSettingAssets, so connection
        // tuning lives in game settings rather than here.
        peer.DisconnectTimeout = GameSettingAssets.Instance.SocketTimeOut;
        peer.SentCountAllowance = GameSettingAssets.Instance.SocketSentCountAllowance;
        peer.TimePingInterval = GameSettingAssets.Instance.SocketTimePingInterval;
        // Queue-size threshold Photon uses for its warnings, which reach DebugReturn.
        peer.WarningSize = 150;
	}
    public PeerStateValue GetSocketStatus() { return peer.PeerState; }
    /// <summary>
    /// Photon's measured round-trip time in milliseconds.
    /// </summary>
    public int GetPingTime() { return peer.RoundTripTime; }

	/// <summary>
	/// The peer is pumped only in connectGame or normal. Example: with mLastServiceTime 9.80 and a
	/// current real time of 10.00, normal waits, because 0.20 is not above 0.3, but connectGame
	/// services, because 0.20 is above 0.1.
	/// </summary>
	public void Update()
	{
        switch (mStatus)
        {
            case SK_STATUS.normal:
                if ((Time.realtimeSinceStartup - mLastServiceTime) > GameServiceInterval && peer != null)
                {
                    peer.Service();
                    mLastServiceTime = Time.realtimeSinceStartup;
                }
                break;
            case SK_STATUS.connectGame:
                if ((Time.realtimeSinceStartup - mLastServiceTime) > LoginServiceInterval && peer != null)
                {
                    peer.Service();
                    mLastServiceTime = Time.realtimeSinceStartup;
                }
                break;
        }
	}
    
	/// <summary>
	/// Sets init before disconnecting so Update stops pumping the peer, then hides the chat button
	/// if a chat manager exists.
	/// </summary>
	public void CloseSocket() 
	{
        mStatus = SK_STATUS.init;
        peer.Disconnect();
		if (XCChatManager.instance!=null)
        {
			XCChatManager.instance.SetShowButton(false);
        }
    }
    
	/// <summary>
	/// Any connection that is not already Disconnected or InitializingApplication is closed first.
	/// The player ID and name are stored for SendSocketLogin, which runs only later, when Photon
	/// reports Connect.
	/// </summary>
	public void CreateSocket(string player_ID,string player_Name) 
	{
		if(peer.PeerState != PeerStateValue.Disconnected&&peer.PeerState != PeerStateValue.InitializingApplication)
		{
			CloseSocket();
		}

        mStatus = SK_STATUS.init;
		playerID = player_ID;
		playerName = player_Name;
		
        // mStatus was set to init just above, so this branch is taken on every call.
        if (mStatus == SK_STATUS.init)
        {
            ServerConfig cd = LocalData<ServerConfig>.Instance;
            
            // Address is Config.MakeUrl's result plus ':' and the port; for example, a socketPort
            // of 5055 appends ':5055'.
            SocketGameServer = Config.MakeUrl(cd.socketDomain, 0) + (":" + cd.socketPort);
            SocketGameApp = cd.socketName;
            
            // Connect only starts the handshake, and its outcome comes back as OnStatusChanged
            // while Update keeps servicing in connectGame.
            peer.Connect(SocketGameServer,SocketGameApp);
            mStatus = SK_STATUS.connectGame;
        }
	}
	/// <summary>
	/// Required by IPhotonPeerListener; every debug level falls through without action, so Photon's
	/// debug output is discarded.
	/// </summary>
	public void DebugReturn (ExitGames.Client.Photon.DebugLevel level, string message)
    {
        switch (level)
        {
            case ExitGames.Client.Photon.DebugLevel.ERROR:
                break;
            case ExitGames.Client.Photon.DebugLevel.WARNING:
                break;
            default:
                break;
        }
    }

	/// <summary>
	/// Handles messages the server pushes unasked. Each known code reads a serialized string under
	/// parameter_code_1 and casts the result of Serialize.FromString to the expected type; codes
	/// not listed are ignored.
	/// </summary>
	public void OnEvent(EventData eventData) 
	{
        switch ((EventCode)eventData.Code)
        {
			case EventCode.MSG_CHAT:
				{
					// Two-stage decode: the outer SC envelope carries a KeyMessage string that is
					// itself deserialized into the chat entry.
					SCChat st = (SCChat)Serialize.FromString((string)eventData.Parameters[(byte)ParameterCode.parameter_code_1]);
					ChatMessage cm = (ChatMessage)Serialize.FromString(st.KeyMessage);
					if (XCChatManager.instance!=null)
					{
						XCChatManager.instance.AddMessage(cm);
					}
				}
				break;
			case EventCode.MSG_NOTIFY:
				{
					SCNotify st = (SCNotify)Serialize.FromString((string)eventData.Parameters[(byte)ParameterCode.parameter_code_1]);
					NotifyMessage nm = (NotifyMessage)Serialize.FromString(st.KeyMessage);
					// A level-up notice about the local player is dropped; the break leaves the
					// switch before the message reaches the chat.
					if (nm.e_op_type == (int)NotifyOpType.NotifyOpType_LevelUp)
                    {
                    	if ( nm.c0_player_id == XCPlayerManager.instance.Player.GUID)
	                        break;
                    }

					if (XCChatManager.instance!=null)
					{
						XCChatManager.instance.AddMessage(nm);
					}
				}
				break;
			case EventCode.MSG_REQUESTARMY:
				{
					SCRequestArmy st = (SCRequestArmy)Serialize.FromString((string)eventData.Parameters[(byte)ParameterCode.parameter_code_1]);
					ArmyMessage nm = (ArmyMessage)Serialize.FromString(st.KeyMessage);
					if (XCChatManager.instance!=null)
					{
						XCChatManager.instance.AddMessage(nm);
					}
				}
				break;
			case EventCode.SCINVITE:
				{
					SCInvite st = (SCInvite)Serialize.FromString((string)eventData.Parameters[(byte)ParameterCode.parameter_code_1]);
                    // The localized template receives the inviter's name from KeyOpName, and the
                    // mail list is refreshed after the tip is shown.
                    string tip = string.Format(COCLocalization.L.GetString("SCM_INVTEJOIN"), st.KeyOpName);
					EFGlobal.instance.popupTips.PushTip(tip);
					if(EFGameManager.instance != null)
					{
						EFGameManager.instance.UpdateAllMails();
					}
				}
				break;
                
			case EventCode.SCSENDARMY:
				{
					SCSendArmy st = (SCSendArmy)Serialize.FromString((string)eventData.Parameters[(byte)ParameterCode.parameter_code_1]);
					if(XCChatManager.instance!=null)
					{
						// KeyArmyID passes through Convert.ToInt32 before being cast to EFObjectID
						// for the chat manager.
						XCChatManager.instance.SCMRecieveSoldier(st.KeySendName,(EFObjectID)Convert.ToInt32(st.KeyArmyID),st.KeyArmyLevel);
					}
				}
				break;
			case EventCode.SC_KICKEDOUT:
				{
					// Acts only when a guild manager exists: shows the kick tip, clears guild
					// data, stamps LeftTime with the current server time and leaves the castle.
					if(XCGuildManager.instance!=null)
					{
						EFGlobal.instance.popupTips.PushTipDefault(string.Format(COCLocalization.L.NT_KICK,COCLocalization.L.IET_JOB_CAESAR));
						XCGuildManager.instance.ClearGuildInfo(XCPlayerManager.instance.Player);
						XCPlayerManager.instance.Player.GuildInfo.LeftTime = EFGlobal.ServerTimeStamp;
						EFCamera.instance.buildSceneManager.empireCastle.Leave();
					}
				}
				break;

			case EventCode.SC_PAY_COMPLETE:
				{
					// Purchase is treated as a success only when the treasure's IncomeResource is
					// diamonds. The item text key is "IN_" plus the EFObjectID member name of
					// goodsID.
					SCPayComplete msg = (SCPayComplete)Serialize.FromString((string)eventData.Parameters[(byte)ParameterCode.parameter_code_1]);
					EFObjectID goodsID = (EFObjectID)msg.goodsID;
					string item_string = COCLocalization.L.GetString("IN_" + goodsID.ToString());

					if (EFGlobal.instance.mTreasure.IncomeResource == Resource.RESOURCE_Diamond)
					{
						EFGameManager.instance.GetGemData();

						// Stores the buy time on the player's item record and marks it dirty
						// before writing it back with SetItemData.
						EFItem itemData = XCPlayerManager.instance.GetItemData(goodsID);
						itemData.lastBuyTime = Convert.ToInt32(EFGlobal.ServerTimeStamp);
						itemData.isDirty = true;
						XCPlayerManager.instance.SetItemData(itemData);

						EFGlobal.instance.popupTips.PushTip(string.Format(COCLocalization.L.MSG_PURCHASESUCCESS, item_string), new Color32(0, 255, 0, 255));
					
						ShopUI.instance.OnCloseClick();

						// The welfare panel is refreshed only while it is on screen.
						if (WelfareUI.isDisplay())
							WelfareUI.instance.UpdateMonthPayCallBack(goodsID);
					}
					else
						EFGlobal.instance.popupTips.PushTipDefault(string.Format(COCLocalization.L.MSG_PURCHASEFAILD, item_string));
				}
				break;
			case EventCode.SC_SECRETLOG:
				{
					// The payload is a polymorphic scroll message; MakeScrollMessage picks the
					// display by its runtime type.
					SCScrollMessageBase msg = (SCScrollMessageBase)Serialize.FromString((string)eventData.Parameters[(byte)ParameterCode.parameter_code_1]);
					MakeScrollMessage(msg);
				}
				break;
			case EventCode.SC_CWMAP_IN:
				{
					GlobalMessage gm = (GlobalMessage)Serialize.FromString((string)eventData.Parameters[(byte)ParameterCode.parameter_code_1]);
                    if (gm != null &&  XCChatManager.instance != null)
					{
						XCChatManager.instance.AddMessage(gm);						
					}
				}
				break;
			case EventCode.SC_GUILD_RETASK:
				{
					if(XCGuildManager.instance!=null)
					{
						SCGuildRetask msg = (SCGuildRetask)Serialize.FromString((string)eventData.Parameters[(byte)ParameterCode.parameter_code_1]);
						
						// The tip and the RequestAfterRandomSecond(0, 5f) call happen only when
						// someone other than the local player triggered the retask.
						if(XCPlayerManager.instance.Player.GUID != msg.playerID)
						{
							EFGlobal.instance.popupTips.PushTip(string.Format(COCLocalization.L.SCM_GuildRetask,msg.playerName),new Color(0,1,1));
							ValvaTix.EvtEmpireTaskRequest.RequestAfterRandomSecond(0,5f);
						}
					
						// The retask event is copied into a NotifyMessage so the chat shows it
						// with other notices; buyIndex goes into a_type and the op type marks it
						// as a guild retask.
						NotifyMessage retaskMessage = new NotifyMessage();
						retaskMessage.a_type = msg.buyIndex;
						retaskMessage.f_target_id = msg.playerID;
						retaskMessage.g_target_name = msg.playerName;
						retaskMessage.z_player_exp = msg.exp;
						retaskMessage.c2_player_rank = msg.job;
						retaskMessage.b_sendTime = msg.sendTime;
						retaskMessage.d_message_id = msg.messageID;						
						retaskMessage.e_op_type = (int)NotifyOpType.NotifyOpType_GuildRetask;
						
						if (XCChatManager.instance != null)
						{
							XCChatManager.instance.AddMessage(retaskMessage);						
						}
					}
				}
				break;
			case EventCode.SC_GUILD_LEVELUP:
				{
					if(XCGuildManager.instance!=null)
					{
						SCGuildLevelup msg = new SCGuildLevelup();
						msg = (SCGuildLevelup)Serialize.FromString((string)eventData.Parameters[(byte)ParameterCode.parameter_code_1]);
						
						// The local guild level and empire level refresh are applied only for
						// level-ups triggered by another player.
						if (XCPlayerManager.instance.Player.GUID != msg.playerID)
						{
							EFGlobal.instance.popupTips.PushTip(COCLocalization.L.SCM_GuildLevelup,Color.green);
							XCPlayerManager.instance.Player.GuildInfo.Level = msg.guildLevel;
							ValvaTix.EvtEmpireLevelup.UpdateEmpireLevel();
						}

						// As with retask, the level-up becomes a NotifyMessage, here with the new
						// guild level in a_type.
						NotifyMessage levelupMessage = new NotifyMessage();
						levelupMessage.a_type = msg.guildLevel;
						levelupMessage.f_target_id = msg.playerID;
						levelupMessage.g_target_name = msg.playerName;
						levelupMessage.z_player_exp = msg.exp;
						levelupMessage.c2_player_rank = msg.job;
						levelupMessage.b_sendTime = msg.sendTime;
						levelupMessage.d_message_id = msg.messageID;						
						levelupMessage.e_op_type = (int)NotifyOpType.NotifyOpType_GuildLevelup;
						
						if (XCChatManager.instance != null)
						{
							XCChatManager.instance.AddMessage(levelupMessage);						
						}
					}
				}
				break;
			case EventCode.SC_CITYWARMAPINFO:
				{
					// City info is decoded only while the battle-choose UI exists, and is passed
					// to its city-war root.
					if(!BattleChooseUI.isNull())
					{						
                        CityInfo msg = (CityInfo)Serialize.FromString((string)eventData.Parameters[(byte)ParameterCode.parameter_code_1]);					
						BattleChooseUI.instance.m_CityWarRoot.OnCityChange(msg);						
					}
				}
				break;
			case EventCode.SC_GCHAT:
				{
					EmpireChatMessage gm = (EmpireChatMessage)Serialize.FromString((string)eventData.Parameters[(byte)ParameterCode.parameter_code_1]);
                    if (gm != null && XCChatManager.instance != null)
					{
                        XCChatManager.instance.AddMessage(gm);
					}
				}
				break;
			case EventCode.SC_BATTLELOG_UTIF:
				{
					// Union battle logs use a separate chat manager entry point from world battle
					// logs.
					SCBattleLogUnion battleLogUnion = (SCBattleLogUnion)Serialize.FromString((string)eventData.Parameters[(byte)ParameterCode.parameter_code_1]);
					if (XCChatManager.instance != null)
					{
						XCChatManager.instance.AddBattleLogUnionMessage(battleLogUnion);
					}
				}
				break;
			case EventCode.SC_BATTLELOG_WF:
				{
					SCBattleLogWorld battleLogWorld = (SCBattleLogWorld)Serialize.FromString((string)eventData.Parameters[(byte)ParameterCode.parameter_code_1]);
					if(XCChatManager.instance!=null)
					{
						XCChatManager.instance.AddMessage(battleLogWorld);
					}
				}
				break;
		}
	}
	/// <summary>
	/// Handles replies to this client's own operations. A login with a non-zero ReturnCode falls
	/// through without changing state.
	/// </summary>
	public void OnOperationResponse(OperationResponse operationResponse) 
	{
        switch ((OperationCode)operationResponse.OperationCode)
        {
			case OperationCode.OP_LOGIN:
				{
                    if (operationResponse.ReturnCode == 0)
                    {
						// After a reconnect, only guild chat is rejoined, and only while the
						// active scene is "2dtest". Clearing the flag and the count gives the next
						// failure a full retry budget.
						if (mReconnectFlag)
						{
							// 后台重连
							if (SceneManager.GetActiveScene().name == "2dtest")
							{	//在游戏主场景
								if (XCPlayerManager.instance.Player.GuildInfo.HasGuild)
								{
									EFGlobal.instance.JoinChatGuild();
								}
							}
							else
							{
							}
                        	mReconnectFlag = false;
                        	mReconnectCount = 0;
						}
						else
						{
							// On a first login, asks for the global chat log, joins the force
							// channel and joins guild chat if the player has a guild.
							instance.SendGetGlobalChatLog();
							instance.SendJoinForce();

							if (XCPlayerManager.instance.Player.GuildInfo.HasGuild)
							{
								EFGlobal.instance.JoinChatGuild();
							}
						}

						// The chat button is shown after every successful login, whether first or
						// reconnect.
						XCChatManager.instance.SetShowButton(true);
                    }
				}
				break;
				
			case OperationCode.OP_JOIN:
				{
					// Existing messages are cleared before the history arrives. Each list stays
					// null when its serialized string is null or empty, and AddMessage receives
					// those nulls as they are.
					XCChatManager.instance.ClearMessage();
					SCJoin st = (SCJoin)Serialize.FromString((string)operationResponse.Parameters[(byte)ParameterCode.parameter_code_1]);
					
					List<ChatMessage> cml = null;
					List<NotifyMessage> nml = null;
					List<ArmyMessage> aml = null;
					List<GlobalMessage> gml = null;
					List<PrivateChatMessage> pml = null;

					if (st.KeyChatList != null && st.KeyChatList.Length > 0)
					{
						cml = (List<ChatMessage>)Serialize.FromString (st.KeyChatList);
					}
					if (st.KeyNotifList != null && st.KeyNotifList.Length > 0)
					{
						nml = (List<NotifyMessage>)Serialize.FromString (st.KeyNotifList);
					}
					if (st.KeyArmyList != null && st.KeyArmyList.Length > 0)
					{
						aml = (List<ArmyMessage>)Serialize.FromString (st.KeyArmyList);
					}
					if (st.KeyGlobalList != null && st.KeyGlobalList.Length > 0)
					{
						gml = (List<GlobalMessage>)Serialize.FromString (st.KeyGlobalList);
					}
					if (st.KeyPrivateList != null && st.KeyPrivateList.Length > 0)
					{
						pml = (List<PrivateChatMessage>)Serialize.FromString (st.KeyPrivateList);
					}
					XCChatManager.instance.AddMessage(cml, nml, aml, gml, pml);

				}
				break;
			case OperationCode.OP_JOINFORCE:
				{
					SCJoinForce st = (SCJoinForce)Serialize.FromString((string)operationResponse.Parameters[(byte)ParameterCode.parameter_code_1]);
					
					List<EmpireChatMessage> message = null;
					
					// message stays null when the force history string is empty, and is passed on
					// that way.
					if (st.KeyForceChatList != null && st.KeyForceChatList.Length > 0)
					{
						message = (List<EmpireChatMessage>)Serialize.FromString(st.KeyForceChatList);
					}
					 
					XCChatManager.instance.AddMessage(message);
				}
				break;
			case OperationCode.OP_GET_VOICE:
				{
					// Voice replies carry a byte array instead of a string, so FromByteArray
					// decodes them.
					SCGetVoiceChat gvc = (SCGetVoiceChat)EZProtocol.Serialize.FromByteArray((byte[])operationResponse.Parameters[(byte)ParameterCode.parameter_code_1]);
					XCChatManager.instance.OnReturnVoiceData(gvc);
				}
				break;
		}
	}
    /// <summary>
    /// Waits waitTime seconds, then reconnects to the saved address and returns to connectGame so
    /// Update pumps the handshake.
    /// </summary>
    private IEnumerator WaitAndReconnect(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        peer.Connect(SocketGameServer,SocketGameApp);
        mStatus = SK_STATUS.connectGame;
    }
    /// <summary>
    /// Connect moves to normal and sends the login at once. Most failure codes only set
    /// mReconnectFlag, switch to connectGame and hide the chat button; the actual retry starts only
    /// from the Disconnect branch. DisconnectByServerLogic gives up and asks for a reset.
    /// </summary>
    public void OnStatusChanged(StatusCode statusCode)
    {
        switch ((int)statusCode)
        {
            case (int)StatusCode.Connect:
                mStatus = SK_STATUS.normal;
                SendSocketLogin();
                break;
            case (int)StatusCode.Disconnect:
			{
				if (mReconnectFlag)
                {
		            // Example: with SocketRetryCount 3, Disconnects one and two start retries
		            // (counts 1 and 2), and the third reaches 3, falls to the give-up path below
		            // and resets the count. If the GameObject is inactive, no coroutine is
		            // started, but the count still rises and the flag stays set.
		            mReconnectCount++;
					if (mReconnectCount < GameSettingAssets.Instance.SocketRetryCount)
					{
						if (gameObject.activeSelf)
						{
                        	StartCoroutine(WaitAndReconnect(GameSettingAssets.Instance.SocketRetryDelay));
						}
						break;
					}
				}
				// Give-up path: the count is reset, the socket is closed and the reconnect flag is
				// cleared, so later Disconnects do not retry.
				mReconnectCount = 0;
				CloseSocket();
				mStatus = SK_STATUS.init;
                mReconnectFlag = false;
                break;
			}
            case (int)StatusCode.SecurityExceptionOnConnect:
            case (int)StatusCode.Exception:
            case (int)StatusCode.ExceptionOnReceive:
                mReconnectFlag = true;
                mStatus = SK_STATUS.connectGame;
                XCChatManager.instance.SetShowButton(false);
                break;
            case (int)StatusCode.ExceptionOnConnect:
                mReconnectFlag = true;
                mStatus = SK_STATUS.connectGame;
				XCChatManager.instance.SetShowButton(false);
                break;
            case (int)StatusCode.TimeoutDisconnect:
                mReconnectFlag = true;
                mStatus = SK_STATUS.connectGame;
				XCChatManager.instance.SetShowButton(false);
                break;
            case (int)StatusCode.DisconnectByServer:
                mReconnectFlag = true;
                mStatus = SK_STATUS.connectGame;
				XCChatManager.instance.SetShowButton(false);
                break;
            case (int)StatusCode.DisconnectByServerUserLimit:
                mReconnectFlag = true;
                mStatus = SK_STATUS.connectGame;
				XCChatManager.instance.SetShowButton(false);
                break;
			// No retry here: the flag is cleared, the socket closed, and a reset message is shown
			// with the localized WM_SSOERROR text.
			case (int)StatusCode.DisconnectByServerLogic:
                mReconnectFlag = false;
                CloseSocket();
                mStatus = SK_STATUS.init;
                EFGlobal.instance.MessageNeedReset(COCLocalization.L.WM_SSOERROR);
                break;
            default:
                mReconnectFlag = true;
                mStatus = SK_STATUS.connectGame;
				XCChatManager.instance.SetShowButton(false);
                break;
        } 
    }
    /// <summary>
    /// Builds the login packet by hand: byte 0 is the ID's UTF-8 length, byte 1 the name's, bytes 2
    /// and 3 the low 16 bits of SITE_ID, low byte first, bytes 4 and 5 are fixed, then the ID bytes
    /// and the name bytes. Example: ID "abc", name "Bob", siteID 258 gives a 12-byte buffer with
    /// buff[2]=2, buff[3]=1, the ID at 6..8 and the name at 9..11.
    /// </summary>
    public void SendSocketLogin()
    {
        System.Text.Encoding encoding = System.Text.Encoding.UTF8;
        int playerIDLength = encoding.GetByteCount(playerID);
        int playerNameLength = encoding.GetByteCount(playerName);
        int siteID = XCPlayerManager.instance.Player.SITE_ID;
        // Each length must fit in one byte. An oversized ID throws, while an oversized name is
        // replaced by a fixed fallback and measured again.
        if (playerIDLength > 255)
        {
            throw new System.Exception("Id too long");
        }
        if (playerNameLength > 255)
        {
            playerName = "无名";
            playerNameLength = encoding.GetByteCount(playerName);
        }
        
        byte[] buff = new byte[6 + playerIDLength + playerNameLength];
        buff[0] = (byte)playerIDLength;
        buff[1] = (byte)playerNameLength;
        buff[2] = (byte)siteID;
        buff[3] = (byte)(siteID >> 8);
        buff[4] = 2;
        buff[5] = 0;
        // The character count selects what to encode, and the output starts at offset 6 for the ID
        // and right after the ID's byte length for the name.
        encoding.GetBytes(playerID, 0, playerID.Length, buff, 6);
        encoding.GetBytes(playerName, 0, playerName.Length, buff, 6 + playerIDLength);
        
         Dictionary<byte, object> parameter = new Dictionary<byte, object>();
          parameter.Add((byte)ParameterCode.parameter_code_1, buff);
          // Sent as a reliable operation; the reply is handled in the OP_LOGIN case of
          // OnOperationResponse.
          peer.OpCustom((byte)OperationCode.OP_LOGIN, parameter, true);
    }
  	public void SendJoinForce()
  	{
  		// Nothing is sent when the player has no force, so no OP_JOINFORCE reply arrives.
  		if(XCPlayerManager.instance.Player.FORCE_ID != EFObjectID.FCID_NONE)
  		{
  			CSJoinForce st = new CSJoinForce();
		  	st.KeyForceID = (int)XCPlayerManager.instance.Player.FORCE_ID;
		  	SendOpCustom(st,OperationCode.OP_JOINFORCE,false);
  		}
	}
	public void SendGetGlobalChatLog()
	{
		CSGetGlobalChatLog st = new CSGetGlobalChatLog();
		SendOpCustom(st,OperationCode.OP_GET_GLOBAL_CHATLOG,false);
	}
	/// <summary>
	/// The reply is handled in OP_JOIN, which replaces the chat contents with the room's history.
	/// </summary>
	public void SendJoinGuild(string id, string name)
	{
		EZProtocol.CSJoin st = new EZProtocol.CSJoin();
		st.KeyRoomID = id;
		st.KeyRoomName = name;
		SendOpCustom(st,OperationCode.OP_JOIN,false);
	}
	public void SendPrivateChat(string id, string message)
	{
		EZProtocol.CSJoin st = new EZProtocol.CSJoin();
		st.KeyRoomID = id;
		st.KeyRoomName = name;
		SendOpCustom(st,OperationCode.OP_JOIN,false);
	}
    public void SendLevelUp()
    {
        // Unlike the other senders, this one checks that the peer is Connected first.
        if (peer.PeerState == PeerStateValue.Connected)
        {
            CSLevelUp levelup = new CSLevelUp();
            levelup.KeyExp = XCPlayerManager.instance.Player.GetExp();
            SendOpCustom(levelup, OperationCode.OP_LEVELUP, false);
        }
    }
    public void SendRequestArmy(int cur,int max)
    {
        CSRequestArmy army = new CSRequestArmy();
        // The (short) casts keep the low 16 bits, so 40000 would arrive as -25536.
        army.KeyCurSpace = (short)cur;
        army.KeyMaxSpace = (short)max;
        SendOpCustom(army, OperationCode.OP_REQUESTARMY, false);
    }
	public void SendChatMessage(string message)
	{
		CSChat chat = new CSChat();
		chat.KeyMessage = message;
		SendOpCustom(chat,OperationCode.OP_SCHAT,false);
	}

	public void OpenCityBattleMap()
	{
		// A null object makes SendOpCustom send the opcode with no parameters.
		SendOpCustom(null,OperationCode.OP_SC_CWMAP,false);
	}
	public void CloseCityBattleMap()
	{
		SendOpCustom(null,OperationCode.OP_CS_CWMAP,false);
	}

	/// <summary>
	/// Fills sender fields from the local player, then packs the banner ID, server ID and logo into
	/// one int. Example: banner 5, server 3, logo 2 gives 5 | 768 | 131072 = 131845; banner and
	/// server values below 256 keep the fields from overlapping.
	/// </summary>
	public void SendForceMessage(string message)
	{
		PlayerData player = XCPlayerManager.instance.Player;

		CSForceChat chat = new CSForceChat();
		chat.b_sendTime = (int)EFGlobal.ServerTimeStamp;
		chat.c0_player_id = player.GUID;
		chat.c1_player_name = player.GetNickName();
		chat.z_player_exp = player.GetExp();
		chat.reputation = player.GetAcheivePoint();
		chat.keyMessage = message;
		
		if (player.GuildInfo.HasGuild)
		{
			chat.f_union_id = player.GuildInfo.GuildID; 
			chat.g_union_name = player.GuildInfo.GuildName;
			chat.h_banner_id = player.GuildInfo.BannerId;
		}
		else
		{
			chat.f_union_id = string.Empty;
			chat.g_union_name = string.Empty;
			chat.h_banner_id = 0;
		}
		chat.h_banner_id |= XCPlayerManager.instance.Player.SERVER_ID << 8;
		chat.h_banner_id |= (int)XCPlayerManager.instance.Player.CurLogo << 16;

		chat.forceID = (int)XCPlayerManager.instance.Player.FORCE_ID;
		SendOpCustom(chat,OperationCode.OP_SENDFCHAT,false);
	}
	/// <summary>
	/// Same sender fields and banner packing as the force chat, without a force ID.
	/// </summary>
	public void SendGChatMessage(string message)
	{
		PlayerData player = XCPlayerManager.instance.Player;
		CSGChat chat = new CSGChat();
		chat.b_sendTime = (int)EFGlobal.ServerTimeStamp;
		chat.c0_player_id = player.GUID;
		chat.c1_player_name = player.GetNickName();
		chat.z_player_exp = player.GetExp();
		chat.reputation = player.GetAcheivePoint();
		chat.KeyMessage = message;
		
		if (player.GuildInfo.HasGuild)
		{
			chat.f_union_id = player.GuildInfo.GuildID; 
			chat.g_union_name = player.GuildInfo.GuildName;
			chat.h_banner_id = player.GuildInfo.BannerId;
		}
		else
		{
			chat.f_union_id = string.Empty;
			chat.g_union_name = string.Empty;
			chat.h_banner_id = 0;
		}
		chat.h_banner_id |= XCPlayerManager.instance.Player.SERVER_ID << 8;
		chat.h_banner_id |= (int)XCPlayerManager.instance.Player.CurLogo << 16;

		SendOpCustom(chat,OperationCode.OP_SENDGCHAT,false);
	}
	public void SendGVoiceChatMessage(int time, byte[] vData)
	{
		PlayerData player = XCPlayerManager.instance.Player;
		CSGVChat chat = new CSGVChat();
		chat.b_sendTime = (int)EFGlobal.ServerTimeStamp;
		chat.c0_player_id = player.GUID;
		chat.c1_player_name = player.GetNickName();
		chat.z_player_exp = player.GetExp();
		chat.reputation = player.GetAcheivePoint();
		// The visible text is the duration followed by a double-quote character; for example, 7
		// becomes 7".
		chat.KeyMessage = time.ToString() + "\"";
		
		if (player.GuildInfo.HasGuild)
		{
			chat.f_union_id = player.GuildInfo.GuildID; 
			chat.g_union_name = player.GuildInfo.GuildName;
			chat.h_banner_id = player.GuildInfo.BannerId;
		}
		else
		{
			chat.f_union_id = string.Empty;
			chat.g_union_name = string.Empty;
			chat.h_banner_id = 0;
		}
		chat.h_banner_id |= XCPlayerManager.instance.Player.SERVER_ID << 8;
		chat.h_banner_id |= (int)XCPlayerManager.instance.Player.CurLogo << 16;
		chat.voiceData = vData;
		
		// The only chat send that serializes to a byte array, which carries the voice bytes.
		SendOpCustom(chat,OperationCode.OP_SENDVGCHAT, true);
	}
	/// <summary>
	/// The target's ID goes into g_autor_id and the target name into d_message_id. The banner uses
	/// i_banner_id without server packing, and the logo is ORed into a_type shifted by 16.
	/// </summary>
	public void SendPChatMessage(string targetID, string playerName, string message)
	{
		PlayerData player = XCPlayerManager.instance.Player;
		PrivateChatMessage chat = new PrivateChatMessage();
		chat.b_sendTime = (int)EFGlobal.ServerTimeStamp;
		chat.c0_player_id = player.GUID;
		chat.c1_player_name = player.GetNickName();
		chat.z_player_exp = player.GetExp();
		chat.reputation = player.GetAcheivePoint();
		chat.g_autor_id = targetID;
		chat.chatMessage = message;
		chat.d_message_id = playerName;
		chat.e_op_type = (int)NotifyOpType.NoitfyOpType_PrivateChat;
		
		if (player.GuildInfo.HasGuild)
		{
			chat.f_union_id = player.GuildInfo.GuildID; 
			chat.g_union_name = player.GuildInfo.GuildName;
			chat.i_banner_id = player.GuildInfo.BannerId;
		}
		else
		{
			chat.f_union_id = string.Empty;
			chat.g_union_name = string.Empty;
			chat.i_banner_id = 0;
		}
		chat.a_type |= (int)XCPlayerManager.instance.Player.CurLogo << 16;

		SendOpCustom(chat, OperationCode.OP_SENDPCHAT, false);
	}
	public void SendFNotifMessage(string message)
	{
		PlayerData player = XCPlayerManager.instance.Player;
		FreeNotifMessage cn = new FreeNotifMessage();
		cn.b_sendTime = (int)EFGlobal.ServerTimeStamp;
		cn.c0_player_id = player.GUID;
		cn.c1_player_name = player.GetNickName();
		cn.z_player_exp = player.GetExp();
		cn.freeMessage = message;

		// With no guild the name is empty, which is the case MakeScrollMessage's free-message
		// branch checks to choose its simpler format.
		if (player.GuildInfo.HasGuild)
		{
			cn.guildName = player.GuildInfo.GuildName;
		}
		else
		{
			cn.guildName = string.Empty;
		}

		SendOpCustom(cn, OperationCode.OP_SENDFNOTIFY, false);
	}
	public void SendGetVoiceChatData(string messageID)
	{
		CSGetVoiceChat cvc = new CSGetVoiceChat();
		cvc.KeyMessageID = messageID;
		SendOpCustom(cvc,OperationCode.OP_GET_VOICE, false);
	}
	public void SendBattleLogUnion(CSBattleLogUnion battleLogUnion)
	{
		SendOpCustom(battleLogUnion, OperationCode.OP_BATTLELOG_UTIF, false);
		// Also records the send time as ServerTimeStamp minus a fixed constant, cast to int.
		XCSaveDataManager.instance.SaveTimeStamp(XCSaveDataManager.SAVETIMESTAMP.SendBattleLog, (int)(EFGlobal.ServerTimeStamp - 1509465600));
	}
	public void SendBattleLogWorld(CSBattleLogWorld battleLogWorld)
	{
		SendOpCustom(battleLogWorld, OperationCode.OP_BATTLELOG_WF, false);
	}
	void OnDestroy()
	{
		// Closes the peer when the component is destroyed, which also resets mStatus and hides the
		// chat button.
		CloseSocket();
	}
	/// <summary>
	/// Serializes the object to a byte array or a string, places it under parameter_code_1 and
	/// sends it reliably. A null object sends the bare opcode with no parameter table.
	/// </summary>
	private void SendOpCustom(object sendObject, OperationCode opCode, bool isByteArray = false)
	{   
		if(sendObject!=null)
		{
			object obj;
			if (isByteArray)
				obj = Serialize.ToByteArray(sendObject);
			else
				obj = Serialize.ToString(sendObject);
	        Dictionary<byte, object> opParameters = new Dictionary<byte, object> { 
				{ (byte)ParameterCode.parameter_code_1, obj }  
	        };
	        
	        peer.OpCustom((byte)opCode, opParameters, true);   
    	}
    	else
    	{
    		peer.OpCustom((byte)opCode, null, true);
    	}
	}
	/// <summary>
	/// Does nothing unless both UIAssistedText.sInstance and BrareVioManager.instance exist, then
	/// formats the message by its runtime type. Player events build bracketed colour markup from
	/// the item's quality colour and localized quality name.
	/// </summary>
	public void MakeScrollMessage(SCScrollMessageBase message)
	{
		string fmMsg = string.Empty;
		if (UIAssistedText.sInstance == null || BrareVioManager.instance == null)
			return;
		
		if (message is SCScrollMessageGameEvent)
		{
			SCScrollMessageGameEvent msg = message as SCScrollMessageGameEvent;
	
			string playerName = msg.nickName;
			ItemConfig itemConfig = ItemAssets.Instance.getItemConfig(msg.itemCode);
			string itemStr = COCLocalization.L.GetString(itemConfig.sprite) + "[-]";
			string qualityColor = "[" + EFUtility.ColorToString( ItemAssets.Instance.getQualityColor(itemConfig)) + "]" + COCLocalization.L.GetString("ITEM_Quality_" + itemConfig.quality.ToString());
            int itemLevel = msg.itemLevel;
			// Any other type value leaves fmMsg empty, so the check below shows nothing.
			if (msg.type == 10)		// 掉落物
				fmMsg = string.Format(COCLocalization.L.MSG_Scroll_DropItem, playerName, qualityColor, itemStr);
            else if (msg.type == 12)  // 强化物
                fmMsg = string.Format(COCLocalization.L.MSG_Scroll_Enhance, playerName, qualityColor, itemStr, itemLevel);
            if (fmMsg != string.Empty)
                UIAssistedText.sInstance.addPlayerText(fmMsg);
		}
		else if (message is ScrollMessageGiftEvent)
		{
            ScrollMessageGiftEvent msg = (message as ScrollMessageGiftEvent);

			string playerName = msg.nickName;
			ItemConfig ItemConfig = ItemAssets.Instance.getItemConfig(msg.itemCode);
			// The gift's own name is coloured by the gift's quality, while the quality text comes
			// from the dropped item's config.
			ItemConfig itemConfigMask = ItemAssets.Instance.getItemConfig(msg.giftCode);

			string itemStr = COCLocalization.L.GetString(ItemConfig.sprite) + "[-]";
			string itemStrMask = "[" + EFUtility.ColorToString(ItemAssets.Instance.getQualityColor(itemConfigMask)) + "]" + COCLocalization.L.GetString(itemConfigMask.sprite) + "[-]";
			string qualityColor = "[" + EFUtility.ColorToString(ItemAssets.Instance.getQualityColor(ItemConfig)) + "]" + COCLocalization.L.GetString("ITEM_Quality_" + ItemConfig.quality.ToString());
			if (msg.type == 13)  // 礼包掉落
	            fmMsg = string.Format(COCLocalization.L.MSG_Scroll_Gift, playerName, itemStrMask, qualityColor, itemStr);
            if (fmMsg != string.Empty)
	            UIAssistedText.sInstance.addPlayerText(fmMsg);
        }
		else if (message is ScrollMessageGMEvent)
		{
			ScrollMessageGMEvent msg = (message as ScrollMessageGMEvent);
			// GM text is shown as received through addGmText with the argument 3.
			fmMsg = msg.gmMessage;
            if (fmMsg != string.Empty)
                UIAssistedText.sInstance.addGmText(fmMsg,3);
		}
		else if (message is ScrollMessagFreeEvent)
		{
			ScrollMessagFreeEvent msg = (message as ScrollMessagFreeEvent);
			
			string playerMessage = string.Empty;
			// An empty guild name selects the two-argument format (sender and message); otherwise
			// the guild name comes first.
			if(msg.guildName == string.Empty)
			{
				playerMessage = string.Format(COCLocalization.L.ITEM_FNotifMessageSimple,msg.senderName,msg.freeMessage);
			}
			else
			{
				playerMessage = string.Format(COCLocalization.L.ITEM_FNotifMessage,msg.guildName,msg.senderName,msg.freeMessage);
			}
			UIAssistedText.sInstance.addFreeText(playerMessage);
		}
	}
}
