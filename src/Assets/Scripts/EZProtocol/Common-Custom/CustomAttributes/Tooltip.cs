using System.Diagnostics;

namespace CustomAttributes
{
	[Conditional("UnityEditor")]
	public class Tooltip : UnityEngine.TooltipAttribute
	{
		/// <summary>
		/// custom constructor, just calls base constructor
		/// </summary>
		/// <param name='tooltip'>
		/// the text to put in the tooltip
		/// </param>
		public Tooltip(string tooltip) : base(tooltip) {}
	}
}
