/*
 * Requests the shop's items of type 1 through shop.getItemsByType. The reply is parsed into
 * BugleInfo on the first read of BugleData and cached. getBuglesByType finds one bugle's count by
 * comparing item_code with the id's number as a string, and returns the caller's fallback when
 * nothing matches.
 */
using System.Collections.Generic;

public class EvtBugleInfo : WWWMessage
{
	private const string api_name = "shop.getItemsByType";
	private const string item_type_name = "item_type";
	private const int bugle_type = 1;

	public BugleInfo bInfo = null;
	
	public EvtBugleInfo()
	{
	}

	public class BugleRef
	{
		public string item_code = null;
		public int num = 0;
	}
	
	public class BugleInfo
	{
		public List<BugleRef> data;
		public int code = 0;
		public BugleInfo()
		{
		}
	}

	public override void encode()
	{
		AddData("api_name", api_name);
		AddData(item_type_name, bugle_type);
	}

	public BugleInfo BugleData
	{
		get
		{
			if(bInfo == null)
			{
				bInfo = ItemReflector.getCustomObjectFromJsonData<BugleInfo>(RecvData);
			}
			return bInfo;
		}
	}

	public int getBuglesByType(int srcNum, EFBugleID bID)
	{
		string tag_code = null;
		tag_code = ((int)bID).ToString();
		foreach(BugleRef bRef in BugleData.data)
		{
			if(bRef.item_code.Equals(tag_code))
			{
				return bRef.num;
			}
		}
		return srcNum;
	}
}
