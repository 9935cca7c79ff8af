namespace EZProtocol
{
	// e_op_type of a world message; System shows its text
	public enum GlobalMessageType
	{
		System = 0,
		Ask = 1,
		Invite = 2,
		Reserved1 = 3,
		Reserved2 = 4
	}
}
