namespace EZProtocol
{
	// a city of the city war map changed; access_type 1 built, 2 owner changed, 3 attacked, 4 attack ended
	public class CityInfo
	{
		public string city_id;
		public int access_type;
		public int city_life;
		public long add_blood_time;
		public string hold_name;
		public int hold_town_level;
		public int is_npc;
		public int hold_flag;
		public CityUnionInfo union_info;
		public string attack_name;
		public long attack_time;
		public long shield_end_time;
	}
}
