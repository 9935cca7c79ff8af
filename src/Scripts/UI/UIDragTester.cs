using UnityEngine;

/// <summary>
/// 拖动物品的容器控件。
/// </summary>
public class UIDragTester : MonoBehaviour {
    public UIItemRef uiRef;
    public GameObject rootDrag;

	// Use this for initialization
	void Start () {
        // The item stays under its current parent, with rootDrag serving as its drag parent.
        uiRef.setParent(uiRef.transform.parent.gameObject, false);
        uiRef.setDragParent(rootDrag);
    }
	
	// Update is called once per frame
	void Update () {
	    
	}
}
