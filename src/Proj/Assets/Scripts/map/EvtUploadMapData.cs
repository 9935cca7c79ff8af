/*
 * Builds a map-data upload: setData serializes current data, takes its "map" list and appends each
 * entry to the request's "map" array. The constructor adds nothing, so setData must run before
 * sending.
 */
using System.Collections;
using UnityEngine;
//맵 데이터 클라우드 업로드를 위한 처리.
public class EvtUploadMapData : WWWMessage
{
    private string api_name = "setting.uploadMapData";

    public EvtUploadMapData()
    {

    }


	public  void setData()
    {
        Hashtable SaveToString = XCDataManager.instance.SaveToString(true,true);
        
        ArrayList mapList = SaveToString["map"] as ArrayList;

        ArrayList m_kItemBundle = RequireArrayList("map");
        AddData("api_name", api_name);

		for (int idx = 0; idx < mapList.Count; idx++)
        {
			AddData(m_kItemBundle, mapList[idx] as Hashtable);
        }
    }
}
