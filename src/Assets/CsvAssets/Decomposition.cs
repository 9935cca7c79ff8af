/*
 * An Item subtype with no members of its own beyond a constructor.
 */
namespace ValvaTix{
public class Decomposition : Item {
	
	public Decomposition() { }

}
}
