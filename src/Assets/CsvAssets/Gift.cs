/*
 * An Item subtype that declares only a parameterless constructor.
 */
namespace ValvaTix{
public class Gift : Item {
	
	public Gift() { }
	
}
}
