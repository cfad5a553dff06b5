/*
 * Presses keys and clicks where controls were drawn in the last GUI frame, then checks the game
 * objects, QualitySettings, Screen and the files in the test folder. Controls are looked up by
 * kind or by the start of their text in GUI.lastFrame. Each click is followed by two frames so
 * that the next lookup sees the menu as redrawn.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests
{
    // Paused, the player, gnomes and camera ignore input; each menu click shows and sets its value.
    [Fact]
    public void EscapePausesAndTheMenusChangeAndSaveTheSettings()
    {
        Play.Level();
        MasterController master = Play.Get<MasterController>("Game");
        Transform player = Play.Find("Player").transform, gnome = Play.Find("Gnome1").transform;
        Transform anchor = Play.Find("CameraAnchor").transform;
        try
        {
            Play.Frames(90);
            Escape();
            // Start positions are taken after pausing, so any movement under the forward and pitch
            // input held for 60 frames would mean the pause let input through.
            Vector3 start = player.position, gnomeStart = gnome.position;
            Input.SetAxis("Vertical", 1);
            Input.SetAxis("Mouse Y", -5);
            Play.Frames(60);
            Assert.True(master.gameIsPaused);
            Assert.Equal(start, player.position);
            Assert.Equal(gnomeStart, gnome.position);
            Assert.Equal(0f, anchor.eulerAngles.x);
            Escape();
            Play.Frames(30);
            Assert.False(master.gameIsPaused);
            Assert.True(player.position.z > start.z + 2);
            Assert.True(anchor.eulerAngles.x > 10);
            // The held axes are cleared so they don't move the player or camera while the menus
            // below are clicked.
            Input.Reset();
            Play.Frames(1);

            Escape();
            Click("OPTIONS");
            Click("Slider");
            // One click at the slider's centre sets sensitivity to 105, and the label reads 105%.
            Assert.Equal(105f, master.mouseSensitivity);
            Assert.NotNull(Drawn("105%"));
            Click("VISUAL SETTINGS");
            // This control is hit a tenth across and a quarter down its rect rather than at the
            // centre; the result must be quality level 0.
            Click("Fastest", 0.1f, 0.25f);
            Assert.Equal(0, QualitySettings.GetQualityLevel());
            Click("FULL|");
            Assert.Equal(1, QualitySettings.masterTextureLimit);
            Click("BLOOM");
            Click("SSAO");
            // BLOOM and SSAO each turn off an image effect on the main camera, and FULL SCREEN
            // turns full screen on.
            Click("FULL SCREEN");
            Assert.False(Camera.main.GetComponent<Bloom>().enabled);
            Assert.False(Camera.main.GetComponent<SSAOEffect>().enabled);
            Assert.True(Screen.fullScreen);
            // The arrows step through a list: from 1280 x 720, > gives 1920 x 1080 and then 800 x
            // 600, and < walks back through the same order.
            Click(">");
            Assert.NotNull(Drawn("1920 x 1080"));
            Click(">");
            Assert.NotNull(Drawn("800 x 600"));
            Click("<");
            Assert.NotNull(Drawn("1920 x 1080"));
            Click("<");
            Assert.NotNull(Drawn("1280 x 720"));
            // With the visual settings menu drawn, the same Slider lookup now finds the brightness
            // slider.
            Click("Slider");
            Assert.Equal(105f, Play.Get<GUIHandler>("Game").brightness);
            Click("BACK");
            Click("CONTROLS");
            Assert.NotNull(Drawn("controls"));
            Click("BACK");
            Click("BACK");
            Click("QUIT");
            Assert.True(Host.hasQuit);
            // Quitting writes settings.ini with CRLF line endings, keys in the order checked here,
            // and writes the save file into the same folder.
            string ini = File.ReadAllText(Application.dataPath + "/settings.ini");
            Assert.Contains("Resolution=1280*720\r\nFull Screen=True\r\nTexture Quality=1\r\nBloom=False", ini);
            Assert.Contains("Mouse Sensitivity=105\r\nBrightness=105", ini);
            Assert.True(File.Exists(Application.dataPath + "/SaveGame.sav"));
        }
        finally
        {
            // Screen and quality are put back even when an assertion fails: 1280 x 720 windowed,
            // quality level 5 and full-size textures.
            Screen.SetResolution(1280, 720, false);
            QualitySettings.SetQualityLevel(5);
            QualitySettings.masterTextureLimit = 0;
        }
    }

    // The player runs on alone, the screen whitens and the music drops; the end screen clears,
    // quits on its button and asks for the menu when its countdown is over.
    [Fact]
    public void CrossingTheFinishLineLeadsToTheEndScreenAndTheMenu()
    {
        Play.Level();
        List<string> loaded = new List<string>();
        // Each requested level name is recorded; a Finish request builds the finish scene in
        // place, so its end screen can be driven.
        Host.loadLevel = name => { loaded.Add(name); if (name == "Finish") Level.BuildFinish(); };
        try
        {
            Transform player = Play.Find("Player").transform;
            CrossFader music = Play.Get<CrossFader>("Track3");
            Transform anchor = Play.Find("CameraAnchor").transform;
            // Starting at z 97 and held forward and sideways for 40 frames, the player crosses the
            // line and the end cut scene begins.
            player.position = new Vector3(0, 0, 97);
            Input.SetAxis("Vertical", 1);
            Input.SetAxis("Horizontal", 1);
            Play.Frames(40);
            Input.Reset();
            Assert.True(Play.Get<MasterController>("Game").endCutScene);
            float z = player.position.z;
            Play.Frames(120);
            Assert.True(player.position.z > z + 5);
            // The camera stays where the player crossed and looks at the player running on.
            Vector3 look = player.position + anchor.GetComponent<CameraFollow>().positionFix - anchor.position;
            // The yaw from the anchor to the player plus the CameraFollow offset must match the
            // anchor's yaw within 0.05 degrees; DeltaAngle handles the wrap at 360.
            Assert.InRange(Mathf.DeltaAngle(anchor.eulerAngles.y, Quaternion.LookRotation(look).eulerAngles.y), -0.05f, 0.05f);
            Assert.True(music.volumeMultiplier < 0.9f);
            Assert.Equal(1f, Fade().b);
            Assert.InRange(Fade().a, 0.1f, 0.3f);
            // No level is requested in the next 330 frames, and Finish is requested within the 30
            // after them.
            Play.Frames(330);
            Assert.Empty(loaded);
            Play.Frames(30);
            Assert.Equal(new[] { "Finish" }, loaded);
            Assert.Equal(1f, Fade().b);
            Assert.True(Fade().a > 0.7f);
            Play.Frames(130);
            // After 130 frames on the end screen, the fade is white with alpha 0.
            Assert.Equal(new Color(1, 1, 1, 0), Fade());
            Rect quit = GUI.lastFrame.Find(c => c.kind == "Button").rect;
            Input.Click(quit.x + quit.width / 2, quit.y + quit.height / 2);
            Play.Frames(2);
            Assert.True(Host.hasQuit);
            // Play.Frames runs no frames while hasQuit is set, so the flag is cleared before the
            // countdown can go on.
            Host.hasQuit = false;
            // The Menu request comes between 400 and 500 frames after the quit check.
            Play.Frames(400);
            Assert.Equal(new[] { "Finish" }, loaded);
            Play.Frames(100);
            Assert.Equal(new[] { "Finish", "Menu" }, loaded);
        }
        finally
        {
            // Cleared so that later tests neither record into this list nor build the finish
            // scene.
            Host.loadLevel = null;
        }
    }

    // Half way it is at half alpha; then it holds 1 (out) or 0 (in) and stops.
    [Theory]
    [InlineData(false, 1f)]
    [InlineData(true, 0f)]
    public void FadeRunsToItsEndAndStops(bool fadeIn, float end)
    {
        Play.Level();
        GUIHandler gui = Play.Get<GUIHandler>("Game");
        // A 0.5 s fade lasts 30 frames, so frame 15 is its midpoint and frame 45 is past its end.
        gui.FadeOut(Color.red, 0.5f, fadeIn);
        Play.Frames(15);
        Assert.Equal(0.5f, Fade().a, 2);
        Play.Frames(30);
        Assert.Equal(new Color(1, 0, 0, end), Fade());
        Assert.Equal(0f, Play.Field<float>(gui, "fadeOutSpeed"));
    }

    private static void Escape()
    {
        Input.SetKey(KeyCode.Escape, true);
        // The key is held for exactly one frame, so the game sees a single press and toggles pause
        // once.
        Play.Frames(1);
        Input.SetKey(KeyCode.Escape, false);
    }

    private static GUICall Drawn(string text)
    {
        // Returns the first control whose kind equals the text, such as Slider or Button, or whose
        // text begins with it; List.Find yields the default when none matches.
        return GUI.lastFrame.Find(c => c.kind == text || c.text.StartsWith(text));
    }

    private static Color Fade()
    {
        // FindLast takes the latest fadeOut call drawn in the frame.
        return GUI.lastFrame.FindLast(c => c.text == "fadeOut").color;
    }

    // Clicks a control of the last frame at the given fraction of its rect and lets the menu redraw.
    private static void Click(string text, float x = 0.5f, float y = 0.5f)
    {
        Rect r = Drawn(text).rect;
        // The defaults of 0.5 hit the centre of the rect.
        Input.Click(r.x + r.width * x, r.y + r.height * y);
        Play.Frames(2);
    }
}
