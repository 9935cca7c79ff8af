namespace EZProtocol
{
	// the empire holding a city
	public class CityUnionInfo
	{
		public string union_id;
		public string union_name;
		public int union_flag;
	}
}
