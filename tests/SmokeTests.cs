using Xunit;

public class SmokeTests
{
    [Fact]
    public void FirstStartShowsTheMap()
    {
        using var game = new Game();
        Assert.Contains("Level_1 [button]", game.Show());
    }
}
