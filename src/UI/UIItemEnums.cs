/// <summary>
/// Nested state enums; EnumMv steps through None, Dragging, Drop and Done.
/// </summary>
public class UIItemEnums
{
	public enum EnumSk
	{
		None,
		Init,
		RearrangeItems,
		Loading,
		Ready,
		Done
	}

	public enum EnumMv
	{
		None,		
		Dragging,		
		Drop,	
		Done
	}
}
