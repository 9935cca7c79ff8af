namespace EZProtocol
{
	// a text of the force's channel
	public class EmpireChatMessage : GlobalMessage
	{
		public int i_banner_id;
		public int empireReput;
		public string chatMessage;
	}
}
