using System;

/// <summary>
/// 字段值等于默认值时，ItemReflector 不把它写入发给服务器的数据
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class IgnoreDefaultAttribute : Attribute
{
	readonly object mDefault;

	public IgnoreDefaultAttribute(object defaultValue)
	{
		mDefault = defaultValue;
	}

	public bool IsDefault(object value)
	{
		if (value == null || mDefault == null)
		{
			return value == null && mDefault == null;
		}
		if (value is IConvertible && mDefault is IConvertible && !(value is string) && !(mDefault is string))
		{
			return Convert.ToDouble(value) == Convert.ToDouble(mDefault);
		}
		return value.Equals(mDefault);
	}
}
