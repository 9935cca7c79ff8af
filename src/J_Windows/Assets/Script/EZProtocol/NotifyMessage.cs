namespace EZProtocol
{
	// a notice of the empire's channel (NotifyOpType)
	public class NotifyMessage : GeneralMessage
	{
		public int e_op_type;
		public string f_target_id;
		public string g_target_name;
		public string i_op_name;
	}
}
