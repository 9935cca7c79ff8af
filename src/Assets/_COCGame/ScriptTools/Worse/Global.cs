public static class Global
{
	public enum ERRORTYPE
	{
		ERROR_SUCCEED = 0,
	}
}
