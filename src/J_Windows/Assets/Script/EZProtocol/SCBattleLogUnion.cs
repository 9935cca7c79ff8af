namespace EZProtocol
{
	// a battle shared in the empire's channel; e_message is the sharer's words
	public class SCBattleLogUnion : ChatMessage
	{
		public string battleId;
		public int version;
		public string targetName;
		public bool isNpc;
		public string targetUnionID;
		public int targetUnionLogo;
		public string targetUnionName;
		public int battleResult;
		public int hornerPoint;
		public int battleType;
		public int starNum;
	}
}
