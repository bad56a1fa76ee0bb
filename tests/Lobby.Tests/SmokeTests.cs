using Xunit;

public class SmokeTests : LobbyTest
{
    [Fact]
    public void MobileStarts()
    {
        Host host = Start("mobile");
        host.Execute("wait 5");
        Assert.Equal("Anna", UIScreenMain.runtime.lbl_playerName.text);
        Assert.Empty(Errors());
    }

    [Fact]
    public void PagesStarts()
    {
        Host host = Start("pages");
        host.Execute("wait 5");
        Assert.Empty(Errors());
    }
}
