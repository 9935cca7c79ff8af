/*
 * Shared definitions for animation states, attack variants, damage and army kinds, movement
 * directions, spawn sources, music tracks and pre/post action phases, plus a struct pairing an
 * index with a map position for spawning armies.
 */
using UnityEngine;

public enum AnimationType
{
	Idle,
	Walk,
	Attack,
	StandBy,
	Dead,
	SAttack,
	/// <summary>
	/// Explicit 7 skips 6, so ChangeCloth, ChangeHead and ChangeWeapon become 8, 9 and 10.
	/// </summary>
	LevelUp = 7,
	ChangeCloth,
	ChangeHead,
	ChangeWeapon,
}

public enum AnimationControlType
{
    Normal,
    RandomRound,
}

public enum DamageType
{
	DAMAGE_Single = 0,
	DAMAGE_Area = 1,
}

public enum Direct
{
	None = 0,
	Up,
	Down,
	Left,
	Right,
}

public enum ArmyType
{
	AT_Ground = 0,
	AT_Air,
	/// <summary>
	/// Both aliases equal AT_Ground (0), so they compare equal to it and can't be told apart at
	/// runtime.
	/// </summary>
	AT_General = AT_Ground,
	NORMAL = AT_Ground,
}

public enum DecorationBinefitType
{
	None = 0,
	AutoTrap,
    AutoHero,
}

public enum ArmySource
{
	Normal,
	Ambush,
	Hero
}

public struct CreateArmy
{
	public int index;
	public MapPos pos;
}

public enum AttackChange
{
    Attack1 = (int)AnimationType.Attack,
    /// <summary>
    /// Attack is 2, so Attack1 is 2 and Attack2 is 6.
    /// </summary>
    Attack2 = (int)AnimationType.Attack + 4,
}

public enum BGMIndex
{
    BGM_BUILD = 0,
    BGM_WAR = 1,
}

public enum ActionState
{
    Pre = 0,
    Post = 1
}
