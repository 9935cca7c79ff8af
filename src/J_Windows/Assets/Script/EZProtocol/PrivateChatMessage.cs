namespace EZProtocol
{
	// a private text to g_autor_id; d_message_id holds the receiver's name
	public class PrivateChatMessage : GlobalMessage
	{
		public int e_op_type;
		public int i_banner_id;
		public int reputation;
		public string g_autor_id;
		public string chatMessage;
	}
}
