namespace EZProtocol
{
	public class ScrollMessagFreeEvent : SCScrollMessageBase
	{
		public string guildName;
		public string senderName;
		public string freeMessage;
	}
}
