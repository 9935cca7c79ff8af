/*
 * Builds and fills one attribute row of a building info panel: an icon, a text line, a fill bar
 * and an optional second fill bar for an upgraded value. Every static factory first instantiates
 * the prefab under a parent through Internal_CreateInstance, then formats the text and calls one
 * of the two Init overloads. Fill rates come from GetRate as current divided by max.
 */
using UnityEngine;

public class BuildingInfoAttriBar : MonoBehaviour {

	public Transform iconRoot;
	public UISprite icon;
	public UILabel description;

	public UIFilledSprite progressBar;
	public UIFilledSprite progressBarInc;

	/// <summary>
	/// Scale applies to the icon's root, and MakePixelPerfect after the sprite swap resizes the
	/// icon to the new sprite; the increment bar is hidden, so plain rows show a single bar.
	/// </summary>
	public void  Init(string iconName, float scale, string descrpiton, float progressRate){
		iconRoot.localScale = Vector3.one * scale;
		icon.spriteName = iconName;
		icon.MakePixelPerfect ();
		description.text = descrpiton;
		progressBar.fillAmount = progressRate;
		progressBarInc.gameObject.SetActive (false);
	}

	/// <summary>
	/// Runs the base Init, which hides the increment bar, then shows it again with its own fill.
	/// </summary>
	public void Init(string iconName, float scale, string descrpiton, float progressRate, float progressRateInc){
		Init (iconName, scale, descrpiton, progressRate);
		progressBarInc.gameObject.SetActive (true);
		progressBarInc.fillAmount = progressRateInc;
	}

    /// <summary>
    /// Assigning parent keeps the world position, so local position and scale are reset afterwards
    /// to put the row at the parent's origin at unit scale.
    /// </summary>
    private static BuildingInfoAttriBar Internal_CreateInstance(BuildingInfoAttriBar prefab, Transform parent) {
        BuildingInfoAttriBar instance = Instantiate(prefab);
        Transform tr = instance.transform;
        tr.parent = parent;
        tr.localPosition = Vector3.zero;
        tr.localScale = Vector3.one;

        return instance;
    }

	public static BuildingInfoAttriBar CreateInstance(BuildingInfoAttriBar prefab, Transform parent, 
        string iconName, float scale, string descrpiton, float progressRate) {
        
        BuildingInfoAttriBar instance = Internal_CreateInstance(prefab, parent);
        instance.Init(iconName, scale, descrpiton, progressRate);
		return instance;
	}

    public static BuildingInfoAttriBar CreateInstance(BuildingInfoAttriBar prefab, Transform parent,
        string iconName, float scale, string descrpiton, float progressRate, float progressRateInc) {

        BuildingInfoAttriBar instance = Internal_CreateInstance(prefab, parent);
        instance.Init(iconName, scale, descrpiton, progressRate, progressRateInc);
        return instance;
    }

	public static BuildingInfoAttriBar CreateInstance(BuildingInfoAttriBar prefab, Transform parent, string iconName, float scale, string attrName, int currentValue, float progressRate) {

        BuildingInfoAttriBar instance = Internal_CreateInstance(prefab, parent);

		string descrpiton = attrName + ":" + currentValue.ToString ();
		instance.Init (iconName, scale, descrpiton, progressRate);
		return instance;
	}

	public static BuildingInfoAttriBar CreateInstance(BuildingInfoAttriBar prefab, Transform parent, string iconName, float scale, string attrName, int currentValue, int maxValue)
	{
        BuildingInfoAttriBar instance = Internal_CreateInstance(prefab, parent);

        // The text is name, colon, current, slash, max: 30 of 40 reads ":30/40" after the name,
        // with a fill of 0.75.
        string descrpiton = attrName + ":" + currentValue.ToString () + "/" + maxValue.ToString ();
		instance.Init (iconName, scale, descrpiton, GetRate(currentValue, maxValue));
		return instance;
	}

	public static BuildingInfoAttriBar CreateInstance(BuildingInfoAttriBar prefab, Transform parent, string iconName, float scale, string attrName, int currentValue, int maxValue, string surffix)
	{
        BuildingInfoAttriBar instance = Internal_CreateInstance(prefab, parent);

        // The suffix takes the place of "/max" in the text, while max still sets the fill.
        string descrpiton = attrName + ":" + currentValue.ToString () + surffix;
		instance.Init (iconName, scale, descrpiton, GetRate(currentValue, maxValue));
		return instance;
	}

	public static BuildingInfoAttriBar CreateUpgradeInstance(BuildingInfoAttriBar prefab, Transform parent,string iconName, float scale, string attrName, int currentValue, int nextValue, int maxValue)
	{
        BuildingInfoAttriBar instance = Internal_CreateInstance(prefab, parent);

        // Only an increase is shown as "+inc": current 10, next 15, max 20 gives ":10+5", bar 0.5
        // and increment bar 0.75. A next value not above current shows only the current value.
        int inc = nextValue - currentValue;
        string descrpiton = inc > 0 ? attrName + ":" + currentValue.ToString() + "+" + inc.ToString() : attrName + ":" + currentValue.ToString();
		instance.Init (iconName, scale, descrpiton, GetRate(currentValue, maxValue), GetRate(nextValue, maxValue));
		return instance;
	}

	public static BuildingInfoAttriBar CreateUpgradeInstance(BuildingInfoAttriBar prefab, Transform parent, string iconName, float scale, string attrName, int currentValue, int nextValue, int maxValue, string surffix){

        BuildingInfoAttriBar instance = Internal_CreateInstance(prefab, parent);

        int inc = nextValue - currentValue;
        string descrpiton = inc > 0 ? attrName + ":" + currentValue.ToString() + "+" + inc.ToString() + surffix : 
			attrName + ":" + currentValue.ToString () + surffix;
		instance.Init (iconName, scale, descrpiton, GetRate(currentValue, maxValue), GetRate(nextValue, maxValue));
		return instance;

	}

	/// <summary>
	/// Float division, so a value above max gives a fill above 1, and max 0 gives infinity, or NaN
	/// when current is also 0.
	/// </summary>
	public static float GetRate(int currentValue, int maxValue){
		return (float)currentValue / (float)maxValue;
	}
}
