/*
 * Runs the client's guild and leaderboard requests. Each public request method builds a server
 * event, pushes it through WorseAgent and sets isLocked, so no second gated request goes out until
 * a reply arrives. Replies come back through snsReceived, which Start registers as a listener. It
 * clears the lock, updates the player's GuildInfo or mail list where needed, and reports the
 * finished GuildOperate through guildOperateCompleteDelegate. SetGuildInfo and ClearGuildInfo copy
 * server data into a PlayerData's guild state or wipe it, and refresh chat and empire UI for the
 * local player. Loading the Login scene resets the lock, the callback and empire task data.
 */
using UnityEngine;
using System.Collections;
using COCLocalization;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class XCGuildManager : MonoBehaviour
{
	/// <summary>
	/// Invoked after a reply is handled, with the operation that finished. The field is a multicast
	/// delegate, so assigning replaces earlier handlers while += adds to them.
	/// </summary>
	public delegate void GuildOperateCompleteDelegate(GuildOperate opt);

	// 回调函数体
	public GuildOperateCompleteDelegate guildOperateCompleteDelegate = null;
	
	/// <summary>
	/// Row limit sent with the top-guild, top-player, joinable-guild and invite-player requests.
	/// SearchGuild passes its caller's limit instead.
	/// </summary>
	public static int	MAX_NUM		= 20;
	
	
	/// <summary>
	/// Returns the first component that ran Awake, or null before any has. The getter creates
	/// nothing.
	/// </summary>
	public static XCGuildManager instance
	{
		get{
			
			if( null == _instance )
			{
				
			}
			
			return _instance;
		}	
	}
	/// <summary>
	/// Only the first instance stores itself and subscribes to sceneLoaded. A later instance
	/// returns early and leaves _instance unchanged.
	/// </summary>
	void Awake()
	{

		if(null!= _instance)
		{
			return;
		}
		
		_instance = this;
		
		SceneManager.sceneLoaded += _OnSceneLoaded;
	}

	void Start()
	{
		// Replies reach snsReceived only after this registration. Until the matching reply
		// arrives, isLocked stays set and the gated request methods do nothing.
		WorseAgent.AddListener(this, snsReceived);
	}
	
    void OnDestroy()
    {
		// Removes the listener only while WorseAgent still exists, then drops the sceneLoaded
		// handler added in Awake.
		if( WorseAgent.IsCreated)
			WorseAgent.RemoveListener(this);
		SceneManager.sceneLoaded -= _OnSceneLoaded;
    }

	void _OnSceneLoaded(Scene s, LoadSceneMode m)
	{
		// Returning to Login clears the lock, so a request whose reply never came cannot block
		// later requests. It also drops callbacks that may still point at UI from the previous
		// session.
		if (s.name == "Login")
		{
			isLocked = false;
			guildOperateCompleteDelegate = null;
			EvtGetTopUnionsAwardsDetail.OnGameReset();
			EmpireTaskExtraData.Clear();
		}
	}

	// 获取帝国排行榜（对象，顺序，最大项数）
	public void GetGuildList()
	{
		// All request methods here except the ReadMail family follow this pattern. A call made
		// while another request is outstanding is ignored, with no queue and no error, and only
		// snsReceived clears the lock again.
		if(!isLocked)
		{
			EvtGetTopUnions evt = new EvtGetTopUnions();
			
			evt.setData( 0, MAX_NUM);

			WorseAgent.PushMessage(evt);
			
			isLocked = true;
		}
	}
	
	// 获取帝国活跃值排行榜（对象，顺序，最大项数）
	public void GetActieveList()
	{
		if(!isLocked)
		{
			EvtLBGetTopActive evt = new EvtLBGetTopActive();
			
			isLocked = true;
		}
	}
	
	// 获取玩家等级排行榜（对象，最大项数）
	public void GetPlayerList()
	{
		if(!isLocked)
		{
			EvtLBGetTop evt = new EvtLBGetTop();
			
			evt.setData( MAX_NUM);

			WorseAgent.PushMessage(evt);
			
			isLocked = true;
		}
	}

	public void GetChallengeList()
	{
		if (!isLocked)
		{
			EvtLBGetChallenge evt = new EvtLBGetChallenge();
			evt.setData();

			WorseAgent.PushMessage(evt);
			isLocked = true;
		}
	}

	/// <summary>
	/// isSingle is forwarded unchanged to the event. The reply is reported as GetChallengeLog in
	/// either case.
	/// </summary>
	public void GetChallengeLogList(bool isSingle)
	{
		if (!isLocked)
		{
			EvtLBGetChallengeLog evt = new EvtLBGetChallengeLog();
			evt.setData(isSingle);

			WorseAgent.PushMessage(evt);
			isLocked = true;
		}
	}
	
    // 获取可以加入的帝国列表（对象，最大项数）
	public void GetCanJoinGuildList()
	{
		if(!isLocked)
		{
			EvtGetRandomUnions evt = new EvtGetRandomUnions();
			
			evt.setData( MAX_NUM);

			WorseAgent.PushMessage(evt);
			
			isLocked = true;
		}
	}
	
	// 要求创建帝国（名字，描述，旗帜，加入资格）返回成功/失败。如果成功，更新本地数据，调用该函数时本地数据应该无帝国信息
	public void CreateGuild( string GuildName, string Description, int BannerId, int RequirementId)
	{
		// Both success and failure arrive in the EvtCreateUnion branch of snsReceived. On failure
		// the player sees a tip only while the rejoin cooldown is still running.
		if(!isLocked)
		{
			EvtCreateUnion evt = new EvtCreateUnion();
			
			evt.setData( GuildName, Description, BannerId, RequirementId);

			WorseAgent.PushMessage(evt);
			
			isLocked = true;
		}
	}
	
	// 要求离开当前帝国，成功则更新本地，该函数应该本地有帝国信息
	public void LeaveGuild()
	{
		if(!isLocked)
		{
			// Quit, join, kick and member-list requests all use EvtUnionOpEvent, and snsReceived
			// tells them apart by ActType.
			EvtUnionOpEvent evt = new EvtUnionOpEvent();
			
			evt.setDataQuit();

			WorseAgent.PushMessage(evt);
			
			isLocked = true;
		}
	}
	
	// 要求加入指定的帝国（帝国唯一ID）成功则更新本地
	public void JoinGuild( string GuildID)
	{
		if(!isLocked)
		{
			EvtUnionOpEvent evt = new EvtUnionOpEvent();
			
			evt.setDataAdd( GuildID);

			WorseAgent.PushMessage(evt);
			
			isLocked = true;
		}
	}
	
	// 踢出指定帝国成员，该函数应该本地有帝国信息并且玩家有TRPAUTH_KICK权限
	public void KickMember( string UID)
	{
		if(!isLocked)
		{
			EvtUnionOpEvent evt = new EvtUnionOpEvent();
			
			evt.setDataKick( UID);

			WorseAgent.PushMessage(evt);
			
			isLocked = true;
		}
	}
		
	// 获取帝国成员列表（帝国唯一ID）
	public void GetGuildMembers(string guildID)
	{
		if(!isLocked)
		{
			EvtUnionOpEvent evt = new EvtUnionOpEvent();
			
			evt.setDataGetNumbers( guildID);

			WorseAgent.PushMessage(evt);
			
			isLocked = true;
		}
	}
	
	// 通过名称搜索帝国列表（帝国名称，最大项数）
	public void SearchGuild( string name, int limit)
	{
		if(!isLocked)
		{
			EvtGetUnionWithName evt = new EvtGetUnionWithName();
			
			// Unlike the other list requests, the result limit here comes from the caller.
			evt.setData( name, limit);

			WorseAgent.PushMessage(evt);
			
			isLocked = true;
		}
	}
	
	// 更改成员职位信息（成员唯一ID，目标职位ID）
	public void UpdateMemberJob(string uid, int job)
	{
		if(!isLocked)
		{
			EvtUpdateMemberResponsibility evt = new EvtUpdateMemberResponsibility();
			
			evt.setData(uid, job);
			
			WorseAgent.PushMessage(evt);
			
			isLocked = true;
		}
	}
	
	// 职位上任（帝国唯一ID）0(通知后台)
	public void ImpeachMemberJob(string targetUid)
	{
		// A successful reply is reported as GuildOperate.UpdateMemberJob, the same value
		// UpdateMemberJob's own reply uses, so callbacks cannot tell the two apart.
		if(!isLocked)
		{
			EvtImpeachMemberResponsibility evt = new EvtImpeachMemberResponsibility();
			
			evt.setData(targetUid);
			
			WorseAgent.PushMessage(evt);
			
			isLocked = true;
		}
	}
	
	// 帝国信息修改（帝国描述，加入资格ID，旗帜ID）—BannerId
	public void SetGuildInfo(string description, int requirementId,int bannerId)
	{
		if(!isLocked)
		{
			// The reply triggers UpdateGuildInfo and then rebuilds the castle badge from the
			// player's stored BannerId and GuildName.
			EvtUpdateUnionData evt = new EvtUpdateUnionData();
			
			evt.setData(description, requirementId, bannerId);
			
			WorseAgent.PushMessage(evt);
			
			isLocked = true;
		}
	}
	
	// 邀请列表（最大项数）玩家等级排行榜（对象，最大项数）
	public void GetInvitePlayerList(int limit)
	{
		if(!isLocked)
		{
			EvtGetRandomPlayers evt = new EvtGetRandomPlayers();
			
			evt.setData(MAX_NUM);
			
			WorseAgent.PushMessage(evt);
			
			isLocked = true;
		}
	}
	
	//邀请玩家（目标ID）
	public void InvitePlayer(string targetID)
	{
		if(!isLocked)
		{
			// The outcome is shown only as a tip, chosen in snsReceived from getData and
			// CodeError. No GuildOperate callback fires for invites.
			EvtSendUnionMail evt = new EvtSendUnionMail();
			
			evt.setData(targetID);
			
			WorseAgent.PushMessage(evt);
			
			isLocked = true;
		}
	}
	
	// 忽略该邀请（唯一ID）、阅读邮件接收礼包（邮件唯一ID）
	public void ReadGiftMail( string mailID)
	{
		// Not gated by isLocked, so it can run while another request is outstanding. The local
		// mail copy is removed only when the EvtReadMail reply succeeds.
		ReadMail(mailID);
	}
	
	// 阅读邮件（邮件唯一ID）
	void ReadMail( string mailID)
	{
		EvtReadMail evt = new EvtReadMail();
		evt.setData(mailID);
		WorseAgent.PushMessage(evt);
	}
	
	void ReadMail( List<string> mailIDList)
	{
		// The batch form sends every ID in one event instead of one request per mail.
		EvtReadMail evt = new EvtReadMail();
		evt.setData(mailIDList);
		WorseAgent.PushMessage(evt);
	}
	

	public void RemoveAllInviteUnionMail()
	{
		// IDs are collected first, so removal from mails happens only after the scan over that
		// collection has finished.
		List<string> mailIDList = new List<string>();
		
		// Only mails of the Invite subtype are selected; every other kind of mail stays.
		foreach ( EFMailData mail in XCPlayerManager.instance.mails)
		{
			if ( mail is EFMailData.Invite)
			{
				mailIDList.Add( mail.MailId);
			}
		}
		
		for ( int i = 0; i < mailIDList.Count; i++)
		{
			RemoveMailInList( mailIDList[i]);
		}
		
		// read all invite mail
		if ( mailIDList.Count > 0)
		{
			// The server call is skipped when there were no invites, but the invite cards are
			// still cleared from the UI.
			ReadMail(mailIDList);
		}
		
		EmpireAndRankUI.instance.RemoveInviteCards();
	}
	
	public void RemoveSingleMail( string mailID)
	{
		// The local entry is dropped before the server confirms the read, so the inbox updates at
		// once. The EvtReadMail reply later tries the same removal, which does nothing if the
		// entry is already gone.
		RemoveMailInList( mailID);
		
		// read
		ReadMail(mailID);

		EmpireAndRankUI.instance.RemoveInboxCard(mailID);
	}
	
	void RemoveMailInList( string mailID)
	{
		EFMailData targetMail = null;
		
		// Removes only the first mail with a matching ID, and a missing ID leaves the list
		// unchanged. The break ends the enumeration before Remove changes the list.
		foreach ( EFMailData mail in XCPlayerManager.instance.mails)
		{
			if ( mail.MailId == mailID)
			{
				targetMail = mail;
				break;
			}
		}
		
		if( null != targetMail)
		{
			XCPlayerManager.instance.mails.Remove(targetMail);
		}
	}
	
	/// <summary>
	/// A single lock shared by all gated requests. It is true from the moment a request is pushed
	/// until the matching reply branch clears it. EvtReadMail and award-detail replies leave it as
	/// it is.
	/// </summary>
	bool isLocked = false;
	
	/// <summary>
	/// Dispatches on the runtime type of the reply, with one branch per event kind. Every path
	/// returns true.
	/// </summary>
	public bool snsReceived(WWWObject evt)
	{
		// 创建帝国
		if (evt is EvtCreateUnion)
		{
			EvtCreateUnion evtCreateGuild = evt as EvtCreateUnion;
			isLocked = false;
			
			if( !evtCreateGuild.getData())
			{
				// 创建帝国失败 检查是否帝国CD 中
				int remainCD = GameSettingAssets.Instance.m_JoinEmpireInterval - (int)(EFGlobal.ServerTimeStamp-XCPlayerManager.instance.Player.GuildInfo.LeftTime);
				
				// remainCD is the cooldown interval minus the time since LeftTime. For example, an
				// interval of 100 with 30 elapsed gives 70, so the wait tip appears. At 0 or
				// below, a failed create shows nothing.
				if( remainCD > 0)
				{
					EFGlobal.instance.popupTips.PushTipDefault( string.Format(L.MSG_JOINEMPIREWAIT, EFUtility.ConvertToString( remainCD)));
				}
				
				return true;
			}
			
			// success responed then update info;
			SetGuildInfo(XCPlayerManager.instance.Player, evtCreateGuild.GetReveivedData());
			// Local GuildInfo is filled before the callback fires, so handlers already see the new
			// guild. The castle joins last.
			EmpireTaskExtraData.Instance.OnJoinEmpire();
			
			if(null!=guildOperateCompleteDelegate)
			{
				guildOperateCompleteDelegate(GuildOperate.CreateGuild);
			}
			
			EFCamera.instance.buildSceneManager.empireCastle.Join();
		}

		// 获取帝国排行榜
		else if (evt is EvtGetTopUnions)
		{
			EvtGetTopUnions evtGetTopGuilds = evt as EvtGetTopUnions;
			isLocked = false;

			evtGetTopGuilds.getData();
			
			if(null!=guildOperateCompleteDelegate)
			{
				guildOperateCompleteDelegate(GuildOperate.GetGuildList);
			}
		}
		
		// 获取活跃值排行榜
		else if (evt is EvtLBGetTopActive)
		{
			EvtLBGetTopActive evtGetTopAcvtive = evt as EvtLBGetTopActive;
			isLocked = false;
			
			if(null!=guildOperateCompleteDelegate)
			{
				guildOperateCompleteDelegate(GuildOperate.GetActieveList);
			}
		}
		
		// 获取玩家排行榜
		else if (evt is EvtLBGetTop)
		{
			EvtLBGetTop evtGetTopPlayer = evt as EvtLBGetTop;
			isLocked = false;

			evtGetTopPlayer.getData();

			if(null!=guildOperateCompleteDelegate)
			{
				guildOperateCompleteDelegate(GuildOperate.GetPlayerList);
			}
		}
		else if (evt is EvtLBGetChallenge)
		{
			EvtLBGetChallenge rsp = evt as EvtLBGetChallenge;
			isLocked = false;

			rsp.getData();

			if (guildOperateCompleteDelegate != null)
			{
				guildOperateCompleteDelegate(GuildOperate.GetChallengeList);
			}
		}
		else if (evt is EvtLBGetChallengeLog)
		{
			EvtLBGetChallengeLog rsp = evt as EvtLBGetChallengeLog;
			isLocked = false;

			rsp.getData();

			if (guildOperateCompleteDelegate != null)
			{
				guildOperateCompleteDelegate(GuildOperate.GetChallengeLog);
			}
		}
		// 搜索指定名字的帝国列表
		else if (evt is EvtGetUnionWithName)
		{
			EvtGetUnionWithName evtSearchGuild = evt as EvtGetUnionWithName;
			
			evtSearchGuild.getData();
			
			isLocked = false;
			
			if(null!=guildOperateCompleteDelegate)
			{
				guildOperateCompleteDelegate(GuildOperate.SearchGuild);
			}			
		}
		
		// 获取可以加入的帝国列表
		else if (evt is EvtGetRandomUnions)
		{
			EvtGetRandomUnions evtCanJoinGuilds = evt as EvtGetRandomUnions;
			
			evtCanJoinGuilds.getData();
			
			isLocked = false;
			
			if(null!=guildOperateCompleteDelegate)
			{
				guildOperateCompleteDelegate(GuildOperate.GetCanJoinGuildList);
			}
		}
		
		// 响应更新成员职位
		else if (evt is EvtUpdateMemberResponsibility)
		{
			EvtUpdateMemberResponsibility evtUpdateMemberJob = evt as EvtUpdateMemberResponsibility;
			
			evtUpdateMemberJob.getData();
			
			isLocked = false;

			if(null!=guildOperateCompleteDelegate)
			{
				guildOperateCompleteDelegate(GuildOperate.UpdateMemberJob);
			}
		}
		
		// 准备上任成功
		else if (evt is EvtImpeachMemberResponsibility)
		{
			EvtImpeachMemberResponsibility evtPrepareMemberJob = evt as EvtImpeachMemberResponsibility;
			
			evtPrepareMemberJob.getData();
			
			isLocked = false;
			
			if(null!=guildOperateCompleteDelegate)
			{
				guildOperateCompleteDelegate(GuildOperate.UpdateMemberJob);
			}
		}
				
		// 修改帝国描述响应
		else if (evt is EvtUpdateUnionData)
		{
			EvtUpdateUnionData evtSetGuildInfo = evt as EvtUpdateUnionData;
			
			evtSetGuildInfo.getData();
			
			isLocked = false;
			
			// Marks the chat guild status; the badge below is refreshed after listeners are
			// notified.
			UpdateGuildInfo();
			
			if(null!=guildOperateCompleteDelegate)
			{
				guildOperateCompleteDelegate(GuildOperate.SetGuildInfo);
			}
			
			// 更新帝国旗帜
			GuildInfoData guildInfo = XCPlayerManager.instance.Player.GuildInfo;
			// The badge is rebuilt from locally stored GuildInfo, so it shows whatever BannerId
			// and GuildName that data holds once getData has run.
			EFCamera.instance.buildSceneManager.empireCastle.UpdateEmpireBadge( guildInfo.BannerId.ToString() , guildInfo.GuildName);
		}
		
		// 获取邀请列表
		else if (evt is EvtGetRandomPlayers)
		{
			isLocked = false;
			
			EvtGetRandomPlayers evtGetInvitePlayerList = evt as EvtGetRandomPlayers;
			
			evtGetInvitePlayerList.getData();
			
			if(null!=guildOperateCompleteDelegate)
			{
				guildOperateCompleteDelegate(GuildOperate.GetInvitePlayerList);
			}
		}

		// 发送邀请
		else if (evt is EvtSendUnionMail)
		{
			isLocked = false;
			
			EvtSendUnionMail evtInvitePlayer = evt as EvtSendUnionMail;

			// getData reports success. On failure, CodeError 0, 1 and 2 each map to their own
			// localized tip, and any other code shows nothing.
			if(evtInvitePlayer.getData())
			{
				EFGlobal.instance.popupTips.PushTip(L.GetString("SCM_SENDINVTESUCCESS"), Color.green);
			}
			else
			{
				switch(evtInvitePlayer.CodeError)
				{
				case(0):
				{
					EFGlobal.instance.popupTips.PushTip(L.GetString("CT_NoGuild"));
					break;
				}
					
				case(1):
				{
					EFGlobal.instance.popupTips.PushTip(L.GetString("CT_HadJoinGuild"));
					break;
				}
					
				case(2):
				{
					EFGlobal.instance.popupTips.PushTip(L.GetString("SCM_SENDINVTEFAIL"));
					break;
				}
				}
			}
		}
		
		// 对帝国进行操作 get get_number kick quit add
		else if(evt is EvtUnionOpEvent)
		{
			isLocked = false;

			EvtUnionOpEvent evtUpdateGuild = evt as EvtUnionOpEvent;
			// The success path branches on ActType. A successful Get or Kick only notifies
			// listeners and leaves local guild data untouched here.
			if ( evtUpdateGuild.getData())
			{
				if ( evtUpdateGuild.ActType == UnionActType.Add)
				{
					SetGuildInfo( XCPlayerManager.instance.Player, evtUpdateGuild.GetReveivedData());
					EmpireTaskExtraData.Instance.OnJoinEmpire();
					// After a join, every invite mail is removed locally and marked read on the
					// server.
					RemoveAllInviteUnionMail();
					
					if(null!=guildOperateCompleteDelegate)
					{
						guildOperateCompleteDelegate(GuildOperate.JoinGuild);
					}
					
					EFCamera.instance.buildSceneManager.empireCastle.Join();
				}
				else if (evtUpdateGuild.ActType == UnionActType.Get)
				{
					// 获取成员列表
					if(null!=guildOperateCompleteDelegate)
					{
						guildOperateCompleteDelegate(GuildOperate.GetGuildMemberList);
					}
				}
				else if (evtUpdateGuild.ActType == UnionActType.Kick)
				{
					// 踢出成员
					if(null!=guildOperateCompleteDelegate)
					{
						guildOperateCompleteDelegate(GuildOperate.KickNumber);
					}
				}
				else if (evtUpdateGuild.ActType == UnionActType.Quit)
				{
					//clear local guild data
					ClearGuildInfo(XCPlayerManager.instance.Player);
					// Stamping LeftTime with server time starts the cooldown that later create or
					// join failures measure remainCD against.
					XCPlayerManager.instance.Player.GuildInfo.LeftTime = EFGlobal.ServerTimeStamp;
					
					if(null!=guildOperateCompleteDelegate)
					{
						guildOperateCompleteDelegate(GuildOperate.LeaveGuild);
					}
					
					EFCamera.instance.buildSceneManager.empireCastle.Leave();
				}
			}
			else
			{
				// Only a failed Add gets feedback: the wait tip while the cooldown runs, otherwise
				// the generic join-failure tip. Failed Get, Kick and Quit show nothing.
				UnionActType type = evtUpdateGuild.ActType;
				
				switch (type)
				{
				case(UnionActType.Add):
				{
					int remainCD = GameSettingAssets.Instance.m_JoinEmpireInterval - (int)(EFGlobal.ServerTimeStamp-XCPlayerManager.instance.Player.GuildInfo.LeftTime);
					
					if( remainCD > 0)
					{
						EFGlobal.instance.popupTips.PushTipDefault( string.Format(L.MSG_JOINEMPIREWAIT, EFUtility.ConvertToString( remainCD)));
					}
					else
					{
						EFGlobal.instance.popupTips.PushTipDefault(L.MSG_JOINUNIONFAILURE);
					}
					
					break;
				}
				}
			}
		}

		// 删除指定邮件 “邮件ID”
		else if (evt is EvtReadMail)
		{
			EvtReadMail evtRemoveMail = evt as EvtReadMail;
			
			// The gift mail is looked up before RemoveMailInList, because its gift data can no
			// longer be found once it is removed. A mail that is not SystemGift makes the as-cast
			// give null and skips the resource update.
			if( evtRemoveMail.getData())
			{
				EFMailData.SystemGift targetGiftMail = null;

				foreach ( EFMailData mail in XCPlayerManager.instance.mails)
				{
					if ( mail.MailId == evtRemoveMail.MailID)
					{
						targetGiftMail = mail as EFMailData.SystemGift;
						break;
					}
				}

				// 去除本地的缓存
				RemoveMailInList( evtRemoveMail.MailID);
				EmpireAndRankUI.instance.RemoveInboxCard( evtRemoveMail.MailID);

				if ( null != targetGiftMail)
				{
					if ( null != targetGiftMail.GiftId)
					{
						// refresh local count
						for ( int i = 0; i != targetGiftMail.GiftId.Length; i++)
						{
							// Gold and food counts are applied locally, index by index from
							// GiftCount. Diamond and any other IDs change nothing here.
							switch ( targetGiftMail.GiftId[i])
							{
							case EFObjectID.GID_DIAMOND:
							    break;
							case EFObjectID.GID_GOLD:
								{
									EFCamera.instance.buildSceneManager.ChangeResource( Resource.RESOURCE_Gold, ( int)targetGiftMail.GiftCount[i], 11, true);
									break;
								}
							case EFObjectID.GID_FOOD:
								{
									EFCamera.instance.buildSceneManager.ChangeResource( Resource.RESOURCE_Food, ( int)targetGiftMail.GiftCount[i], 11, true);
									break;
								}
								
							}
						}
						
						EFGameManager.instance.BindAllSendData(false);
					}
				}
			}
		}

		// 获取帝国排行奖励详情
		else if (evt is EvtGetTopUnionsAwardsDetail)
		{
			// This branch only notifies listeners; it reads no data and does not clear isLocked.
			if(null!=guildOperateCompleteDelegate)
			{
				guildOperateCompleteDelegate(GuildOperate.GetTopEmpiresAwardsDetail);
			}
		}
		
		return true;
	}
	
	
	
	/// <summary>
	/// Only sets the chat manager's guild status to true, and does nothing when no chat manager
	/// exists.
	/// </summary>
	public void UpdateGuildInfo()
	{
		if( null != XCChatManager.instance)
		{
			XCChatManager.instance.SetGuildStatus(true);
		}
	}
	
	/// <summary>
	/// Copies a server guild hashtable into ptrPlayerData.GuildInfo. Hashtable returns null for a
	/// missing key, so absent numeric fields become 0 through Convert and absent strings become
	/// null; only level defaults to 1. The tech and shop lists are replaced only when their keys
	/// are present.
	/// </summary>
	public void SetGuildInfo(PlayerData ptrPlayerData, Hashtable data)
	{
		GuildInfoData guildInfo = ptrPlayerData.GuildInfo;
		
		guildInfo.GuildID   = (string)data["union_id"];
		
		guildInfo.HasGuild  = true;
		
		guildInfo.GuildName = (string)data["name"];
		
		guildInfo.Job       = System.Convert.ToInt32( data["role_grade"]);
		
		guildInfo.BannerId  = System.Convert.ToInt32(data["flag"]);
		
		guildInfo.RequirementId = System.Convert.ToInt32(data["restriction"]);
				
		object obLevel = data["level"];
		guildInfo.Level = (obLevel==null) ? 1 : System.Convert.ToInt32( obLevel);
		
		guildInfo.JoinTime = System.Convert.ToInt64( data["add_ts"]);

		// set tech data
		if ( data.ContainsKey("skill"))
		{
			guildInfo.TeckData.Clear();
			
			ArrayList ele = data["skill"] as ArrayList;
			
			// Each skill entry is a two-element list, [0] tech type and [1] level. For example,
			// [3, 2] adds type 3 at level 2.
			foreach ( object obTeckData in ele)
			{
				ArrayList targetSection = obTeckData as ArrayList;
				
				EmpireTeckServerData newTeckInfo = new EmpireTeckServerData();
				
				newTeckInfo.teckType  = (EmpireTeckType) System.Convert.ToInt32( targetSection[0]);
				newTeckInfo.teckLevel = (CWorseInt) System.Convert.ToInt32( targetSection[1]);
				
				guildInfo.TeckData.Add(newTeckInfo);
			}
		}
		
		// 捐赠
		if(data.ContainsKey("contribute"))
		{
			guildInfo.myDonate = (CWorseInt)System.Convert.ToInt32( data["contribute"]);
			
		}
		else
		{
			guildInfo.myDonate = (CWorseInt)0;
		}
		
		// 银行
		if(data.ContainsKey("contributes"))
		{
			guildInfo.empireDonate = (CWorseInt)System.Convert.ToInt32( data["contributes"]);
			
		}
		else
		{
			guildInfo.empireDonate = (CWorseInt)0;
		}
		
		// 捐献时间 
		if( data.ContainsKey("last_contribute_ts"))
		{
			// A missing last_contribute_ts keeps the previous value, whereas both donation totals
			// above reset to 0 when absent.
			guildInfo.last_donate_time = System.Convert.ToInt32( data["last_contribute_ts"]);
		}
		
		// shop
		if ( data.ContainsKey("shop"))
		{
			guildInfo.ShopData.Clear();
			
			ArrayList ele = data["shop"] as ArrayList;
			
			foreach ( object obTeckData in ele)
			{
				// Shop entries use the same two-element layout as skills: [0] object ID, [1]
				// count.
				ArrayList targetSection = obTeckData as ArrayList;
				
				EmpireShopServerData newShopInfo = new EmpireShopServerData();
				
				newShopInfo.shopID  = ( EFObjectID) System.Convert.ToInt32( targetSection[0]);
				newShopInfo.number = (CWorseInt) System.Convert.ToInt32( targetSection[1]);
				
				guildInfo.ShopData.Add(newShopInfo);
			}
		}
		
		// 当前数据是自己较新数据，更新聊天UI的联盟信息
		if ( ptrPlayerData.GUID == XCPlayerManager.instance.Player.GUID)
		{
			// CheckChatUIStatus and JoinChatGuild both need BrareVioManager.instance. The chat
			// text fields are set only if XCChatManager exists.
			CheckChatUIStatus();
			
			if ( null != XCChatManager.instance)
			{
				XCChatManager.instance.m_UnionName.text = guildInfo.GuildName;
				XCChatManager.instance.m_UnionLevel.text = guildInfo.Level.ToString();
			}

			if( null != BrareVioManager.instance)
			{
				EFGlobal.instance.JoinChatGuild();
			}
		}
	}
	
	/// <summary>
	/// Resets only GuildID, HasGuild and the tech and shop lists; the other GuildInfo fields keep
	/// their values. LeftTime is stamped by the Quit branch of snsReceived, not here.
	/// </summary>
	public void ClearGuildInfo(PlayerData ptrPlayerData)
	{
		GuildInfoData guildInfo = ptrPlayerData.GuildInfo;
		
		guildInfo.GuildID = string.Empty;
		
		guildInfo.HasGuild = false;
		
		guildInfo.TeckData.Clear();
		
		guildInfo.ShopData.Clear();

		if( null != BrareVioManager.instance)
		{
			// switch get background ui if it is showing
			EmpireAndRankUI empireRankUI = EmpireAndRankUI.instance;
			
			if ( null != empireRankUI)
			{
				// Closes the empire window only while it is open or opening on a page about the
				// player's own guild. DontRequireReceiver means no error is raised if OnCloseClick
				// is absent.
				switch(empireRankUI.UIState)
				{
				case( CocUIBase.State.Opened):
				case( CocUIBase.State.Opening):
				{
					switch( empireRankUI.CurrentPage)
					{
					case( EmpireAndRankUI.Page.MyEmpire):
					case( EmpireAndRankUI.Page.EditEmpire):
					case( EmpireAndRankUI.Page.BannerSelection):
					    empireRankUI.SendMessage( "OnCloseClick", SendMessageOptions.DontRequireReceiver);
					    break;
					}
					break;
				}
				}
			}
		}

		// 当前数据是自己较新数据，更新聊天UI的联盟信息
		if ( ptrPlayerData.GUID == XCPlayerManager.instance.Player.GUID)
		{
			if ( null != XCChatManager.instance)
			{
				XCChatManager.instance.ClearMessage();
				CheckChatUIStatus();
			}
			
			// For the local player, empire task data is dropped and syncing is turned off.
			EmpireTaskExtraData.Instance.m_TaskData = null;
			EmpireTaskExtraData.IsNeedSync = false;
		}
	}
	
	/// <summary>
	/// Forwards to BrareVioManager when it exists and does nothing otherwise. SetGuildInfo and
	/// ClearGuildInfo call it.
	/// </summary>
	void CheckChatUIStatus()
	{
		if ( null == BrareVioManager.instance)
		{
			return;
		}
		
		BrareVioManager.instance.CheckChatUIStatus();
	}
	
	/// <summary>
	/// Backing field for instance, set only by the first Awake.
	/// </summary>
	private static XCGuildManager _instance = null;
}
