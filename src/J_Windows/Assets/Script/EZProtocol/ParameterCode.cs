namespace EZProtocol
{
	public enum ParameterCode : byte
	{
		parameter_code_1 = 1
	}
}
