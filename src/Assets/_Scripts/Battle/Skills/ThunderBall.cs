/*
 * Projectile that flies straight along the forward direction it had at Init, at the ThunderBolt's
 * speed. Each update it checks the next position against the map border and removes and destroys
 * itself if that position is outside. Otherwise it moves and sends one attack to each ground-level
 * area target it has not hit before.
 */
using UnityEngine;
using System.Collections.Generic;
using ValvaTix;

public class ThunderBall : SkillUpdater
{
	private Vector3 _dir;
	private float _speed;
	private float _range;
	private int _damage;
	private HashSet<int> _attackedList;
	private List<EFObject> _attackList; 
	
	private Transform _tsf;
	
	public override void Init(Hero hero, EFSkill skill)
	{
		mHero = hero;
		_tsf = transform;
		_dir = _tsf.forward;
		var ts = (ThunderBolt)skill;
		_speed = ts.speed;
		_range = ts.attackRange;
		_damage = ts.attackValue;
		
		_attackList = new List<EFObject>();
		_attackedList = new HashSet<int>();
	}
	
	public override void UpdateLogic()
	{
		Vector3 movement = _tsf.position + _speed * Time.deltaTime * _dir;
		
		var sceneMgr = EFCamera.instance.activeSceneManager;
		
		// The border is checked before moving, so the ball is never placed outside the map.
		if(!XCMapManager.instance.CheckMapBorder(EFUtility.WorldPosToMapPos(movement, ObjectType.OT_Building)))
		{
			sceneMgr.RemoveLogicObject(this);
			Destroy(gameObject);
			return;
		}

		_tsf.position = movement;

		movement.y = 0;
		_attackList.Clear();
		
		var router = MessageRouter.instance;
		var list = sceneMgr.GetAreaAttackTargetList(mHero, movement, _range, _attackList);
		foreach(var obj in list)
		{
			int id = obj.uID;
			if(_attackedList.Contains(id))
				continue;
			
			router.SendAttackMessage(_damage, id, mHero.uID);
			_attackedList.Add(id);
		}
	}
}
