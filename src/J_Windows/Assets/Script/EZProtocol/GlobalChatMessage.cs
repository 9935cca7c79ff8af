namespace EZProtocol
{
	// a text of the world's channel; a voice message's text is its length ("5\"") and a_type & 0xff is 1
	public class GlobalChatMessage : GlobalMessage
	{
		public int e_op_type;
		public int i_banner_id;
		public int reputation;
		public string chatMessage;
	}
}
