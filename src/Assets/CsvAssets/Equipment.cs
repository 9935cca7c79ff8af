/*
 * An Item subtype that adds a body-part slot, an attribute kind and a rif value; Item.Benefits
 * reads rif to decide whether an enhancement bonus applies.
 */
using System;

namespace ValvaTix{
public class Equipment : Item{
	public WorseInt rif = 0;
	
	public enum Parts{head,neck,weapon,shield,chest,feet};
	public enum Attrs{hp,hit,defense,speed,skill};
	
	Parts mPartType;
	
	Attrs mAttrType;
	
	public Parts Type{
		get{return mPartType;}
		set{mPartType=value;}
	}
	public Attrs Attr{
		get{return mAttrType;}
		set{mAttrType=value;}
	}
	
	public Equipment():base()
	{
		
	}
}
}
