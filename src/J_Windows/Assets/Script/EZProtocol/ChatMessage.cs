namespace EZProtocol
{
	// a message of the empire's channel
	public class ChatMessage : GeneralMessage
	{
		public string e_message;
	}
}
