/*
 * An Item subtype adding no fields or behavior beyond Item's.
 */
namespace ValvaTix{
public class Compound : Item {
	
	public Compound() { }
	
}
}
