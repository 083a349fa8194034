/*
 * Boots the game and expects the main menu at level one, with no errors.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void BootstrapSceneReachesTheMainMenu()
    {
        Play.Start();
        Assert.Contains("LVL. 1", Program.Show());
        Assert.True(Play.Shows("PlayButton"));
        Play.NoErrors();
    }
}
