namespace EZProtocol
{
	// h_banner_id: banner | server id << 8 | logo << 16
	public class CSGChat
	{
		public int b_sendTime;
		public string c0_player_id;
		public string c1_player_name;
		public int z_player_exp;
		public int reputation;
		public string KeyMessage;
		public string f_union_id;
		public string g_union_name;
		public int h_banner_id;
	}
}
