namespace EZProtocol
{
	// a chat card's message: a_type bits 8-15 server id, 16-30 logo; b_sendTime server time; d_message_id given by the server
	public class GeneralMessage
	{
		public int a_type;
		public int b_sendTime;
		public string c0_player_id;
		public string c1_player_name;
		public int c2_player_rank;
		public string d_message_id;
		public int z_player_exp;
	}
}
