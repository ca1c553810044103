/*
 * Runs the host with a script that opens settings from the start view, then presses Escape, and
 * checks in the two show dumps that the views go from [Start, Settings] back to [Start].
 */
using Xunit;

public class FrameworkTests
{
    [Fact]
    public void AViewOpensOverAnotherAndBackReturnsToIt()
    {
        string output = HostRun.Run("wait 3\nkey Escape\nwait 1\ntap TopComponent.btn_settings\nwait 1\nshow\nkey Escape\nwait 1\nshow\nquit\n");
        // Piece 0 is everything before the first "> show". Pieces 1 and 2 are the output after the
        // first and second show command.
        string[] shows = output.Split("> show");
        Assert.Contains("UIController views: [Start, Settings]", shows[1]);
        Assert.Contains("screen SettingsComponent:", shows[1]);
        Assert.Contains("UIController views: [Start]", shows[2]);
        Assert.DoesNotContain("screen SettingsComponent:", shows[2]);
        Assert.Contains("screen StartComponent:", shows[2]);
    }
}
