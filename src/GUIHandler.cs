/*
 * Draws the shared options pages, the software cursor and a full-screen fade overlay from callers'
 * OnGUI through Draw. currentMenu picks the page, and the root page draws nothing here, so callers
 * render their own root and switch pages with SetCurrentMenu while reading Draw's return value.
 * Pages apply quality, texture limit, bloom, SSAO, fullscreen and resolution directly. FadeOut
 * sets a colour and rate, Update advances the alpha, and Draw paints it last. SetStyle must supply
 * guiTextStyle before any options page draws, because the pages write its fontSize.
 */
using UnityEngine;

public class GUIHandler : MonoBehaviour {

	/// <summary>
	/// These page ids are returned by Draw and accepted by SetCurrentMenu.
	/// </summary>
	const int _MENU_ROOT = 0;
	const int _MENU_OPTIONS = 1;
	const int _MENU_VISUAL = 2;
	const int _MENU_CONTROLS = 3;

	/// <summary>
	/// The visual page's slider keeps this between 10 and 200, rounded to a whole number before
	/// each draw.
	/// </summary>
	public float brightness = 100f;
	public Texture2D pauseBG;
	public Texture2D fadeOutTexture;
	public Texture2D cursorSprite;
	public Texture2D controls;

	private GUIStyle guiTextStyle;

	private float buttonRowHeight = 48f; // The space from top to bottom for each settings button
	/// <summary>
	/// This is added to every ButtonRect's y.
	/// </summary>
	private float buttonPositionModifier = 24f;

	private int currentMenu = _MENU_ROOT;
	private float menuHeight = 256f;
	private float mouseSensitivity = 100f;
	/// <summary>
	/// These hold indexes into QualitySettings.names and Screen.resolutions.
	/// </summary>
	private int qualityLevel;
	private int currentRes;

	private float fadeOutSpeed = 0f;
	/// <summary>
	/// The overlay alpha runs from 0 (clear) to 1 (opaque). fadeOutSpeed is alpha per second; its
	/// sign gives the direction, and 0 means idle.
	/// </summary>
	private float fadeOut = 0f;
	private Color fadeColour;

	void Start () {

		Screen.showCursor = false;

		qualityLevel = QualitySettings.GetQualityLevel();

		// This keeps the last list entry matching the current size; if none matches, currentRes
		// stays 0.
		for(int i = 0; i < Screen.resolutions.Length; i++) {
			if(Screen.resolutions[i].width == Screen.currentResolution.width) {
				if(Screen.resolutions[i].height == Screen.currentResolution.height) {
					currentRes = i;
				}
			}
		}

	}
	
	void Update () {

		// When fading in, for example with a duration of 2 and speed −0.5, alpha falls from 1 to 0
		// over two seconds. A step that undershoots 0 is clamped on the next frame, which then
		// stops the fade.
		if(fadeOutSpeed < 0) {

			if(fadeOut > 0f) {
				fadeOut += Time.deltaTime * fadeOutSpeed;

			} else if(fadeOut < 0f) {
				fadeOut = 0f;
			}

			if(fadeOut == 0f) {
				fadeOutSpeed = 0f;
				
			}
		} // Increase transparency until that alpha is back to zero and set fade-out speed to 0 again

		// This mirrors the fade-in: an overshoot above 1 is clamped on the following frame and the
		// fade then stops.
		if(fadeOutSpeed > 0) {

			if(fadeOut < 1f) {
				fadeOut += Time.deltaTime * fadeOutSpeed;

			} else if(fadeOut > 1f) {
				fadeOut = 1f;
			}

			if(fadeOut == 1f) {
				fadeOutSpeed = 0f;

			}
		} // Decrease transparency until alpha reaches 1, then set fadeOutSpeed to 0 again

	}

	/// <summary>
	/// When careAboutPausing is set and the game is unpaused, the menu resets to root and no cursor
	/// is drawn. Otherwise the cursor sprite follows the mouse with y flipped.
	/// </summary>
	public int Draw(bool careAboutPausing = false, bool gameIsPaused = false) {

		if(currentMenu == _MENU_OPTIONS) {
			MenuOptions();
		}

		if(currentMenu == _MENU_VISUAL) {
			MenuVisual();
		}

		if(currentMenu == _MENU_CONTROLS) {
			MenuControls();
		}

		if(careAboutPausing) {
			if(!gameIsPaused) {
				currentMenu = _MENU_ROOT;
			} else {
				GUI.DrawTexture(new Rect(Input.mousePosition.x, Screen.height - Input.mousePosition.y, cursorSprite.width, cursorSprite.height), cursorSprite);
			}
		} else {
			GUI.DrawTexture(new Rect(Input.mousePosition.x, Screen.height - Input.mousePosition.y, cursorSprite.width, cursorSprite.height), cursorSprite);
		}

		// The fade is drawn last so it covers both the menus and the cursor.
		FadeOutControl();

		return currentMenu;
	}
	
