namespace EZProtocol
{
	// a message of the world's, force's or private channel
	public class GlobalMessage : GeneralMessage
	{
		public string f_union_id;
		public string g_union_name;
	}
}
