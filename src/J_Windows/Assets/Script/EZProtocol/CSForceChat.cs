namespace EZProtocol
{
	public class CSForceChat
	{
		public int b_sendTime;
		public string c0_player_id;
		public string c1_player_name;
		public int z_player_exp;
		public int reputation;
		public string keyMessage;
		public string f_union_id;
		public string g_union_name;
		public int h_banner_id;
		public int forceID;
	}
}
