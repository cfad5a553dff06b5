/*
 * Runs the level through play and checks what the atmosphere scripts produce: fog and ambient
 * light blending across a transition, music crossfading by zone and fading within a track, and the
 * final area's waterfall, fog height and scenery. The last two tests check Ambience.Lerp and
 * CrossFader.CrossfadeCrossfaders on their own. MovePlayer sets the player's z and runs one frame,
 * so each assertion after it sees how the scripts reacted to that spot.
 */
using UnityEngine;
using Xunit;

public class AtmosphereTests
{
    /// <summary>
    /// x and y stay 0, and the one frame lets the scripts react before the caller asserts.
    /// </summary>
    private static void MovePlayer(float z)
    {
        Play.Find("Player").transform.position = new Vector3(0, 0, z);
        Play.Frames(1);
    }

    // The transition at z 12 spans z 10 to 14: fog start goes from 5 to 10 across it.
    [Fact]
    public void AmbienceBlendsAcrossTransitionAndBrightnessScalesLight()
    {
        Play.Level();
        Play.Frames(1);
        Assert.Equal(5f, RenderSettings.fogStartDistance);
        MovePlayer(11);
        // z 11 is a quarter of the way from 10 to 14, so fog start is 5 + 0.25 × 5 = 6.25.
        Assert.Equal(6.25f, RenderSettings.fogStartDistance, 3);
        Input.SetAxis("Vertical", 1);
        Play.Frames(60);
        Assert.Equal(10f, RenderSettings.fogStartDistance);
        Assert.Equal(120f, RenderSettings.fogEndDistance);
        Play.Get<GUIHandler>("Game").brightness = 50;
        Play.Frames(1);
        Assert.Equal(0.125f, RenderSettings.ambientLight.r, 4);
        Assert.Equal(0.075f, RenderSettings.ambientLight.b, 4);
    }

    [Fact]
    public void MusicCrossfadesByZoneAndTrackLoopsWithFades()
    {
        Play.Level();
        CrossFader[] tracks = Play.Get<AudioScapeController>("Audio").bGTracks;
        // In the facility before z 12 track 1 plays, past it track 2; out of it past z 60, track 3.
        MovePlayer(0);
        Assert.Equal(new[] { 1f, 0f }, new[] { tracks[0].volumeMultiplier, tracks[1].volumeMultiplier });
        MovePlayer(20);
        Assert.Equal(new[] { 0f, 1f }, new[] { tracks[0].volumeMultiplier, tracks[1].volumeMultiplier });
        MovePlayer(70);
        Assert.Equal(new[] { 0f, 1f }, new[] { tracks[1].volumeMultiplier, tracks[2].volumeMultiplier });
        // Track 1 (multiplier 1 again at z 0): fade-in, full, then the swap and fade-out.
        MovePlayer(0);
        AudioSource[] s = tracks[0].GetComponents<AudioSource>();
        s[0].time = 1.2f;
        Play.Frames(1);
        // Full in-track volume is 0.5, so 0.25 at 1.2 s lies part way through the fade-in.
        Assert.Equal(0.25f, s[0].volume, 3);
        s[0].time = 30f;
        Play.Frames(1);
        Assert.Equal(0.5f, s[0].volume);
        // At 54.1 s the second source has just started from zero while the first still plays near
        // full, so the two overlap for the swap.
        s[0].time = 54.1f;
        Play.Frames(1);
        Assert.InRange(s[0].volume, 0.45f, 0.5f);
        Assert.True(s[1].isPlaying);
        Assert.True(s[1].time < 0.1f);
        s[0].time = 59.5f;
        Play.Frames(1);
        Assert.True(s[0].volume < 0.1f);
        Play.Frames(60);
        Assert.InRange(s[1].volume, 0.2f, 0.22f);
    }

    [Fact]
    public void FinalAreaPlaysItsWaterfallFollowsDistanceAndShowsSceneryInside()
    {
        Play.Level();
        GlobalFog fog = Play.Get<GlobalFog>("Main Camera");
        AudioSource sound = Play.Get<AudioSource>("FinalArea");
        MovePlayer(6);
        Assert.Equal(-9f, fog.height, 3);
        Assert.Equal(0.005f, sound.volume, 4);
        MovePlayer(93);
        Assert.Equal(1f, fog.height);
        Assert.Equal(0.05f, sound.volume);
        Assert.True(Play.Get<MeshRenderer>("Water").enabled);
        Assert.True(Play.Get<MeshRenderer>("Background").enabled);
        Assert.Equal(0.5f, Play.Get<SunShafts>("Main Camera").sunShaftIntensity);
        MovePlayer(80);
        Assert.False(Play.Get<MeshRenderer>("Water").enabled);
        Assert.False(Play.Get<MeshRenderer>("Background").enabled);
        Assert.Equal(0f, Play.Get<SunShafts>("Main Camera").sunShaftIntensity);
        // The waterfall has played since the level started, and loops past its 30 s clip.
        Play.Frames(1860);
        Assert.True(sound.isPlaying);
    }

    [Fact]
    public void AmbienceLerpKeepsEndsClampsAndBlends()
    {
        Ambience a = new Ambience(0, 100, new Color(0, 0, 0), new Color(0, 0, 0));
        Ambience b = new Ambience(10, 200, Color.white, Color.white);
        // Fractions at or past either end return that end object itself, hence Assert.Same.
        Assert.Same(a, Ambience.Lerp(a, b, 0));
        Assert.Same(b, Ambience.Lerp(a, b, 1));
        Assert.Same(a, Ambience.Lerp(a, b, -1));
        Assert.Same(b, Ambience.Lerp(a, b, 2));
        // At 0.25, fog start is 0.25 × 10 = 2.5, fog end is 100 + 0.25 × 100 = 125, and each
        // colour channel is 0.25 × 1 = 0.25.
        Ambience mid = Ambience.Lerp(a, b, 0.25f);
        Assert.Equal(2.5f, mid.fogStart);
        Assert.Equal(125f, mid.fogEnd);
        Assert.Equal(0.25f, mid.fogColour.g);
        Assert.Equal(0.25f, mid.ambientLightColour.b);
    }

    /// <summary>
    /// Each row is a fade with the expected first and second multipliers; the -0.5 row shows an
    /// out-of-range fade giving 1 and 0.
    /// </summary>
    [Theory]
    [InlineData(0.25f, 0.75f, 0.5f)]
    [InlineData(0.75f, 0.25f, 1f)]
    [InlineData(-0.5f, 1f, 0f)]
    public void CrossfadeSetsBothMultipliers(float fade, float first, float second)
    {
        CrossFader a = new GameObject("A").AddComponent<CrossFader>();
        CrossFader b = new GameObject("B").AddComponent<CrossFader>();
        CrossFader.CrossfadeCrossfaders(a, b, fade);
        Assert.Equal(first, a.volumeMultiplier);
        Assert.Equal(second, b.volumeMultiplier);
    }
}
