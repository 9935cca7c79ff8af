/*
 * Holds UI prefab references for cells, item refs, assisted text, the blacksmith shop creator and
 * the daily card, made available through LocalData<PrefabAssets>.
 */
using UnityEngine;


public class PrefabAssets : LocalData<PrefabAssets>
{
    public UICell prefabUICell;
    public UIItemRef prefabUIItemRef;
	public UIItemRef prefabUIItemRefPray;
    public UIAssistedText prefabAssistedText;
    public UIBlacksmithshopCreator prefabBlacksmithshop;
    public DailyCardUI prefabDailyCard;
}
