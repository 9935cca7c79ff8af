/*
 * Defines Lottery as an Item subtype with no members of its own.
 */
namespace ValvaTix{
public class Lottery : Item {
	
	/// <summary>
	/// Does nothing itself; only Item's parameterless constructor runs.
	/// </summary>
	public Lottery() { }
	
}
}
