namespace EZProtocol
{
	public class SCPayComplete
	{
		public int goodsID;
	}
}
