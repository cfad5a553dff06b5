using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PathfindingTests
{
    [Fact]
    public void AfterItsFirstSecondAGnomeWalksToItsFirstWaypointIdlesAndWalksOnToItsCampNeverStuck()
    {
        Play.Level();
        GnomeAI ai = Play.Get<GnomeAI>("Gnome1");
        GnomeBehaviour body = ai.GetComponent<GnomeBehaviour>();
        Vector3 wp2 = Play.Find("WP2").transform.position, wp3 = Play.Find("WP3").transform.position;
        Play.Frames(55);
        Assert.Equal(GnomeAIState.Idle, ai.GetState());
        Assert.Equal(0, body.running);
        // At GnomeAI's own walk speeds: to WP2, a WaitHere point, then by WP1 on to WP3.
        Assert.True(Until(() => ai.GetState() == GnomeAIState.Idle && Vector3.Distance(ai.transform.position, wp2) <= 0.5f, 300));
        Assert.True(Until(() => ai.GetState() == GnomeAIState.FollowingWaypoints && body.running > 0, 240));
        Assert.True(Until(() => ai.GetState() == GnomeAIState.Idle && Vector3.Distance(ai.transform.position, wp3) <= 0.5f, 1200));
        Assert.Equal(0, Play.Field<int>(ai, "stuckEventCount"));
    }

    [Fact]
    public void AGnomeThatLosesSightOfThePlayerRunsAlongAPathToItAndSearchesAgainWhenStuck()
    {
        Play.Level();
        GnomeAI ai = Play.Get<GnomeAI>("Gnome1");
        Transform player = Play.Find("Player").transform;
        // Past its first second, Gnome1 sees the player come near and fights.
        Play.Frames(70);
        player.position = new Vector3(-6, 0, 21);
        Play.Frames(10);
        Assert.Equal(GnomeAIState.Fighting, ai.GetState());
        // The player goes out of range near WP3; the cave, lowered, walls the gnome off from WP2.
        player.position = new Vector3(6, 0, 22);
        Play.Find("Cave").transform.position = new Vector3(-6, -4.5f, 18);
        Play.Frames(2);
        Assert.Equal(GnomeAIState.RunningToPlayer, ai.GetState());
        List<Vector3> path = Play.Field<List<Vector3>>(ai, "waypoints");
        Assert.Equal(Play.Find("WP3").transform.position, path[path.Count - 1]);
        Assert.True(ai.GetComponent<GnomeBehaviour>().running >= ai.runSpeedMin);
        // Stuck on its way to WP2, it searches the next closest, WP4.
        Play.Frames(150);
        Assert.Equal(GnomeAIState.SearchingWaypoint, ai.GetState());
        Assert.Equal(new[] { Play.Find("WP4").transform.position }, Play.Field<List<Vector3>>(ai, "waypoints"));
    }

    // The player, on the Ignore Raycast layer, does not hide the gnome behind it.
    [Fact]
    public void AGnomeOnItsWayJumpsWhenAGnomeNotOnItsWayStandsInFrontOfIt()
    {
        Play.Level();
        Play.Get<Pathfinding>("Pathfinding").debugDontSeePlayer = true;
        GnomeAI ai = Play.Get<GnomeAI>("Gnome1"), other = Play.Get<GnomeAI>("Gnome2");
        Assert.True(Until(() => ai.GetState() == GnomeAIState.FollowingWaypoints && other.GetState() == GnomeAIState.Idle, 1200));
        Play.Find("Player").transform.position = ai.transform.position + ai.transform.forward * 0.6f;
        Play.Find("Gnome2").transform.position = ai.transform.position + ai.transform.forward * 1.2f;
        Play.Frames(5);
        Assert.True(ai.transform.position.y > 0.1f);
    }

    [Fact]
    public void PathsAreTheShortestAndWaypointsAreFoundByDistanceExceptionsAndHeight()
    {
        Play.Level();
        Pathfinding pf = Play.Get<Pathfinding>("Pathfinding");
        Waypoint wp1 = Play.Get<Waypoint>("WP1"), wp2 = Play.Get<Waypoint>("WP2");
        Waypoint wp3 = Play.Get<Waypoint>("WP3"), wp4 = Play.Get<Waypoint>("WP4");
        // WP4 moved in makes the way WP2-WP4-WP3 the shorter of the two.
        wp4.transform.position = new Vector3(0, 0, 26);
        Assert.Equal(new[] { wp2, wp4, wp3 }, pf.PathFromTo(wp2, wp3).waypoints);
        Path toWait = pf.PathToWaypointOfType(wp4, WaypointType.WaitHere);
        Assert.Single(toWait.waypoints);
        Assert.Contains(toWait.waypoints[0], new[] { wp2, wp3 });
        // A WaitHere point that no way reaches is passed over; with no other, the path is empty.
        foreach (Waypoint w in new[] { wp1, wp2, wp4 })
            w.connectedWaypoints.Remove(wp3);
        for (int i = 0; i < 10; i++)
            Assert.Equal(new[] { wp2 }, pf.PathToWaypointOfType(wp4, WaypointType.WaitHere).waypoints);
        wp2.type = WaypointType.Normal;
        Assert.Empty(pf.PathToWaypointOfType(wp4, WaypointType.WaitHere).waypoints);
        Vector3 nearWp2 = new Vector3(-5, 0, 23);
        Assert.Equal(wp2, pf.FindClosestWaypoint(nearWp2));
        Assert.Equal(wp4, pf.FindClosestWaypoint(nearWp2, new List<Waypoint> { wp2 }));
        Assert.Null(pf.FindClosestWaypoint(nearWp2, new List<Waypoint> { wp1, wp2, wp3, wp4 }));
        wp1.transform.position = new Vector3(0, 0.2f, 16);
        wp2.transform.position = new Vector3(-6, -0.2f, 24);
        Assert.Equal(new[] { wp1, wp2 }, pf.GetWaypointsOfWrongHeight(0, 0.1f));
        Assert.Empty(pf.GetWaypointsOfWrongHeight(0, 0.3f));
    }

    // Runs frames until the condition holds, at most the given number.
    private static bool Until(Func<bool> condition, int frames)
    {
        for (int i = 0; i < frames && !condition(); i++)
            Play.Frames(1);
        return condition();
    }
}
