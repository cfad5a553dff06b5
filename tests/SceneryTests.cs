/*
 * Checks a loaded level end to end: which step sound each foot plays for the floor under the
 * player, which voice lines fire, how the fire, lamp, cave collider and water behave over time,
 * and how log lines and times are formatted. Each level test starts with Play.Level, advances
 * frames with Play.Frames or Host.Step, then reads component fields or the text captured by
 * Play.Printed. Time.time is set directly before the log and format checks so every stamp is
 * fixed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class SceneryTests
{
    /// <summary>
    /// Runs one frame after the move so position-based triggers and floor checks see the new place
    /// before the next step or assertion.
    /// </summary>
    private static void MovePlayer(float x, float y, float z)
    {
        Play.Find("Player").transform.position = new Vector3(x, y, z);
        Play.Frames(1);
    }

    [Fact]
    public void FootstepsFollowFloorAndVoiceSpeaks()
    {
        Play.Level();
        Animator anim = Play.Get<Animator>("Player");
        PlayerFootsteps foot = Play.Get<PlayerFootsteps>("FootRight");
        // Everything printed while the lambda runs is collected into log, and the assertions after
        // it only search that text.
        string log = Play.Printed(() =>
        {
            // Before the player crosses z 5 the floor counts as metal, which is why the left foot
            // is expected to play step_metal.
            anim.SetFloat("footstepleft", 1);
            Play.Frames(1);
            // Crossing the FootSteps switcher at z 5 turns the floor to stone.
            MovePlayer(0, 0, 5);
            MovePlayer(0, 0, 7);
            anim.SetFloat("footstepright", 1);
            Play.Frames(1);
            // In the barracks, above the lower floor is metal; leaving is metal too.
            MovePlayer(0, 1, 45);
            Assert.False(Play.Field<bool>(foot, "stoneFloor"));
            MovePlayer(0, 0, 45);
            Assert.True(Play.Field<bool>(foot, "stoneFloor"));
            MovePlayer(0, 0, 55);
            Assert.False(Play.Field<bool>(foot, "stoneFloor"));
            Input.SetButton("Jump", true);
            // A playsound curve that stays low gives one swing and one attack line.
            anim.SetFloat("playsound", 0.05f);
            Play.Frames(1);
            Input.SetButton("Jump", false);
            Play.Frames(60);
            // Standing in Gnome1's swing, then falling below the world floor.
            MovePlayer(-6, 0, 26.6f);
            // The gnome's damaging curve at 1 while the player stands in its swing should produce
            // player_hit, and the fall after it player_death.
            Play.Find("Gnome1").GetComponentInChildren<Animator>().SetFloat("damaging", 1);
            Play.Frames(20);
            MovePlayer(0, -5, 20);
        });
        Assert.Contains("FootLeft plays step_metal", log);
        Assert.Contains("FootRight plays step_stone", log);
        // jump comes from the Jump button, attack from the playsound curve, and hit and death from
        // the last two steps.
        foreach (string voice in new[] { "jump", "attack", "hit", "death" })
            Assert.Contains("Voice plays player_" + voice, log);
        // Fails if the low curve, held over 61 frames, triggered the attack line more than once.
        Assert.Single(log.Split('\n'), line => line.Contains("player_attack"));
        Assert.Single(log.Split('\n'), line => line.Contains("blade_swing"));
    }

    [Fact]
    public void SceneryFlickersSnapsSwaysBakesAndScrolls()
    {
        Play.Level();
        Transform cave = Play.Find("Cave").transform;
        cave.localScale = new Vector3(2, 2, 2);
        Play.Frames(1);
        Mesh rock = Play.Get<SkinnedMeshRenderer>("Cave").sharedMesh;
        Mesh baked = Play.Get<MeshCollider>("Cave").sharedMesh;
        // The collider holds its own baked mesh, not the renderer's, yet with the same bounds, and
        // baking leaves the doubled scale in place.
        Assert.NotSame(rock, baked);
        Assert.Equal(rock.bounds, baked.bounds);
        Assert.Equal(new Vector3(2, 2, 2), cave.localScale);
        Assert.Equal(new Vector3(2.25f, 0, 8), Play.Find("Crate").transform.localPosition);

        Light fire = Play.Get<Light>("FireLight");
        Vector3 fireStart = fire.transform.position;
        Transform lamp = Play.Find("Lamp").transform;
        List<float[]> s = new List<float[]>();
        // Three seconds at a frame rate that changes between 60 and 30.
        for (int i = 0; i < 120; i++)
        {
            // Alternating steps add up to 60·(1/60) + 60·(1/30) = 3 seconds, so effects must
            // follow delta time rather than frame count.
            Host.Step(i % 2 == 0 ? 1f / 60f : 1f / 30f);
            // The fourth value is the chord between the lamp's rotated up vector and world up, 2
            // sin(θ/2) for a tilt of θ.
            s.Add(new[] { fire.intensity, fire.range, (fire.transform.position - fireStart).magnitude, (lamp.localRotation * Vector3.up - Vector3.up).magnitude });
        }
        // The fire's intensity, range and place swing a little around their starts, never away.
        Assert.All(s, v => Assert.True(Math.Abs(v[0] - 1) < 0.05f && Math.Abs(v[1] - 10) < 0.1f && v[2] < 0.25f));
        // Requires a spread of more than 0.01 in intensity and range, so a fire that never
        // flickers fails.
        Assert.True(s.Max(v => v[0]) - s.Min(v => v[0]) > 0.01f && s.Max(v => v[1]) - s.Min(v => v[1]) > 0.01f);
        Assert.True(s.Max(v => v[2]) > 0f);
        // The lamp sways up to shakeAmount (1 radian) from its start and never builds up: the
        // chord of its up vector stays within 2 sin(15) to 2 sin(28.7) degrees.
        Assert.InRange(s.Max(v => v[3]), 0.517f, 0.961f);
        Vector2 offset = Play.Get<MeshRenderer>("Water").material.mainTextureOffset;
        // The water scrolls for three seconds and a frame.
        Assert.Equal(0.05f * 181 / 60, offset.x, 4);
        Assert.Equal(0.02f * 181 / 60, offset.y, 4);
    }

    [Fact]
    public void LogLinesStampGameTimeAndListContacts()
    {
        Play.Level();
        Play.Frames(1);
        Collider door = Play.Get<Collider>("Door"), floor = Play.Get<Collider>("Floor");
        Collision none = new Collision { contacts = new ContactPoint[0] };
        Collision one = new Collision { contacts = new[] { new ContactPoint { otherCollider = door } } };
        Collision two = new Collision { contacts = new[] { one.contacts[0], new ContactPoint { otherCollider = floor } } };
        // Passing a caller adds its object name and component type, giving the "Player
        // (PlayerStats): " prefix.
        MonoBehaviour caller = Play.Get<PlayerStats>("Player");
        Time.time = 65.25f;
        string log = Play.Printed(() =>
        {
            BugSlayer.Slay("go"); BugSlayer.Slay("go", caller);
            // Zero, one and two contacts each take a different sentence form, and the two-contact
            // case lists names separated by "; ".
            BugSlayer.Slay(none); BugSlayer.Slay(one); BugSlayer.Slay(two);
            Convenience.BugSlayer("go"); Convenience.BugSlayer("go", caller);
            Convenience.BugSlayer(none); Convenience.BugSlayer(one); Convenience.BugSlayer(two);
        });
        string lines = "00:01:05.250: go\n00:01:05.250: Player (PlayerStats): go\n00:01:05.250: Colliding with nothing.\n"
            + "00:01:05.250: Colliding with Door.\n00:01:05.250: Colliding with 2 objects: Door; Floor.\n";
        // Both entry points must print the same five lines in order, and carriage returns are
        // stripped so either line ending passes.
        Assert.Equal(lines + lines, log.Replace("\r", ""));
    }

    [Fact]
    public void FormatsTimeAndDateWithPadding()
    {
        Time.time = 3725.25f;
        // 3725.25 s is 1 h, 2 min, 5 s and 250 ms.
        Assert.Equal("01:02:05.250", Convenience.GetFormattedTime());
        // Neither 5.007 nor 5.045 is exact in float, so these cases require the millisecond digits
        // to come out as written.
        Time.time = 5.007f;
        Assert.Equal("00:00:05.007", Convenience.GetFormattedTime());
        Time.time = 5.045f;
        Assert.Equal("00:00:05.045", Convenience.GetFormattedTime());
        Time.time = 36610.5f;
        Assert.Equal("10:10:10.500", Convenience.GetFormattedTime());
        // The date uses underscores and day-month-year order, independent of the machine's
        // culture.
        Assert.Equal(DateTime.Today.ToString("dd_MM_yyyy", CultureInfo.InvariantCulture), Convenience.GetDate());
    }
}
