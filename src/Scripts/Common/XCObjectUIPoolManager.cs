/*
 * Pools inactive UI GameObjects by ObjectUIType. Awake builds one stack per configured prefab
 * entry, pre-filled with num instances. GetUI pops from the matching stack or instantiates another
 * when it is empty, and Recycle pushes an object back. Both static calls do nothing until Awake
 * has set the instance, and a type with no configured prefab yields null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Inspector entry: the prefab to pool for a type and how many instances to create up front.
/// </summary>
[System.Serializable]
public class ObjectUIPrefab
{
    public ObjectUIType type;
    public GameObject prefab;
    public int num;
}

public class ObjectUI
{
    public ObjectUIType type;
    public GameObject ui;
    /// <summary>
    /// Scale recorded when the object was created, copied from the prefab.
    /// </summary>
    public Vector3 orginalScale;
}

public class XCObjectUIPoolManager : MonoBehaviour 
{
    static XCObjectUIPoolManager mInstance;
    public static XCObjectUIPoolManager instance
    {
        get
        {
            if(XCObjectUIPoolManager.mInstance == null)
            {
            }
            return XCObjectUIPoolManager.mInstance;
        }
    }

    public ObjectUIPrefab[] prefabs;
    /// <summary>
    /// Fixed 16 slots indexed by the integer value of ObjectUIType; slots with no prefab entry keep
    /// a null stack.
    /// </summary>
    Cache[] mBetterPool;

    void Awake()
    {
        mInstance = this;

        mBetterPool = new Cache[16];
        foreach (ObjectUIPrefab settings in prefabs) 
        {
            InitList(settings);
        }
    }

    static public ObjectUI GetUI(ObjectUIType type)
    {
        if (mInstance == null) return null;

        if( (int)type < 0 || (int)type >= mInstance.mBetterPool.Length) return null;
       
        int index = (int)type;
        Stack<ObjectUI> stack = mInstance.mBetterPool[index].mStack;
        if(stack == null)
            return null;

        if (stack.Count > 0)
        {
            return stack.Pop();
        }

        // An empty stack does not cap the pool: a new instance is made from the stored prefab.
        return mInstance.CreateObjectUI(type, mInstance.mBetterPool[index].mPrefabSettings.prefab);
    }

    static public void Recycle(ref ObjectUI objectUI)
    {
        if (mInstance == null) return;

        ObjectUIType type = objectUI.type;
        if ((int)type < 0 || (int)type >= mInstance.mBetterPool.Length) return;

        int index = (int)type;
        Stack<ObjectUI> stack = mInstance.mBetterPool[index].mStack;
        if (stack == null)
            return;
        stack.Push(objectUI);
        // Clears the caller's reference, so the returned object is not used through it afterwards.
        objectUI = null;
    }

    void InitList(ObjectUIPrefab uiPrefab)
    {
        int index = (int)uiPrefab.type;
        // Cache is a struct, so the array elements are assigned by index instead of through a
        // copy. A second entry with the same type adds its instances to the existing stack but
        // keeps the first entry's settings.
        Stack<ObjectUI> stack = mBetterPool[index].mStack;
        if (stack == null)
        {
            // Twice the initial count leaves room for extra instances made later by GetUI before
            // the stack has to grow.
            stack = new Stack<ObjectUI>(uiPrefab.num * 2);
            mBetterPool[index].mPrefabSettings = uiPrefab;
            mBetterPool[index].mStack = stack;
        }

        for (int i = 0; i < uiPrefab.num; ++i)
        {
            stack.Push(CreateObjectUI(uiPrefab.type, uiPrefab.prefab));
        }
    }

    ObjectUI CreateObjectUI(ObjectUIType type, GameObject prefab)
    {
        ObjectUI objUI = new ObjectUI();
        // Instances start inactive and parented under the manager, with the prefab's local scale
        // reapplied after parenting.
        GameObject obj = Instantiate(prefab, transform.position, Quaternion.identity) as GameObject;
        obj.transform.parent = transform;
        obj.transform.localScale = prefab.transform.localScale;
        obj.SetActive(false);

        objUI.type = type;
        objUI.ui = obj;
        objUI.orginalScale = obj.transform.localScale;
        return objUI;
    }

    struct Cache
    {
        public ObjectUIPrefab       mPrefabSettings;
        public Stack<ObjectUI>      mStack;
    }



}
