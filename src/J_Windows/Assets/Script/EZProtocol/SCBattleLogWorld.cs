namespace EZProtocol
{
	// a battle shared in the world's channel
	public class SCBattleLogWorld : GlobalMessage
	{
		public string chatMessage;
		public string battleId;
		public int version;
		public string targetName;
		public bool isNpc;
		public string unionID;
		public int unionLogo;
		public string unionName;
		public string targetUnionID;
		public int targetUnionLogo;
		public string targetUnionName;
		public int battleResult;
		public int hornerPoint;
		public int battleType;
		public int starNum;
	}
}
