namespace EZProtocol
{
	public class CSBattleLogUnion
	{
		public string battleId;
		public int battleResult;
		public int hornerPoint;
		public string targetName;
		public int targetUnionLogo;
		public string targetUnionName;
		public string targetUnionID;
		public int starNum;
		public int battleType;
		public string KeyMessage;
		public string name;
		public int exp;
		public int logoID;
		public int version;
		public bool isNpc;
		public string unionID;
		public int job;
	}
}
