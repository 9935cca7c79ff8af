using System;

namespace CustomAttributes
{
	/// <summary>
	/// Marks a class as a server API call we will be obtaining money from
	/// </summary>
	public class PayByServerInterfaceAttribute : Attribute
	{
		/// <summary>
		/// Constructor, same as base
		/// </summary>
		public PayByServerInterfaceAttribute()
		{
		}
	}
}