	private void MenuControls() {

		GUI.DrawTexture(new Rect(64f, Screen.height / 2f - menuHeight / 2, Screen.width - 128f, menuHeight), pauseBG);
		// The controls image is fitted into the middle 80% of the screen height.
		GUI.DrawTexture(new Rect(0f, Screen.height * 0.1f, Screen.width, Screen.height * 0.8f), controls, ScaleMode.ScaleToFit);

		if(GUI.Button(new Rect(Screen.width / 2f - 128f, Screen.height * 0.9f - buttonRowHeight, 256f, buttonRowHeight - 16f), "BACK")) {
			currentMenu = _MENU_OPTIONS;
		}

	}

	private void MenuOptions() {

		GUI.DrawTexture(new Rect(64f, Screen.height / 2f - menuHeight / 2, Screen.width - 128f, menuHeight), pauseBG);
		
		guiTextStyle.fontSize = 24;
		
		GUI.Label(new Rect(64f, Screen.height / 2f - 140f, Screen.width - 128f, 64f), "OPTIONS", guiTextStyle);

		guiTextStyle.fontSize = 12;

		GUI.Label(new Rect(64f, Screen.height / 2f - 144f, Screen.width - 128f, 128f), "MOUSE SENSITIVITY:", guiTextStyle);
		
		// Rounding before the slider makes the value and the percentage label whole numbers. A
		// fractional drag value is rounded on the next draw.
		mouseSensitivity = Mathf.Round(mouseSensitivity);
		mouseSensitivity = GUI.HorizontalSlider(new Rect(Screen.width / 2f - 128f, Screen.height / 2f - 68f, 256f, 32f), mouseSensitivity, 10f, 200f);
		// Sensitivity is pushed every draw, but only when a master object exists.
		if(Convenience.GetMaster() != null) {
			Convenience.SetMouseSensitivity((int)mouseSensitivity);
		}
		
		GUI.Label(new Rect(64f, Screen.height / 2f - 62f, Screen.width - 128f, 32f), mouseSensitivity.ToString() + "%", guiTextStyle);

		if(GUI.Button(ButtonRect(2), "VISUAL SETTINGS")) {
			currentMenu = _MENU_VISUAL;
		}

		if(GUI.Button(ButtonRect(3), "CONTROLS")) {
			currentMenu = _MENU_CONTROLS;
		}
		
		if(GUI.Button(ButtonRect(4), "BACK")) {
			currentMenu = _MENU_ROOT;
		}

	}
	
