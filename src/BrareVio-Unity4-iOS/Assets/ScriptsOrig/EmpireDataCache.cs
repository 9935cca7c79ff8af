/*
 * Keeps a process-wide cache of guild summaries keyed by guild id, merging three kinds of server
 * record (rank, join and detail) into one entry per guild. Each CacheData overload creates the
 * entry on first sight through GetData, overwrites the fields it carries and sets its bit in
 * mFillFlag. The FillData overloads copy fields back out only when the needed bit is set.
 * SearchData and GetDetail are the readers, RemoveGuildDetailData clears just the detail bit, and
 * Clear empties everything.
 */
using UnityEngine;
using System.Collections.Generic;

[ValvaTix.AutoRecycle]
public class EmpireDataCache
{
    static Dictionary<string, Data> sCache = new Dictionary<string, Data>();

    /// <summary>
    /// One bit per kind of record cached for an entry. CacheData only adds bits, and only Detail is
    /// ever removed.
    /// </summary>
    [System.Flags]
    enum FlagDataFilled
    {
        Rank = 1 << 0,
        Join = 1 << 1,
        Detail = 1 << 2,
    }

	class Data
	{
		public int mRank;
		public int mOldRank;
		public string mGuildID;
		public string mGuildName;
		/// <summary>
		/// Lowercased name used by SearchData's case-insensitive match; it is refreshed whenever a
		/// CacheData call sets the name.
		/// </summary>
		public string mLowerName;
		public int mReputationPoint;
		public int mLevel;
		public int mMemberCount;
		public int mMaxCount;
		public int mPraetorCount;
		public int mElderCount;
		public int mGoddessCount;
		public int mStars;
		public int mBannerId;
		public int mRequirementId;
		public string mDescription;
        public List<GuildMemberDetailData> mMemberDetail = new List<GuildMemberDetailData>();
		public FlagDataFilled mFillFlag;
        public EFObjectID mForceID;  
        public int mForceMedalNum;    
	}

	/// <summary>
	/// Creates and stores an empty entry for an unknown id, so every CacheData call leaves an entry
	/// behind.
	/// </summary>
	static Data GetData(string id)
	{
		Data _data = null;
		if (!sCache.TryGetValue(id, out _data))
		{
			_data = new Data();
			_data.mGuildID = id;
			sCache.Add(id, _data);
		}

		return _data;
	}

	public static void CacheData(GuildRankData data)
	{
		Data _data = GetData(data.GuildID);
		_data.mFillFlag |= FlagDataFilled.Rank;
		_data.mRank = data.Rank;
		_data.mOldRank = data.OldRank;
		_data.mGuildName = data.GuildName;
		_data.mReputationPoint = data.ReputationPoint;
		_data.mLevel = data.Level;
		_data.mMemberCount = data.MemberCount;
		_data.mMaxCount = data.MaxCount;
		_data.mBannerId = data.BannerId;
		_data.mLowerName = _data.mGuildName.ToLower();
	}

	public static void CacheData(GuildJoinData data)
	{
		Data _data = GetData(data.GuildID);
		_data.mFillFlag |= FlagDataFilled.Join;
		_data.mRequirementId = data.RequirementId;
		_data.mGuildName = data.GuildName;
		_data.mReputationPoint = data.ReputationPoint;
		_data.mLevel = data.Level;
		_data.mMemberCount = data.MemberCount;
		_data.mMaxCount = data.MaxCount;
		_data.mBannerId = data.BannerId;
		_data.mLowerName = _data.mGuildName.ToLower();
	}

	public static void CacheData(GuildInfoData info, GuildDetailData data)
	{
		Data _data = GetData(info.GuildID);
		_data.mFillFlag |= FlagDataFilled.Detail;
		_data.mDescription = data.Description;
		_data.mRequirementId = data.RequirementId;
		_data.mGuildName = info.GuildName;
		_data.mReputationPoint = data.ReputationPoint;
		_data.mPraetorCount = data.PraetorCount;
		_data.mElderCount = data.ElderCount;
		_data.mGoddessCount = data.GoddessCount;
		// The member count comes from the length of the detail list rather than from a server
		// count field.
		_data.mMemberCount = data.guildMemberDetail.Count;
		_data.mMaxCount = data.MaxCount;
		_data.mBannerId = info.BannerId;
		_data.mLowerName = _data.mGuildName.ToLower();
		_data.mLevel = data.Level;
		_data.mStars = data.Stars;
        _data.mForceID = data.ForceID;
        _data.mForceMedalNum = data.ForceMedalNum;

		// The members are copied into the entry's own list, so later changes to
		// data.guildMemberDetail do not alter the cache.
		if (_data.mMemberDetail == null)
		{
			_data.mMemberDetail = new List<GuildMemberDetailData>(data.guildMemberDetail);
		}
		else
		{
			_data.mMemberDetail.Clear();
			_data.mMemberDetail.AddRange(data.guildMemberDetail);
		}
	}

