/*
 * Drives the level's door through one open and close cycle by moving the player and a gnome in and
 * out of its trigger. It then reads the door panels' x positions and the door sounds printed
 * during the whole run.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DoorTests
{
    // The player and then a gnome enter the trigger; the door stays open until the gnome leaves too.
    [Fact]
    public void OpensOnceWhilePlayerOrEnemyIsInsideAndClosesAfterTheLastLeaves()
    {
        string log = Play.Printed(() =>
        {
            Play.Level();
            Transform left = Play.Find("DoorLeft").transform, right = Play.Find("DoorRight").transform;
            Transform player = Play.Find("Player").transform, gnome = Play.Find("Gnome1").transform;
            Play.Frames(2);
            player.position = new Vector3(0, 0, 9);
            Play.Frames(60);
            // Panels at x -1.5 and 1.5 are the open positions; the closed ones, checked at the
            // end, are -0.5 and 0.5.
            Assert.Equal(-1.5f, left.position.x, 3);
            Assert.Equal(1.5f, right.position.x, 3);
            gnome.position = new Vector3(1.5f, 0, 11);
            Play.Frames(5);
            // The player leaves while the gnome is still inside, so the left panel must still be
            // at -1.5 thirty frames later.
            player.position = new Vector3(0, 0, 2);
            Play.Frames(30);
            Assert.Equal(-1.5f, left.position.x, 3);
            gnome.position = new Vector3(-6, 0, 28);
            Play.Frames(60);
            Assert.Equal(-0.5f, left.position.x, 3);
            Assert.Equal(0.5f, right.position.x, 3);
        });
        // Counting over the whole run shows the gnome entering an already open door does not play
        // door_open again.
        Assert.Equal(1, Count(log, "Door plays door_open"));
        Assert.Equal(1, Count(log, "Door plays door_close"));
    }

    private static int Count(string log, string text)
    {
        // Splitting gives one piece more than the matches: "aXbX" split on "X" gives "a", "b" and
        // "", so 3 - 1 = 2.
        return log.Split(text).Length - 1;
    }
}
