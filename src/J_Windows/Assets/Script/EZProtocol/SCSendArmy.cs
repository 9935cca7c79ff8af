namespace EZProtocol
{
	public class SCSendArmy
	{
		public string KeySendName;
		public string KeyArmyID;
		public int KeyArmyLevel;
	}
}
