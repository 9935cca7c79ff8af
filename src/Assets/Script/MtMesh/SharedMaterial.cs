using System;
using UnityEngine;

// 按 (贴图, Shader) 共享的材质，带引用计数
public class SharedMaterial : Material, IDisposable
{
	public readonly UInt64 id;
	internal int refCount;

	public SharedMaterial(Shader shader, UInt64 id) : base(shader)
	{
		this.id = id;
	}

	public virtual void Dispose()
	{
		refCount = 0;
		Destroy(this);
	}
}
