/*
 * At start, writes the graphics memory and system memory sizes reported by SystemInfo, in
 * megabytes, on two lines of the label.
 */
using UnityEngine;

public class ShowSystemInfo : MonoBehaviour
{
    public UILabel label;

	// Use this for initialization
	void Start () {

        int graphicsMemory = SystemInfo.graphicsMemorySize;
        int systemMemory = SystemInfo.systemMemorySize;

        label.text = graphicsMemory.ToString() + "\n" + systemMemory.ToString();
	}
}
