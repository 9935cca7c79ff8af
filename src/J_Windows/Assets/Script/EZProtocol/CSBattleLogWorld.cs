namespace EZProtocol
{
	public class CSBattleLogWorld : CSBattleLogUnion
	{
		public int serverID;
		public string unionName;
		public int unionLogo;
	}
}
