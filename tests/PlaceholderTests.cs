using UnityEngine;
using Xunit;

public class PlaceholderTests
{
    // The placeholder faces -z; a player 3 units behind it is not seen, one 3 units in front is.
    [Theory]
    [InlineData(53f, false)]
    [InlineData(47f, true)]
    public void ChasesOnlyAPlayerInsideItsVisionCone(float playerZ, bool chases)
    {
        Play.Level();
        PlaceholderAI ai = Play.Get<PlaceholderAI>("Placeholder");
        ai.transform.rotation = Quaternion.Euler(0, 180, 0);
        Play.Find("Player").transform.position = new Vector3(15, 0, playerZ);
        Play.Frames(30);
        Assert.Equal(chases, ai.running > 0.9f);
    }
}
