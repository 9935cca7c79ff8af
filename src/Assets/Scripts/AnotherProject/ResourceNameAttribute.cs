using System;

[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class ResourceNameAttribute : Attribute
{
	public readonly string Name;			// Resources中的资源名

	public ResourceNameAttribute(string name)
	{
		Name = name;
	}
}
