using System.Collections.Generic;
using UnityEngine;
using ValvaTix;

/// <summary>
/// 英雄穿齐一套套装时显示该套装的光环（SuitConfig.HaloID，从1开始）
/// </summary>
public class HaloSystem : MonoBehaviour
{
	public GameObject[] halos = new GameObject[0];	// 按光环ID排列的光环特效

	public void InitHalo(List<Item> equipments)
	{
		int haloID = 0;
		List<string> codes = new List<string>();
		foreach (Item it in equipments)
		{
			codes.Add(it.item_code);
		}

		foreach (SuitConfig suit in ItemAssets.Instance.cnf_item_Suit)
		{
			if (suit.HaloID <= haloID || suit.target_items.Count == 0)
			{
				continue;
			}
			bool complete = true;
			foreach (SuitItemConfig target in suit.target_items)
			{
				if (!codes.Contains(target.item_code))
				{
					complete = false;
					break;
				}
			}
			if (complete)
			{
				haloID = suit.HaloID;
			}
		}

		for (int i = 0; i < halos.Length; ++i)
		{
			if (halos[i] != null)
			{
				halos[i].SetActive(i + 1 == haloID);
			}
		}
	}
}
