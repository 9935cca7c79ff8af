namespace EZProtocol
{
	// a request for troops: the castle's housed and total space
	public class ArmyMessage : GeneralMessage
	{
		public int e_current;
		public int f_max;
	}
}
