namespace EZProtocol
{
	public class SCJoinForce
	{
		public string KeyForceChatList;
	}
}
