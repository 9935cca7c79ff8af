namespace EZProtocol
{
	public class SCGuildLevelup
	{
		public int guildLevel;
		public string playerID;
		public string playerName;
		public int exp;
		public int job;
		public int sendTime;
		public string messageID;
	}
}
