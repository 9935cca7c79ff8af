using System;

namespace CustomAttributes
{
	/// <summary>
	/// Marks a field of a given message as one that Diamond get will be consumed from
	/// </summary>
	public class DiamondApiConsumeAttribute : Attribute
	{
		/// <summary>
		/// Constructor, same as base
		/// </summary>
		public DiamondApiConsumeAttribute()
		{
		}
	}
}
