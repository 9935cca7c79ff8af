/*
 * Saves base layouts and reads back hero positions and map numbers. EvtSetLayout gathers building
 * positions and hero defence positions for one layout index and sends them. EvtGetHeroPos reads
 * the hero positions back into the player's heroes. EvtApplyMapNo and EvtGetCurMapNo send and
 * fetch the player's current match and city-war map numbers, and call their callback only on
 * success.
 */
using System;
using System.Collections;
using COCLocalization;

namespace ValvaTix
{
public class EvtSetLayout : CommonWWWEvent
{
	Action mCallback;
	Hashtable _data = new Hashtable();
	Hashtable _heroPos = new Hashtable();
	
	/// <summary>
	/// Maps each building's uniqueID to its top-left position, or to -1 when it comes from the
	/// unbuilt list. objectIDs 100 to 113 and 97 are skipped. Placed buildings are read first and a
	/// uniqueID already present is skipped, so a placed position wins over -1.
	/// </summary>
	public EvtSetLayout(Action callback, int index) : base("api.setLayout", 0)
	{
		mCallback = callback;
	    foreach (BuildingData buildob in XCDataManager.instance.mEditBuildingData)
	    {
	        if (buildob.objectID >= 100 && buildob.objectID <= 113)
	        {
	            continue;
	        }
	        if (buildob.objectID == 97)
	        {
	            continue;
	        }
	        if (_data.ContainsKey(buildob.uniqueID))
	        {
	            continue;
	        }
	        _data.Add(buildob.uniqueID, buildob.leftTopPos);
	    }
	    foreach (BuildingData buildob in XCDataManager.instance.mEditUnBuildingData)
	    {
	        if (buildob.objectID >= 100 && buildob.objectID <= 113)
	        {
	            continue;
	        }
	        if (buildob.objectID == 97)
	        {
	            continue;
	        }
	        if (_data.ContainsKey(buildob.uniqueID))
	        {
	            continue;
	        }
	        _data.Add(buildob.uniqueID, -1);
	    }
	
	    // Only heroes with slotIndex above 0 are sent, keyed by objectID. The first hero seen for
	    // an objectID is kept.
	    foreach (HeroData hero in XCPlayerManager.instance.Player.heroDict.Values)
	    {
	        if (!_heroPos.ContainsKey(hero.objectID) && hero.slotIndex > 0)
	        {
	            _heroPos.Add(hero.objectID, hero.defenceEditPos);
	        }
	    }
	    AddData("li", index);
	    AddData("layout", _data);
	    AddData("hpos", _heroPos);
	}
	
	/// <summary>
	/// Hashtable.Add throws if id is already present, for example a uniqueID the constructor
	/// collected.
	/// </summary>
	public void Add (int id , int pos)
	{
	    _data.Add(id, pos);
	}
	
	protected override void response(int code)
	{
	    switch (code)
	    {
	        // On success the callback runs before the green tip. Codes not listed here show no
	        // tip.
	        case 0:
	            mCallback();
	            EFGlobal.instance.popupTips.PushTip(L.IBT_SaveEditMapSuccess, UnityEngine.Color.green);
	            break;
	        case -1:
	        case -2:
	        case -3:
	        case -10:
	        case -11:
	        case -12:
	            EFGlobal.instance.popupTips.PushTip(L.IBT_SaveEditMapFailure, UnityEngine.Color.red);
	            break;
	    }
	}
}

public class EvtGetLayout : CommonWWWEvent
{	
	public EvtGetLayout(int index) : base("api.getLayout")
	{
		AddData("li", index);
	}
	
	/// <summary>
	/// Every code is ignored, and nothing is read from the reply.
	/// </summary>
	protected override void response(int code)
	{
	    switch (code)
	    {
	        case 0:
	            break;
	        case -1:
	            break;
	        case -2:
	            break;
			case -3:
	            break;
	    }
	}
}

public class EvtApplyMapNo : CommonWWWEvent
{
	Action mCallback;
	public EvtApplyMapNo(Action callback) : base("api.cmdsCall")
	{
	    AddData("lim", XCPlayerManager.instance.Player.mCurMatchMapNo);
	    AddData("licw", XCPlayerManager.instance.Player.mCurCityWarMapNo);
	    mCallback = callback;
	}
	
	protected override void response(int code)
	{
	    // The base handler runs first for every code; the callback runs only on success.
	    base.response(code);
	    switch (code)
	    {
	        case 0:
	            mCallback();
	            break;
	    }
	}
}

public class EvtGetCurMapNo : CommonWWWEvent
{
	Action mCallback;
	public EvtGetCurMapNo(Action callback) : base("api.getRoleVar")
	{
	    // Both variables are requested in one comma-separated name and read back separately.
	    AddData("var_name", "lim,licw");
	    mCallback = callback;
	}
	
	protected override void response(int code)
	{
	    switch (code)
	    {
	        case 0:
	            MePlayerData player = XCPlayerManager.instance.Player;
	            // 0 is passed as the fallback for each map number.
	            player.mCurMatchMapNo = GetIntegerOrDefaultForString("lim", 0);
				player.mCurCityWarMapNo = GetIntegerOrDefaultForString("licw", 0);
	            mCallback();
	            break;
	    }
	}
}

public class EvtGetHeroPos: WWWMessage
{
    private string api_name = "api.getRoleVar";

    public EvtGetHeroPos()
    {
    }


    public void setData()
    {
        AddData("api_name", api_name);
        AddData("var_name", "hero_list");
        AddData("li", BrareVioManager.instance.FormMapNo);
    }

    /// <summary>
    /// For each returned entry, every hero whose objectID equals hero_id takes that entry's
    /// position. Entries that match no hero are ignored, and nothing changes unless code is 0.
    /// </summary>
    public void getData()
    {
        int code = Convert.ToInt32(RecvData["code"]);

        if (code == 0)
        {
            ArrayList bindHero = RecvData["hero_list"] as ArrayList;
            for (int i = 0; i < bindHero.Count; i++)
            {
                Hashtable heroInfo = bindHero[i] as Hashtable;
                int objId = Convert.ToInt32(heroInfo["hero_id"]);
                foreach (HeroData hero in XCPlayerManager.instance.Player.heroDict.Values)
                {
                    if (hero.objectID == objId)
                    {
                        hero.defenceEditPos = Convert.ToInt32(heroInfo["position"]);
                    }
                }
            }
        }
    }
}
}
