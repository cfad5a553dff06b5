/*
 * Drives the player with simulated axes, buttons and keys at 60 frames a second and measures what
 * follows: speeds, turning, jumps, a dodge, camera zoom, wall avoidance and pitch limits, death
 * and respawn, screenshots, and the save file and settings.ini. Saving and loading go through
 * files in the test's own folder. Restart rebuilds the level in that same folder, so a new level
 * reads what the last one wrote. The screen and texture settings are static, so ResetScreen and
 * the finally blocks return them to 1280 x 720 windowed with full-size textures.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class PlayerTests
{
    [Fact]
    public void RunsBacksStrafesTurnsJumpsDodgesAndDiesBelowTheFloor()
    {
        // Starts windowed at 1280 x 720 whatever an earlier test left.
        ResetScreen();
        Play.Level();
        Transform p = Play.Find("Player").transform;
        PlayerMovement move = p.GetComponent<PlayerMovement>();
        Play.Frames(2);
        // Steady speeds over half a second: run 6, back 3, strafe 4.
        Assert.Equal(3f, Hold("Vertical", 1, p).z, 1);
        Assert.Equal(-1.5f, Hold("Vertical", -1, p).z, 1);
        Assert.Equal(2f, Hold("Horizontal", 1, p).x, 1);
        // Held for one second, this Mouse X value must bring the player's yaw to 90, checked to
        // whole degrees.
        Input.SetAxis("Mouse X", 0.48333f);
        Play.Frames(60);
        Input.SetAxis("Mouse X", 0);
        Assert.Equal(90f, p.eulerAngles.y, 0);
        // A tapped jump rises above 0.5 and lands after more than half a second with the landing
        // state; a held one rises higher.
        float tapped = Jump(p, false);
        Play.Frames(1);
        Assert.True(Play.Field<float>(move, "landingTimer") > 0f);
        float held = Jump(p, true);
        Assert.True(tapped > 0.5f && held > tapped, tapped + " " + held);
        Play.Frames(1);
        // After the held jump, the player is grounded and within 0.001 of y 0.
        Assert.True(move.GetIsGrounded() && p.position.y < 0.001f);
        // A back dodge along the curve, with the player facing +x.
        Vector3 start = p.position;
        // A dodgev of -1 selects the back dodge; facing +x, back is -x, so 60 frames later the x
        // displacement is -4.
        Play.Get<Animator>("Player").SetFloat("dodgev", -1);
        Input.SetButton("Dodge", true);
        Play.Frames(30);
        Input.SetButton("Dodge", false);
        Play.Frames(30);
        Assert.Equal(-4f, (p.position - start).x, 1);
        // Off the floor's side it falls, and dies only below y -4.
        p.position = new Vector3(30, 0, 0);
        PlayerStats stats = p.GetComponent<PlayerStats>();
        // Alive after 40 frames of falling and dead after 70, which brackets the moment the player
        // drops below y -4.
        Play.Frames(40);
        Assert.False(stats.isDead);
        Play.Frames(30);
        Assert.True(stats.isDead);
    }

    [Fact]
    public void CameraZoomsAvoidsWallsFollowsPitchesAndTakesScreenshots()
    {
        ResetScreen();
        Play.Level();
        Transform p = Play.Find("Player").transform, anchor = Play.Find("CameraAnchor").transform;
        Transform cam = Camera.main.transform;
        Input.SetAxis("Mouse ScrollWheel", 1);
        Play.Frames(5);
        // Five frames of scrolling in bring the camera to local z -1.5, and 90 frames of scrolling
        // out stop it at -4.5.
        Assert.Equal(-1.5f, cam.localPosition.z, 2);
        Input.SetAxis("Mouse ScrollWheel", -1);
        Play.Frames(90);
        Input.SetAxis("Mouse ScrollWheel", 0);
        Assert.Equal(-4.5f, cam.localPosition.z, 2);
        // A wall 2 behind the anchor pulls the camera in front of it.
        GameObject wall = new GameObject("Wall");
        wall.transform.position = new Vector3(0, 1.7f, -2);
        wall.AddComponent<BoxCollider>().size = new Vector3(4, 4, 0.2f);
        Play.Frames(1);
        // With the wall 2 behind the anchor, the camera must sit between -1.9 and -0.5 in local z,
        // in front of the wall.
        Assert.InRange(cam.localPosition.z, -1.9f, -0.5f);
        Input.SetAxis("Vertical", 1);
        Input.SetAxis("Mouse X", 0.48333f);
        Play.Frames(60);
        Input.SetAxis("Vertical", 0);
        Input.SetAxis("Mouse X", 0);
        Play.Frames(40);
        // After moving, turning and 40 still frames, the anchor is 1.7 above the player and shares
        // its yaw.
        Near(p.position + Vector3.up * 1.7f, anchor.position);
        Assert.Equal(p.eulerAngles.y, anchor.eulerAngles.y, 0);
        Input.SetAxis("Mouse Y", 100);
        Play.Frames(1);
        // A huge Mouse Y for one frame pins the pitch at its limits. Local angles run 0 to 360, so
        // 330 is 30 degrees up, and 60 is the downward limit.
        Assert.Equal(330f, anchor.localEulerAngles.x, 1);
        Input.SetAxis("Mouse Y", -100);
        Play.Frames(1);
        Assert.Equal(60f, anchor.localEulerAngles.x, 1);
        Input.SetAxis("Mouse Y", 0);
        // F12 is pressed and released twice with a frame between, giving two screenshots.
        for (int i = 0; i < 2; i++)
        {
            Input.SetKey(KeyCode.F12, true);
            Play.Frames(1);
            Input.SetKey(KeyCode.F12, false);
            Play.Frames(1);
        }
        // Names carry the day as dd_MM_yyyy and a counter; the prefix ends in _0, so the checks
        // look for _01 and _02.
        string shot = Application.dataPath + "/screenshot_" + System.DateTime.Today.ToString("dd_MM_yyyy") + "_0";
        Assert.True(File.Exists(shot + "1.png") && File.Exists(shot + "2.png"));
    }

    [Fact]
    public void AtZeroHealthThePlayerRagdollsAndFiveSecondsLaterRespawnsAtTheEdge()
    {
        Play.Level();
        Transform p = Play.Find("Player").transform, anchor = Play.Find("CameraAnchor").transform;
        PlayerStats stats = p.GetComponent<PlayerStats>();
        Transform model = stats.thisModel;
        // Walks off the floor's side at x 20 and is killed in the fall.
        p.position = new Vector3(19, 0, 0);
        Play.Frames(5);
        Input.SetAxis("Horizontal", 1);
        // Steps one frame at a time until the player is below y -1, capped at 200 frames.
        for (int i = 0; p.position.y > -1 && i < 200; i++)
            Play.Frames(1);
        Input.SetAxis("Horizontal", 0);
        // lastGroundedPos keeps the last point on the floor, which must be at its edge: x 20 to
        // 20.5.
        Vector3 edge = p.GetComponent<PlayerMovement>().lastGroundedPos;
        Assert.InRange(edge.x, 20f, 20.5f);
        // Health is set to 0 directly; 120 frames later the model is a ragdoll and the camera
        // anchor follows it.
        stats.health = 0;
        Play.Frames(120);
        Assert.True(stats.isDead);
        Assert.False(model.GetComponent<Animator>().enabled);
        Assert.True(model.GetComponentInChildren<BoxCollider>().enabled);
        Assert.False(p.GetComponent<Rigidbody>().isKinematic);
        Near(model.position, anchor.position);
        // While the player is dead, the fade is pure red with alpha over 0.3.
        Color fade = GUI.lastFrame.FindLast(c => c.text == "fadeOut").color;
        Assert.True(fade.r == 1 && fade.g + fade.b == 0 && fade.a > 0.3f, fade.ToString());
        // Respawned in the frame 5 seconds after death.
        int frames = 120;
        for (; stats.isDead && frames < 400; frames++)
            Play.Frames(1);
        Assert.InRange(frames, 300, 302);
        Assert.Equal(100, stats.health);
        Near(edge, p.position);
        // The ragdoll model compares equal to null once destroyed, and the new thisModel is a
        // child of the player.
        Assert.True(model == null && stats.thisModel.parent == p);
        Assert.True(stats.thisModel.GetComponent<Animator>().enabled);
    }

    [Fact]
    public void QuitSavesAndTheNextLevelLoadsItButNotInDebugModeNorFromAnotherFormat()
    {
        Play.Level();
        Input.SetAxis("Vertical", 1);
        // Thirty frames walking and thirty standing, so the position taken is the one at rest.
        Play.Frames(30);
        Input.SetAxis("Vertical", 0);
        Play.Frames(30);
        Vector3 saved = Play.Find("Player").transform.position;
        Play.Get<MasterController>("Game").gameState = 2;
        Play.Get<PlayerStats>("Player").health = 60;
        // Quitting writes the position, gameState 2 and health 60 to SaveGame.sav in the test
        // folder.
        Application.Quit();
        Assert.True(File.Exists(Application.dataPath + "/SaveGame.sav"));
        // Without debug mode the save is applied: the saved position, state 2 and health 60.
        Restart(false, saved, 2, 60);
        // In debug mode the player stays at the spawn point, yet state and health still come from
        // the save.
        Restart(true, new Vector3(3, 0, 2), 2, 60);
        // The save is overwritten with a different header and five values; it is not applied, so
        // the player is at the origin with state 0 and health 100.
        using (BinaryWriter w = new BinaryWriter(File.Create(SaveLoad.currentFilePath)))
        {
            w.Write("SaveGame0");
            w.Write(0f); w.Write(0f); w.Write(9f); w.Write(3); w.Write(40);
        }
        Restart(false, Vector3.zero, 0, 100);
    }

    [Fact]
    public void FirstStartWritesSettingsIniAndAnEditedOneIsAppliedAtStart()
    {
        Play.Level();
        Play.Frames(1);
        string ini = Application.dataPath + "/settings.ini";
        Assert.Contains("Mouse Sensitivity=100", File.ReadAllText(ini));
        // Every setting gets a non-default value, so each one can be checked after the build reads
        // the file.
        File.WriteAllText(ini, "[VISUAL SETTINGS]\r\nResolution=1024*768\r\nFull Screen=True\r\nTexture Quality=1\r\n"
            + "Bloom=False\r\nAmbient Occlusion=False\r\n\r\n[GAMEPLAY SETTINGS]\r\nMouse Sensitivity=150\r\nBrightness=80");
        // Rebuilt in the same folder, so the new level reads this file at its first frame.
        Level.Build();
        try
        {
            Play.Frames(1);
            Assert.True(Screen.width == 1024 && Screen.height == 768 && Screen.fullScreen);
            Assert.Equal(1, QualitySettings.masterTextureLimit);
            Assert.False(Camera.main.GetComponent<Bloom>().enabled || Camera.main.GetComponent<SSAOEffect>().enabled);
            Assert.Equal(150f, Play.Get<MasterController>("Game").mouseSensitivity);
            Assert.Equal(80f, Play.Get<GUIHandler>("Game").brightness);
        }
        finally
        {
            ResetScreen();
        }
    }

    [Fact]
    public void SavedSettingsLoadBackAsTheyWere()
    {
        Play.Level();
        Play.Frames(1);
        Bloom bloom = Camera.main.GetComponent<Bloom>();
        SSAOEffect ao = Camera.main.GetComponent<SSAOEffect>();
        MasterController master = Play.Get<MasterController>("Game");
        GUIHandler gui = Play.Get<GUIHandler>("Game");
        try
        {
            // Each setting is changed, saved, changed again and then loaded, so the load has to
            // restore every one of them.
            Screen.SetResolution(1920, 1080, true);
            QualitySettings.masterTextureLimit = 2;
            bloom.enabled = false;
            master.mouseSensitivity = 37;
            gui.brightness = 155;
            SettingsHandler.SaveSettings("saved.ini");
            ResetScreen();
            bloom.enabled = true;
            // AO is off before the load although it was on when saved, so finding it on afterwards
            // shows the file set it.
            ao.enabled = false;
            master.mouseSensitivity = gui.brightness = 100;
            SettingsHandler.LoadSettings("saved.ini");
            Assert.True(Screen.width == 1920 && Screen.height == 1080 && Screen.fullScreen);
            Assert.Equal(2, QualitySettings.masterTextureLimit);
            Assert.True(!bloom.enabled && ao.enabled);
            Assert.Equal(37f, master.mouseSensitivity);
            Assert.Equal(155f, gui.brightness);
        }
        finally
        {
            ResetScreen();
        }
    }

    private static Vector3 Hold(string axis, float value, Transform p)
    {
        Input.SetAxis(axis, value);
        Play.Frames(30);
        // Start is taken after 30 frames so that speeding up is left out. The next 30 frames give
        // half a second at steady speed, and 30 more let the player stop before the next hold.
        Vector3 start = p.position;
        Play.Frames(30);
        Input.SetAxis(axis, 0);
        Vector3 moved = p.position - start;
        Play.Frames(30);
        return moved;
    }

    // The highest the player gets in a jump, the button tapped or held, once it is back down.
    private static float Jump(Transform p, bool hold)
    {
        float top = 0;
        Input.SetButton("Jump", true);
        do
        {
            Play.Frames(1);
            // From the second frame on, the button is up for a tap or still down for a hold.
            Input.SetButton("Jump", hold);
            top = Mathf.Max(top, p.position.y);
        } while (p.position.y > 0.001f);
        Input.SetButton("Jump", false);
        return top;
    }

    // The next level in the same folder, loading its SaveGame.sav at the first frame.
    private static void Restart(bool debug, Vector3 position, int state, int health)
    {
        // Application.Quit left hasQuit set, and Play.Frames runs no frames while it is.
        Host.hasQuit = false;
        Level.Build();
        Play.Get<MasterController>("Game").debugMode = debug;
        // The spawn point at (3, 0, 2) tells a fresh spawn apart from a loaded position.
        Play.Find("SpawnPoint").transform.position = new Vector3(3, 0, 2);
        Play.Frames(1);
        Near(position, Play.Find("Player").transform.position);
        Assert.Equal(state, Play.Get<MasterController>("Game").gameState);
        Assert.Equal(health, Play.Get<PlayerStats>("Player").health);
    }

    private static void Near(Vector3 expected, Vector3 actual)
    {
        // A distance under 0.05 counts as equal, and the message shows both vectors.
        Assert.True((expected - actual).magnitude < 0.05f, expected + " vs " + actual);
    }

    private static void ResetScreen()
    {
        Screen.SetResolution(1280, 720, false);
        QualitySettings.masterTextureLimit = 0;
    }
}
