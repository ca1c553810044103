using Xunit;

public class StartTests
{
    [Fact]
    public void StartsFromTheFirstSceneToTheTitleScreen()
    {
        string output = HostRun.Run("wait 3\nkey Escape\nwait 1\nshow\nquit\n");
        Assert.DoesNotContain("Exception:", output);
        Assert.Contains("Displayed, Load start", output);
        Assert.Contains("UIController views: [Start]", output);
        Assert.Contains("screen StartComponent:", output);
    }
}
