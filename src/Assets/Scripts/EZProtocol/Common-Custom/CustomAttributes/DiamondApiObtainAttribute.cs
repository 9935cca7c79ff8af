using System;

namespace CustomAttributes
{
	/// <summary>
	/// Marks a field of a given message as one that Diamond get will be obtained from
	/// </summary>
	public class DiamondApiObtainAttribute : Attribute
	{
		/// <summary>
		/// Constructor, same as base
		/// </summary>
		public DiamondApiObtainAttribute()
		{
		}
	}
}
