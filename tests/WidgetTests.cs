using UnityEngine;
using Xunit;

public class WidgetTests
{
	static UIEventListener Button(string name)
	{
		return new GameObject(name).AddComponent<UIEventListener>();
	}

	[Fact]
	public void PageNavigatorTurnsPagesOnClicksAndWrapsAround()
	{
		UIPageNavigator nav = new GameObject("Navigator").AddComponent<UIPageNavigator>();
		nav.txtPage = new GameObject("Page").AddComponent<UILabel>();
		nav.btnPre = Button("Pre");
		nav.btnNext = Button("Next");
		int changed = -1;
		nav.onPageChanged = page => changed = page;
		nav.initPage(3);
		PlayerLoop.Step(0.02f);
		Assert.Equal("1/3", nav.txtPage.text);

		UICamera.Notify(nav.btnNext.gameObject, "OnClick", null);
		Assert.Equal(1, changed);
		Assert.Equal("2/3", nav.txtPage.text);

		UICamera.Notify(nav.btnPre.gameObject, "OnClick", null);
		UICamera.Notify(nav.btnPre.gameObject, "OnClick", null);
		Assert.Equal(2, nav.CurPage);
		Assert.Equal("3/3", nav.txtPage.text);
	}

	[Fact]
	public void PageGridLaysEachPageBesideThePreviousOne()
	{
		UIPageGrid grid = new GameObject("Grid").AddComponent<UIPageGrid>();
		grid.perRowInPage = 2;
		grid.perColInPage = 2;
		grid.cellWidth = 100f;
		grid.cellHeight = 50f;
		for (int i = 0; i < 6; i++)
			new GameObject("Cell" + i).transform.parent = grid.transform;
		grid.transform.GetChild(1).gameObject.SetActive(false);
		grid.Reposition();

		Assert.Equal(new Vector3(0f, 0f, 0f), grid.transform.GetChild(0).localPosition);
		Assert.Equal(new Vector3(100f, 0f, 0f), grid.transform.GetChild(2).localPosition);
		Assert.Equal(new Vector3(0f, -50f, 0f), grid.transform.GetChild(3).localPosition);
		Assert.Equal(new Vector3(100f, -50f, 0f), grid.transform.GetChild(4).localPosition);
		Assert.Equal(new Vector3(200f, 0f, 0f), grid.transform.GetChild(5).localPosition);
	}
}
