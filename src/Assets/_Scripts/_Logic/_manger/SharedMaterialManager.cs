using System;
using System.Collections.Generic;
using UnityEngine;

// 共享材质的加载、引用计数与释放
public static class SharedMaterialManager
{
	static readonly Dictionary<UInt64, SharedMaterial> sMaterials = new Dictionary<UInt64, SharedMaterial>();

	static UInt64 MakeID(Texture texture, Shader shader)
	{
		uint tex = texture == null ? 0u : (uint)texture.GetInstanceID();
		uint sd = shader == null ? 0u : (uint)shader.GetInstanceID();
		return ((UInt64)tex << 32) | sd;
	}

	// 取得贴图+Shader 对应的共享材质；update 不为空时材质每帧由它更新
	public static Material LoadSharedMaterial(Texture texture, Shader shader, Action<Material> update = null)
	{
		UInt64 id = MakeID(texture, shader);
		SharedMaterial mat;
		if (!sMaterials.TryGetValue(id, out mat) || mat == null)
		{
			mat = update != null ? new ScriptAnimatedSharedMaterial(shader, id, update) : new SharedMaterial(shader, id);
			mat.mainTexture = texture;
			sMaterials[id] = mat;
		}
		mat.refCount++;
		return mat;
	}

	// 释放一次引用，引用为 0 时销毁
	public static void UnloadSharedMaterial(Material material)
	{
		SharedMaterial mat = material as SharedMaterial;
		if (mat == null)
			return;
		if (--mat.refCount <= 0)
		{
			sMaterials.Remove(mat.id);
			mat.Dispose();
		}
	}

	public static void ClearSharedMaterials()
	{
		List<SharedMaterial> list = new List<SharedMaterial>(sMaterials.Values);
		sMaterials.Clear();
		foreach (SharedMaterial mat in list)
		{
			if (mat != null)
				mat.Dispose();
		}
	}
}
