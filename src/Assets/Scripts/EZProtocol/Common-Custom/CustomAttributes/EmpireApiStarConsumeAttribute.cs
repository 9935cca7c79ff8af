using System;

namespace CustomAttributes
{
	/// <summary>
	/// Marks a field of a given message as one that Empire star will be consumed from
	/// </summary>
	public class EmpireApiStarConsumeAttribute : Attribute
	{
		/// <summary>
		/// Constructor, same as base
		/// </summary>
		public EmpireApiStarConsumeAttribute()
		{
		}
	}
}
