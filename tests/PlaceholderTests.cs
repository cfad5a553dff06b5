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

    [Fact]
    public void WandersNearItsSpawnRunsAtAPlayerInRangeDiesAsARagdollAndFallsOutOfTheWorld()
    {
        Play.Level();
        PlaceholderAI ai = Play.Get<PlaceholderAI>("Placeholder");
        Transform player = Play.Find("Player").transform;
        // Straight ahead but out of its 5-unit range, the player is not chased; after 15 s it
        // still stands on the floor.
        player.position = new Vector3(15, 0, 59);
        Play.Frames(900);
        Assert.InRange(Vector3.Distance(ai.transform.position, new Vector3(15, 0, 50)), 0.3f, 4f);
        Assert.InRange(ai.transform.position.y, -0.01f, 0.01f);
        Assert.True(ai.running <= 0.4f);
        // In range, 40 degrees off its heading: it turns to the player and runs at it.
        player.position = ai.transform.position + Quaternion.Euler(0, 40, 0) * ai.transform.forward * 4.5f;
        Play.Frames(45);
        Vector3 toPlayer = player.position - ai.transform.position;
        Assert.True(Vector3.Dot(ai.transform.forward, toPlayer.normalized) > 0.995f);
        Assert.True(toPlayer.magnitude < 3.5f);
        ai.Death(ai.transform.position);
        Play.Frames(1);
        Assert.False(ai.GetComponent<GnomeControlScript>().enabled);
        foreach (Transform item in new[] { ai.leftHandItem, ai.rightHandItem })
        {
            Assert.False(item.rigidbody.IsSleeping());
            Assert.Null(item.parent);
            Assert.Null(item.GetComponent<FixedJoint>());
        }
        // Rebuilt, after 10 s on the floor and put past its edge, it falls from rest and is gone
        // below the world floor.
        Play.Level();
        Play.Frames(600);
        Transform body = Play.Find("Placeholder").transform;
        body.position = new Vector3(25, 0, 50);
        Play.Frames(10);
        Assert.InRange(body.position.y, -0.5f, -0.1f);
        Play.Frames(50);
        Assert.Null(Play.Find("Placeholder"));
    }
}
