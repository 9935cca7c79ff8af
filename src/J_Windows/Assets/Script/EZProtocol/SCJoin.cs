namespace EZProtocol
{
	public class SCJoin
	{
		public string KeyChatList;
		public string KeyNotifList;
		public string KeyArmyList;
		public string KeyGlobalList;
		public string KeyPrivateList;
	}
}
