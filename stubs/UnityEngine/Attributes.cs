// Stand-in for Unity's scripting attributes: markers the editor reads; RequireComponent is honoured by AddComponent.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DisallowMultipleComponent : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}

		public AddComponentMenu(string menuName, int order)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type m_Type0, m_Type1, m_Type2;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}

		public RequireComponent(Type requiredComponent, Type requiredComponent2)
		{
			m_Type0 = requiredComponent;
			m_Type1 = requiredComponent2;
		}

		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
		{
			m_Type0 = requiredComponent;
			m_Type1 = requiredComponent2;
			m_Type2 = requiredComponent3;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class PropertyAttribute : Attribute
	{
	}

	public class TooltipAttribute : PropertyAttribute
	{
		public TooltipAttribute(string tooltip)
		{
		}
	}

	public sealed class RangeAttribute : PropertyAttribute
	{
		public RangeAttribute(float min, float max)
		{
		}
	}

	public class HeaderAttribute : PropertyAttribute
	{
		public HeaderAttribute(string header)
		{
		}
	}

	public class SpaceAttribute : PropertyAttribute
	{
		public SpaceAttribute()
		{
		}

		public SpaceAttribute(float height)
		{
		}
	}

	public class MultilineAttribute : PropertyAttribute
	{
		public MultilineAttribute()
		{
		}

		public MultilineAttribute(int lines)
		{
		}
	}

	public class TextAreaAttribute : PropertyAttribute
	{
		public TextAreaAttribute()
		{
		}

		public TextAreaAttribute(int minLines, int maxLines)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ContextMenu : Attribute
	{
		public ContextMenu(string itemName)
		{
		}
	}
}
