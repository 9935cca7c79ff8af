using System;

namespace ValvaTix
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
	public class AutoRecycleAttribute : Attribute
	{
		public string Method;

		public AutoRecycleAttribute()
		{
		}

		public AutoRecycleAttribute(string method)
		{
			Method = method;
		}
	}
}
