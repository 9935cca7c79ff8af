using UnityEngine;
/// <summary>
///安东尼（吹角号群体攻击治疗）
/// </summary>
[RequireComponent (typeof(ReCall))]
public class Anthony : Hero
{

}
