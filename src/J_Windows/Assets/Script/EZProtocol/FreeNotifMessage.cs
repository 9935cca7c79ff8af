namespace EZProtocol
{
	// a text for everyone's marquee (a bugle)
	public class FreeNotifMessage : GeneralMessage
	{
		public string freeMessage;
		public string guildName;
	}
}
