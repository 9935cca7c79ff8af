/*
 * Maps decoration object IDs to their predefined data in a ScriptableObject, and answers lookups
 * for a decoration's data, its highest level and one upgrade entry. Every lookup goes through
 * DecorationDict, which builds the ID map from the serialized fields on first use and keeps it
 * afterwards. refresh forwards to each mapped entry's own refresh.
 */
using UnityEngine;
using System.Collections.Generic;


public class DecorationPreData : ScriptableObject
{
	/// <summary>
	/// Each field is paired with one EFObjectID in DecorationDict, so a new decoration needs both a
	/// field here and an Add line there.
	/// </summary>
	public DecorationBasePreData flag01;      public DecorationBasePreData flag02;      public DecorationBasePreData flag03;
	public DecorationBasePreData flag04;      public DecorationBasePreData flag05;      public DecorationBasePreData flag06;
	public DecorationBasePreData flag07;      public DecorationBasePreData flag08;      public DecorationBasePreData flag09;
	public DecorationBasePreData flag10;      public DecorationBasePreData flag11;      public DecorationBasePreData flag12;
	                                                                                    
	public DecorationBasePreData tree01;      public DecorationBasePreData tree02;      public DecorationBasePreData tree03;
	public DecorationBasePreData tree04;                                                
	                                                                                    
	public DecorationBasePreData build01;     public DecorationBasePreData build02;     public DecorationBasePreData build03;
	public DecorationBasePreData build04; 
	
	public DecorationBasePreData legendBuild01; public DecorationBasePreData legendBuild02; public DecorationBasePreData legendBuild03;
	public DecorationBasePreData legendBuild04; public DecorationBasePreData legendBuild05; public DecorationBasePreData legendBuild06;
	public DecorationBasePreData legendBuild07;
	
	public int letterTotalCount;
	
	/// <summary>
	/// Not serialized and built lazily; once built, reassigning a field above is not reflected in
	/// lookups.
	/// </summary>
	Dictionary<EFObjectID, DecorationBasePreData> mDict;
	
	public Dictionary<EFObjectID, DecorationBasePreData> DecorationDict
	{
		get
		{
			if (mDict == null)
			{
				// 27 entries: twelve flags, four trees, four builds and seven legend builds. A
				// field left unassigned is still added, with a null value.
				mDict = new Dictionary<EFObjectID, DecorationBasePreData>();
				mDict.Add(EFObjectID.DID_FLAG01, flag01);      mDict.Add(EFObjectID.DID_FLAG02, flag02);      mDict.Add(EFObjectID.DID_FLAG03, flag03);
				mDict.Add(EFObjectID.DID_FLAG04, flag04);      mDict.Add(EFObjectID.DID_FLAG05, flag05);      mDict.Add(EFObjectID.DID_FLAG06, flag06);
				mDict.Add(EFObjectID.DID_FLAG07, flag07);      mDict.Add(EFObjectID.DID_FLAG08, flag08);      mDict.Add(EFObjectID.DID_FLAG09, flag09);
				mDict.Add(EFObjectID.DID_FLAG10, flag10);      mDict.Add(EFObjectID.DID_FLAG11, flag11);      mDict.Add(EFObjectID.DID_FLAG12, flag12);
				
				mDict.Add(EFObjectID.DID_Tree01, tree01);      mDict.Add(EFObjectID.DID_Tree02, tree02);      mDict.Add(EFObjectID.DID_Tree03, tree03);
				mDict.Add(EFObjectID.DID_Tree04, tree04);
				
				mDict.Add(EFObjectID.DID_Build01, build01);      mDict.Add(EFObjectID.DID_Build02, build02);      mDict.Add(EFObjectID.DID_Build03, build03);
				mDict.Add(EFObjectID.DID_Build04, build04);      
				
				mDict.Add(EFObjectID.DID_LegendBuild01, legendBuild01);      mDict.Add(EFObjectID.DID_LegendBuild02, legendBuild02);      mDict.Add(EFObjectID.DID_LegendBuild03, legendBuild03);
				mDict.Add(EFObjectID.DID_LegendBuild04, legendBuild04);      mDict.Add(EFObjectID.DID_LegendBuild05, legendBuild05);      mDict.Add(EFObjectID.DID_LegendBuild06, legendBuild06);
				mDict.Add(EFObjectID.DID_LegendBuild07, legendBuild07);
			}
			return mDict;
		}
	}
	
	public DecorationBasePreData GetData(EFObjectID objectID)
	{
		var dict = DecorationDict;
		// Returns null both for an unknown ID and for an ID whose field is unassigned.
		if(!dict.ContainsKey(objectID))
		{
			return null;
		}
		else
		{
			return dict[objectID];
		}
	}
	
	public int GetMaxLevel(EFObjectID objectID)
	{
		if (DecorationDict == null || !DecorationDict.ContainsKey(objectID))
		{
			return 0;
		}
		else
		{
			// Levels are zero-based array indices, so an upgradeData array of 5 entries gives max
			// level 4.
			return DecorationDict[objectID].upgradeData.Length - 1;
		}
	}
	
	public DecorationUpgradePredefinedData GetUpgradeData(EFObjectID objectID, int level)
	{
		// Unlike GetData, an unknown ID throws KeyNotFoundException here. A level past the last
		// index returns null, e.g. level 5 with 5 entries.
		var upgradeData = DecorationDict[objectID].upgradeData;
		if (level <= upgradeData.Length - 1)
		{
			return upgradeData[level];
		}
		else
		{
			return null;
		}
	}
	
	public void refresh()
	{
		foreach(var kvp in DecorationDict)
		{
			kvp.Value.refresh();
		}
	}
}
