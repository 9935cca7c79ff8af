using System;

/// <summary>
/// 标记的字段不会被 ItemReflector 写入发给服务器的数据
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class IgnoreFieldAttribute : Attribute
{
}