	private void MenuVisual() {
		
		GUI.DrawTexture(new Rect(64f, Screen.height / 2f - menuHeight, Screen.width - 128f, menuHeight * 2f), pauseBG);
		
		guiTextStyle.fontSize = 24;
		GUI.Label(new Rect(64f, Screen.height / 2f - 256f, Screen.width - 128f, 64f), "VISUAL SETTINGS", guiTextStyle);
		
		guiTextStyle.fontSize = 12;
		GUI.Label(new Rect(64f, Screen.height / 2f - 208f, Screen.width - 128f, 64f), "PRESET:", guiTextStyle);
		// The quality grid uses four columns. The level is applied only when the selection
		// differs, so it is not reset every frame.
		qualityLevel = GUI.SelectionGrid(new Rect(Screen.width / 2f - 128f, Screen.height / 2f - 160f, 256f, 24f), qualityLevel, QualitySettings.names, 4);
		if(qualityLevel != QualitySettings.GetQualityLevel()) {
			QualitySettings.SetQualityLevel(qualityLevel);
		}
		
		GUI.Label(new Rect(64f, Screen.height / 2f - 148f, Screen.width - 128f, 64f), "TEXTURE SIZE:", guiTextStyle);
		// The texture-size indexes are 0 for full, 1 for half and 2 for quarter size, matching the
		// grid labels.
		QualitySettings.masterTextureLimit = GUI.SelectionGrid(new Rect(Screen.width / 2f - 96f, Screen.height / 2f - 100f, 192f, 24f), QualitySettings.masterTextureLimit, new string[] {"FULL", "HALF", "1/4"}, 3);
		
		// These toggles require Bloom and SSAOEffect components on the main camera.
		Camera.main.GetComponent<Bloom>().enabled = GUI.Toggle(new Rect(Screen.width / 2f - 32f, Screen.height / 2f - 64f, 64f, 24f), Camera.main.GetComponent<Bloom>().enabled, "BLOOM");
		Camera.main.GetComponent<SSAOEffect>().enabled = GUI.Toggle(new Rect(Screen.width / 2f - 32f, Screen.height / 2f - 40f, 64f, 24f), Camera.main.GetComponent<SSAOEffect>().enabled, "SSAO");
		
		guiTextStyle.fontSize = 9;
		guiTextStyle.fontSize = 12;
		
		Screen.fullScreen = GUI.Toggle(new Rect(Screen.width / 2f - 32f, Screen.height / 2f - 16f, 128f, 24f), Screen.fullScreen, "FULL SCREEN");
		
		GUI.Label(new Rect(64f, Screen.height / 2f - 8f, Screen.width - 128f, 64f), "RESOLUTION:", guiTextStyle);
		// The box shows the live screen size, not the selected list entry.
		GUI.Box(new Rect(Screen.width / 2f - 96f, Screen.height / 2f + 40f, 192f, 24f), Screen.width + " x " + Screen.height);
		
		if(GUI.Button(new Rect(Screen.width / 2f - 96f, Screen.height / 2f + 40f, 24f, 24f), "<")) {
			// Stepping back from index 0 wraps to the last resolution.
			if(currentRes > 0) {
				currentRes--;
			} else {
				currentRes = Screen.resolutions.Length - 1;
			}
			Screen.SetResolution(Screen.resolutions[currentRes].width, Screen.resolutions[currentRes].height, Screen.fullScreen);
		}
		
		if(GUI.Button(new Rect(Screen.width / 2f + 72f, Screen.height / 2f + 40f, 24f, 24f), ">")) {
			// Stepping forward from the last index wraps to 0.
			if(currentRes < Screen.resolutions.Length - 1) {
				currentRes++;
			} else {
				currentRes = 0;
			}
			Screen.SetResolution(Screen.resolutions[currentRes].width, Screen.resolutions[currentRes].height, Screen.fullScreen);
		}
		
		GUI.Label(new Rect(64f, Screen.height / 2f + 20f, Screen.width - 128f, 128f), "BRIGHTNESS:", guiTextStyle);
		brightness = Mathf.Round(brightness);
		brightness = GUI.HorizontalSlider(new Rect(Screen.width / 2f - 128f, Screen.height / 2f + 96f, 256f, 32f), brightness, 10f, 200f);
		GUI.Label(new Rect(64f, Screen.height / 2f + 102f, Screen.width - 128f, 32f), brightness.ToString() + "%", guiTextStyle);

		if(GUI.Button(ButtonRect(6), "BACK")) {
			currentMenu = _MENU_OPTIONS;
		}
		
	}

	private Rect ButtonRect(int buttonRow) {
		// At a height of 1080, row 3 gives y = 540 + 0 + 24 = 564 and row 4 gives 612. Each button
		// is 32 tall, leaving a 16-pixel gap.
		return new Rect(Screen.width / 2f - 128f, Screen.height / 2f + (buttonRow - 3) * buttonRowHeight + buttonPositionModifier, 256f, buttonRowHeight - 16);
	}

	public void SetCurrentMenu(int menu) {
		currentMenu = menu;
	}

	public void SetStyle(GUIStyle style) {
		guiTextStyle = style;
	}

	private void FadeOutControl() {

		// GUI.color is saved and restored so only the overlay is tinted.
		Color tempCol = GUI.color;
		GUI.color = new Color(fadeColour.r, fadeColour.g, fadeColour.b, fadeOut);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeOutTexture);
		GUI.color = tempCol;

	}

	public void FadeOut(Color colour, float duration, bool fadeIn = false) {

		fadeColour = colour;
		// A duration of 7 gives 1/7 alpha per second. A fade-out continues from the current alpha,
		// while fadeIn flips the sign and starts fully opaque.
		fadeOutSpeed = 1 / duration;

		if(fadeIn) {
			fadeOutSpeed = -fadeOutSpeed;
			fadeOut = 1f;
		}

	}

}
