// 能造成伤害的对象：区分进攻方（friend）与防守方
public interface AttackableObject
{
	bool friend { get; }
}
