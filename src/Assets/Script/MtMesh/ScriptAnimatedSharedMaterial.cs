/*
 * A shared material that calls a caller-supplied callback on itself every frame. It registers with
 * the global update event when constructed and unregisters on Dispose.
 */
using UnityEngine;
using System;
public class ScriptAnimatedSharedMaterial : SharedMaterial
{
	
	Action<Material> _upd;
    public ScriptAnimatedSharedMaterial(Shader shader, UInt64 id, Action<Material> update):base(shader,id)
	{
		_upd = update;
		GlobalMonoBehaviour.RegisterEvent(GlobalMonoBehaviour.EventType.Update, _Update);
	}
	
	void _Update()
	{
		_upd(this);
	}
	
	public override void Dispose()
	{
		GlobalMonoBehaviour.UnregisterEvent(GlobalMonoBehaviour.EventType.Update, _Update);
		base.Dispose();
	}
}
