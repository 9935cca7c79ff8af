using System.Collections.Generic;

public partial class ItemAssets
{
	private static T findConfig<T>(List<T> configs, _FindConfig finder) where T : ItemConfig
	{
		return configs == null ? null : configs.Find(finder.Finding);
	}

	public ItemConfig getItemConfig(string item_code)
	{
		_FindConfig finder = new _FindConfig();
		finder.code = item_code;

		ItemConfig itCf = findConfig(cnf_item_consumables, finder);
		if (itCf == null) itCf = findConfig(cnf_item_equipments, finder);
		if (itCf == null) itCf = findConfig(cnf_item_decompositions, finder);
		if (itCf == null) itCf = findConfig(cnf_item_compounds, finder);
		if (itCf == null) itCf = findConfig(cnf_item_gifts, finder);
		if (itCf == null) itCf = findConfig(cnf_item_Recall, finder);
		if (itCf == null) itCf = findConfig(cnf_item_Skill, finder);
		return itCf;
	}
}
