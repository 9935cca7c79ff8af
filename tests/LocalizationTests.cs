using COCLocalization;
using Xunit;

public class LocalizationTests
{
	[Fact]
	public void SetLanguageSwitchesTheStringTablesAndBack()
	{
		string english = L.AM_DESC_1;
		try
		{
			L.SetLanguage("CN");
			Assert.Equal("赢得{0}场{IBT_MULTIPLAYER}胜利", L.AM_DESC_1);
			Assert.Equal("赢得3场多人模式胜利", string.Format(L.GetString("AM_DESC_1"), 3));

			L.SetLanguage("TC");
			Assert.Equal("贏得{0}場{IBT_MULTIPLAYER}勝利", L.AM_DESC_1);

			L.SetLanguage("EN");
			Assert.Equal(english, L.AM_DESC_1);
			Assert.Equal("Win 3 " + L.IBT_MULTIPLAYER, string.Format(L.GetString("AM_DESC_1"), 3));
			Assert.Null(L.GetString("NO_SUCH_KEY"));
		}
		finally
		{
			L.SetLanguage("EN");
		}
	}
}
