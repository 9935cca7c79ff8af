/*
 * Holds predefined task definitions in a Unity asset: serialized arrays grouped by task shape,
 * each exposed through a getter-only property, plus a stored maximum id. Task records share common
 * fields through an abstract base.
 */
using System.Collections.Generic;
using UnityEngine;

public class PredefTasks : ScriptableObject
{
	/// <summary>
	/// Values are distinct powers of two, so several resources can combine in one byte, for example
	/// Gold | Diamond gives 5.
	/// </summary>
	[System.Flags]
	public enum ResFlag : byte
	{
		Gold = 1,
		Food = 2,
		Diamond = 4,
		EventScore = 8
	}

	public enum Type
	{
		Build,
		Upgrade,
		Single,
		Train,
		Research,
		Exchange,
		Custom,
		Remind
	}

	public enum Priority
	{
		Required,
		Optional,
		Closed
	}

	[SerializeField]
	Task_1[] m_Data1;

	[SerializeField]
	Task_2[] m_Data2;

	[SerializeField]
	Task_3[] m_Data3;

	[SerializeField]
	Task_C[]m_DataSp;

	[SerializeField]
	Task_R[] m_DataR;

	[SerializeField]
	int m_Max;

	/// <summary>
	/// Returns the serialized array itself, not a copy.
	/// </summary>
	public IEnumerable<Task_1> Data1 { get { return m_Data1; } }
	public IEnumerable<Task_2> Data2 { get { return m_Data2; } }

	public IEnumerable<Task_3> Data3 { get { return m_Data3; } }

	public IEnumerable<Task_C> DataC { get { return m_DataSp; } }

	public IEnumerable<Task_R> DataR { get { return m_DataR; } }

	public int MaxId { get { return m_Max; } }

	public abstract class Task_0
	{
		public CWorseInt m_Id;
		public int[] m_PreviousIds;
		public Priority m_Priority;
		public Type m_Type;
		public int[] m_RewardData;
		public ItemReward[] m_Items;
	}

	[System.Serializable]
	public class ItemReward
	{
		public string m_Code;
		public int m_Count;
	}

	[System.Serializable]
	public class Task_1 : Task_0
	{
		public CWorseInt m_1;
	}
	/// <summary>
	/// Each level extends the previous one, so a Task_3 carries m_1, m_2 and m_3 plus every Task_0
	/// field.
	/// </summary>
	[System.Serializable]
	public class Task_2 : Task_1
	{
		public CWorseInt m_2;
	}
	[System.Serializable]
	public class Task_3 : Task_2
	{
		public CWorseInt m_3;
	}

	[System.Serializable]
	public class Task_C : Task_0
	{
		public int m_1;
		public string m_Guide;
	}

	/// <summary>
	/// Unlike the Task_0 types, this holds a single previous id rather than an array, and no reward
	/// data.
	/// </summary>
	[System.Serializable]
	public class Task_R
	{
		public int m_PreviousId;
		public Priority m_Priority;
	}
}
