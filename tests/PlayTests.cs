using System.Linq;
using Xunit;

[Collection("game")]
public class PlayTests
{
    [Fact]
    public void TutorialLevelIsPlayedToItsEndPage()
    {
        var run = new GameRun();
        var s = run.Play("tap 2", "tap 4", "wait 1");
        var last = s.Last();
        Assert.Equal("PageMain", last.Page);
        Assert.Equal("Steps:0", last.Text("/Step "));
    }
}
