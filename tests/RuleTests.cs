using UnityEngine;
using Xunit;

public class RuleTests
{
	[Fact]
	public void AConfirmDialogAnswersItsHandlerOnceWithTheButtonClicked()
	{
		Game.Start("rules-dialog");
		Assert.True(Game.RunUntil(() => Game.LoggedIn));
		DialogUI dialog = EFGlobal.instance.dialogUI;
		int yes = 0, no = 0;
		dialog.InitComplex(ok => { if (ok) yes++; else no++; }, "Sell?");
		Assert.True(dialog.gameObject.activeSelf);
		Assert.Equal("Sell?", dialog.m_Message.text);
		Game.Click("/_Global/UI/Dialog/Cancel");
		Game.Click("/_Global/UI/Dialog/Cancel");
		Assert.Equal(0, yes);
		Assert.Equal(1, no);

		dialog.InitComplex(ok => { if (ok) yes++; else no++; }, "Buy?");
		Game.Click("/_Global/UI/Dialog/OK");
		Assert.Equal(1, yes);
		Assert.Equal(1, no);
	}

	[Fact]
	public void UpdateEventsRunOnceAFrameUntilUnregistered()
	{
		int calls = 0;
		System.Action count = () => calls++;
		GlobalMonoBehaviour.RegisterEvent(GlobalMonoBehaviour.EventType.Update, count);
		GlobalMonoBehaviour.RegisterEvent(GlobalMonoBehaviour.EventType.Update, count);
		PlayerLoop.Step(0.02f);
		PlayerLoop.Step(0.02f);
		GlobalMonoBehaviour.UnregisterEvent(GlobalMonoBehaviour.EventType.Update, count);
		PlayerLoop.Step(0.02f);
		Assert.Equal(2, calls);
	}
}
