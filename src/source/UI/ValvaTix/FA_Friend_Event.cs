/*
 * Friend-list network requests whose responses turn server hashtables into FriendRequest records
 * and store them in the shared FriendData held by XCPlayerManager, then tell FriendListUI or show
 * a popup tip. EvtFriendGetList either answers a caller with cached friend IDs or fetches data,
 * and in the full mode it creates or refills FriendData. EvtFriendGetRequests fills the request
 * list only when that FriendData already exists, so a full friend-list fetch must come first. Both
 * lists are sorted by achievement points, highest first.
 */
using UnityEngine;
using System;
using CustomAttributes;
using System.Collections;
using System.Collections.Generic;
using COCLocalization;

namespace ValvaTix
{
class EvtFriendGetList : CommonWWWEvent
{
    /// <summary>
    /// Stored only when a caller wants IDs and no FriendData is cached. In the response, a non-null
    /// value selects the compact "invite" string parse instead of a full rebuild.
    /// </summary>
    Action<string[]> _callback;

    public EvtFriendGetList(Action<string[]> callback = null): base("invite.getFriends", 0)
    {
        // With cached data, the callback runs right away and the constructor returns before
        // PushMessage, so no request is sent.
        if(callback != null)
        {
            FriendData fd = XCPlayerManager.instance.FriendData;
            if(fd != null)
            {
                callback(ConvertFriends(fd.Friends));
                return;
            }
            AddData("vo", 1);
            _callback = callback;
        }
        // Without a callback, the request goes out without "vo", and the response rebuilds
        // FriendData.
        WorseAgent.PushMessage(this);
    }

    static string[] ConvertFriends(List<FriendRequest> friends)
    {
        int count = friends.Count;
        string[] a = new string[count];
        for(int i = 0; i < count; ++i)
        {
            a[i] = friends[i].Id;
        }
        return a;
    }

    /// <summary>
    /// Parses "prefix#id:x|id:y" and keeps the part before ':' of each entry. For example,
    /// "ab#7:1|9:2|bad" yields ["7","9"], and "bad" is skipped because it has no ':'. A '#' at
    /// index 0 or no '#' at all yields nothing.
    /// </summary>
    static void DecodeFriends(Action<string[]> cb, string data)
    {
        List<string> strIds = new List<string>();
        if(data != string.Empty)
        {
            int pos;
            if((pos = data.IndexOf('#')) > 0)
            {
                string[] friends = data.Substring(pos + 1).Split('|');

                for(int i = 0; i < friends.Length; i++)
                {
                    string[] friend = friends[i].Split(':');
                    if(friend.Length == 2)
                    {
                        strIds.Add(friend[0]);
                    }
                }
            }
        }
        // The callback receives null, not an empty array, when no ID was found.
        cb(strIds.Count > 0 ? strIds.ToArray() : null);
    }

    /// <summary>
    /// Existing lists are cleared and refilled in place, so anyone holding the list references sees
    /// the new contents. Requests are only emptied here, with room reserved for reqc entries;
    /// EvtFriendGetRequests fills them.
    /// </summary>
    static void DecodeFriends(string inviteCode, ArrayList friends, int requestCount)
    {
        XCPlayerManager manager = XCPlayerManager.instance;

        FriendData fd = manager.FriendData;
        List<FriendRequest> friendList;
        List<FriendRequest> requestList;
        if(fd == null)
        {
            friendList = new List<FriendRequest>();
            requestList = new List<FriendRequest>();
            var newFd = new FriendData{Friends = friendList, Requests = requestList};
            fd = newFd;
            manager.FriendData = newFd;
        }
        else
        {
            friendList = fd.Friends;
            requestList = fd.Requests;
            friendList.Clear();
            requestList.Clear();
        }
        fd.InviteCode = inviteCode;
        foreach(Hashtable friend in friends)
        {
            friendList.Add(DecodeFriend(friend));
        }
        friendList.Sort();
        // Capacity may not drop below Count, and this holds because the list was just cleared.
        requestList.Capacity = requestCount;

        FriendListUI.GotFriends(fd);

        // Seconds since startup, recorded after the UI has been notified.
        fd.GetListTime = Time.realtimeSinceStartup;
    }
	
	/// <summary>
	/// A missing "head" becomes avatar 3001. The union banner and name are read only when union_id
	/// is non-empty.
	/// </summary>
	internal static FriendRequest DecodeFriend(Hashtable data)
    {
        FriendRequest friend = new FriendRequest{
            Id = GetString(data["uid"]),
            Avatar = (EFObjectID) GetIntegerOrDefault(data, "head", 3001),
            Exp = GetInteger(data["exp"]),
            Name = GetString(data["nickname"]),
            UnionId = GetString(data["union_id"]),
			Point = GetInteger(data["achieve_point"]),
        };
		if(friend.UnionId != string.Empty)
		{
			friend.UnionBanner = GetInteger(data["flag"]);
			friend.UnionName = GetString(data["union_name"]);
		}
        if(data.ContainsKey("status"))
        {
            // A status of 1 gives Time -1. Any other status uses left_ts, or 0 when that is
            // absent. Entries without a status use "time" instead.
            friend.Time = GetInteger(data["status"]) == 1 ? -1 : GetIntegerOrDefault(data, "left_ts", 0);
        }
        else
        {
            friend.Time = GetInteger(data["time"]);
        }
        return friend;
    }

