/*
 * Checks the start: the caution panel comes first, then the title after about three seconds,
 * sooner on a tap.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void CautionThenTitleAfterThreeSeconds()
    {
        var run = GameRun.Start();
        run.Do("wait 1");
        Assert.NotNull(run.Find("UI Root/Part_Start/Panel_Caution(Clone)"));
        // tree returns the UI tree under UI Root as text, searched for the title part and its
        // version label.
        string tree = run.Do("wait 4\ntree UI Root");
        Assert.Contains("Part_Title", tree);
        Assert.Contains("\"Ver.1.0.0\"", tree);
        Assert.Equal(PartManager.ePart.Title, run.PartManager.currentPart);
    }

    [Fact]
    public void TapOnCautionMovesOnBeforeThreeSeconds()
    {
        var run = GameRun.Start();
        run.Do("wait 1.5\ntap UI Root\nwait 1");
        Assert.Equal(PartManager.ePart.Title, run.PartManager.currentPart);
    }
}