	static bool FillData(Data d, GuildRankData data)
	{
		if ((d.mFillFlag & FlagDataFilled.Rank) == FlagDataFilled.Rank)
		{
			data.Rank = d.mRank;
			data.OldRank = d.mOldRank;
			data.GuildID = d.mGuildID;
			data.GuildName = d.mGuildName;
			data.ReputationPoint = d.mReputationPoint;
			data.Level = d.mLevel;
			data.MemberCount = d.mMemberCount;
			data.MaxCount = d.mMaxCount;
			data.BannerId = d.mBannerId;
			return true;
		}

		return false;
	}

	static bool FillData(Data d, GuildJoinData data)
	{
		// Accepts any cached kind, since rank and detail records also carry the join fields.
		// RequirementId stays 0 if only rank data was cached.
		if ((d.mFillFlag & FlagDataFilled.Join) == FlagDataFilled.Join || (d.mFillFlag & (FlagDataFilled.Rank | FlagDataFilled.Detail)) != 0)
		{
			data.RequirementId = d.mRequirementId;
			data.GuildID = d.mGuildID;
			data.GuildName = d.mGuildName;
			data.ReputationPoint = d.mReputationPoint;
			data.Level = d.mLevel;
			data.MemberCount = d.mMemberCount;
			data.MaxCount = d.mMaxCount;
			data.BannerId = d.mBannerId;
			return true;
		}

		return false;
	}

	/// <summary>
	/// Same as the detail filler, but also returns the entry's id, name and banner, or null, null
	/// and 0 when it fails.
	/// </summary>
	static bool FillData(Data d, GuildDetailData data, out string id, out string name, out int banner)
	{
		if (FillData(d, data))
		{
			id = d.mGuildID;
			name = d.mGuildName;
			banner = d.mBannerId;
			return true;
		}

		id = null;
		name = null;
		banner = 0;
		return false;
	}

    /// <summary>
    /// Only detail data fills this overload; name, id and banner are not copied here.
    /// </summary>
    static bool FillData(Data d, GuildDetailData data)
    {
        if ((d.mFillFlag & FlagDataFilled.Detail) == FlagDataFilled.Detail)
        {
            data.RequirementId = d.mRequirementId;
            data.ReputationPoint = d.mReputationPoint;
			data.MaxCount = d.mMaxCount;
            data.PraetorCount = d.mPraetorCount;
            data.ElderCount = d.mElderCount;
            data.GoddessCount = d.mGoddessCount;
            data.Description = d.mDescription;
            // Replaces the contents of the caller's member list with the cached members.
            data.guildMemberDetail.Clear();
			data.guildMemberDetail.AddRange(d.mMemberDetail);
			data.Level = d.mLevel;
			data.Stars = d.mStars;
            data.ForceID = d.mForceID;
            data.ForceMedalNum = d.mForceMedalNum;
            return true;
        }

        return false;
    }

	/// <summary>
	/// Case-insensitive substring match on guild names. It returns at most 10 results, in
	/// dictionary enumeration order, or null when nothing matches.
	/// </summary>
	public static List<GuildJoinData> SearchData(string name)
	{
		string lowerName = name.ToLower();
		List<GuildJoinData> resultList = new List<GuildJoinData>();
		int count = 0;
		foreach (var _data in sCache)
		{
			var lower = _data.Value.mLowerName;
			if (lower != null && (lower.IndexOf(lowerName) >= 0)
				)
			{
				var data = new GuildJoinData();
				if (FillData(_data.Value, data))
				{
					resultList.Add(data);
					count++;
					if (count == 10)
						break;
				}
			}
		}

		return count > 0 ? resultList : null;
	}

    public static bool GetDetail(string id, GuildDetailData data)
    {
        Data _data = null;
		// Fails for unknown ids and for entries without detail data; unlike CacheData, it creates
		// no entry.
		if (sCache.TryGetValue(id, out _data) && FillData(_data, data))
            return true;

        return false;
    }

	public static void RemoveGuildDetailData(string id)
	{
		Data _data = null;
		if (sCache.TryGetValue(id, out _data))
			_data.mFillFlag &= ~FlagDataFilled.Detail;
	}

	public static void Clear() { sCache.Clear(); }
}