    protected override void response(int code)
    {
        ProcessingMask.Hide();
        // On failure, the callback is never invoked and FriendData stays untouched.
        if(code != 0)
        {
            return;
        }

        XCPlayerManager.instance.Player.InitTryOption(GetInteger("fmt"));
        if(_callback != null)
        {
            DecodeFriends(_callback, GetString("invite"));
            // Cleared so that the callback fires only once.
            _callback = null;
        }
        else
        {
            DecodeFriends(GetString("invite_code"), GetArrayList("friends"), GetInteger("reqc"));
        }
    }
}

class EvtFriendGetRequests : CommonWWWEvent
{
    public EvtFriendGetRequests(): base("invite.getRequests")
    {
        ProcessingMask.Show(null);
    }

    protected override void response(int code)
    {
        ProcessingMask.Hide();
        FriendData fd = XCPlayerManager.instance.FriendData;
        // If no friend list has been fetched yet, the response is dropped.
        if(fd == null) { return; }

        List<FriendRequest> filanl = fd.Requests;
        ArrayList names= GetArrayList("requests");
        filanl.Clear();
        filanl.Capacity = names.Count;
        foreach(Hashtable name in names)
        {
            filanl.Add(EvtFriendGetList.DecodeFriend(name));
        }
        filanl.Sort();
        FriendListUI.GotRequests();
    }
}

class EvtFriendRequest : CommonWWWEvent
{
    public EvtFriendRequest(string code) : base("invite.addFriend")
    {
        AddData("invite_code", code);
    }
    protected override void response(int code)
    {
        switch (code)
        {
        case 0:
            PopupTips.Push(L.OM_INVREQ_SENT, Color.green);
            break;
        case -3:
            PopupTips.Push(L.OM_INVI_MAXI, Color.red);
            break;
        case -6:
            PopupTips.Push(L.OM_INVI_NSameServer, Color.red);
            break;
        case -7:
            PopupTips.Push(L.OM_INVI_MAXR, Color.red);
            break;
        default:
            // Unmapped codes are shown negated; for example, -5 is shown as 5.
            PopupTips.Push(string.Format(L.OM_INVI_REQF, -code), Color.red);
            break;
        }
    }
}

class EvtFriendDelete : CommonWWWEvent
{
    readonly FriendRequest _data;

    public EvtFriendDelete(FriendRequest data) : base("invite.removeFriend")
    {
        AddData("friend_uid", data.Id);
        _data = data;
        ProcessingMask.Show(null);
    }

    protected override void response(int code)
    {
        ProcessingMask.Hide();
        switch(code)
        {
            case 0:
                FriendListUI.DeleteFriend(_data);
                PopupTips.Push(L.OM_DeleteFriendSuc, Color.green);
                break;
            default:
                PopupTips.Push(L.OM_DeleteFriendFail, Color.red);
                break;
        }
    }
}

class EvtFriendRequestOp : CommonWWWEvent
{
    readonly FriendRequest _data;
    readonly bool _accept;

    public EvtFriendRequestOp(FriendRequest data, bool accept) : base("invite.requestOp")
    {
        AddData("uid", data.Id);
        // Accept is sent as 1 and reject as 2.
        AddData("accept", accept ? 1 : 2);
        _data = data;
        _accept = accept;

        ProcessingMask.Show(null);
    }

    protected override void response(int code)
    {
        ProcessingMask.Hide();

        switch(code)
        {
            case 0:
                FriendListUI.FriendRequestOp(_data, _accept);
                // Success is the only path that passes the caller's actual choice.
                return;
            case -1:
                break;
            case -7:
                PopupTips.Push(L.OM_INVI_MAXI, Color.red);
                break;
            case -8:
                PopupTips.Push(L.OM_INVI_MAXF, Color.red);
                break;
            default:
                PopupTips.Push(string.Format(L.OM_INVI_ACCF, -code), Color.red);
                break;
        }
        // Every failure, including the silent -1, is reported to the UI as a rejection.
        FriendListUI.FriendRequestOp(_data, false);
    }
}

class FriendRequest : IComparable<FriendRequest>
{
    public string Id;
    public EFObjectID Avatar;
    public int Exp;
    public string Name;
    public string UnionId;
	public int UnionBanner;
	public string UnionName;
	public int Point;
    public int Time;

    public int CompareTo(FriendRequest other)
    {
        // Compares the other entry's points to this one's, which gives descending order; for
        // example, entries with 10 and 30 points sort as 30, 10.
        return other.Point.CompareTo(Point);
    }
}

class FriendData
{
    public string InviteCode;
    public List<FriendRequest> Friends, Requests;
    public float GetListTime, SendRequestTime;
}
}
