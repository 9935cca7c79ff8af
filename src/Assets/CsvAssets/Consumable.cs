/*
 * An Item subtype that stores one extra EConfig.CType value next to the fields it inherits from
 * Item.
 */
using System;

namespace ValvaTix{
public class Consumable : Item
{
	EConfig.CType mType;

	public Consumable ()
	{
	}
	
	public void setConfig( ConsumableConfig conf )
	{
	}
	public EConfig.CType Type
	{
		get{return mType;}
		set{mType=value;}
	}
}
}
