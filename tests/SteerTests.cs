using Xunit;

public class SteerTests : Play
{
    [Fact]
    public void TheTrainWaitsForAKeyThenTurnsAtTheNextCell()
    {
        Start();
        Run("wait 1");
        Assert.Equal("0", Read("timeScale"));
        Assert.Equal("10,5 Up", Read("head"));
        Run("key space", "wait 0.3", "key rightArrow", "wait 0.5");
        Assert.Equal("Alive", Read("state"));
        Assert.EndsWith("Right", Read("head"));
    }
}
