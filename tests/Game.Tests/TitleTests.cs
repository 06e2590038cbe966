using Xunit;

public class TitleTests : GameTest
{
    [Fact]
    public void LanguageFileTextsAKeyAndFallsBackToTheKey()
    {
        Assert.Equal("高", LanguageManager.GetText("ui_quality3"));
        Assert.Equal("no_such_key", LanguageManager.GetText("no_such_key"));
    }
}
