namespace EZProtocol
{
	public class SCGuildRetask
	{
		public int buyIndex;
		public string playerID;
		public string playerName;
		public int exp;
		public int job;
		public int sendTime;
		public string messageID;
	}
}
