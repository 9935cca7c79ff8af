/*
 * Holds discount event settings in an asset that Instance loads through GameDataLoader on first
 * access and then caches. getData scans the entries in order and returns the first whose type
 * matches, or null if none does.
 */
using UnityEngine;

[System.Serializable]
public class EventPreDefineData
{
	public DiscountEventType type;
}

[System.Serializable]
public class EventPreData : ScriptableObject
{
	public const string NAME = "EventPreData";
	const string PATH = "Assets/Resources/EventPreData.asset";
	public EventPreDefineData[] EventData;
	
	public static EventPreData s_CachedInstance = null;
	public static EventPreData Instance
	{
		get
		{
			if (s_CachedInstance == null)
			{
				s_CachedInstance = GameDataLoader.Load<EventPreData>(NAME);
			}

			return s_CachedInstance;
		}
	}

	public EventPreDefineData getData( DiscountEventType inType)
	{
		for (int i = 0; i < EventData.Length; i++)
		{
			if(EventData[i].type == inType)
			{
				return EventData[i];
			}
		}
		
		return null;
	}
}
