/*
 * Shows the end screen. Start unlocks the cursor, starts a two-second white fade-in through the
 * GUIHandler on the same object, and arms a countdown. When transitionTime runs out, the Menu
 * level loads; with its default of 0 this happens on the first Update. OnGUI draws a quit button
 * and then lets GUIHandler paint the cursor and fade overlay.
 */
using UnityEngine;

public class EndScreenController : MonoBehaviour {

	public Texture2D quitButtonActive;
	public Texture2D quitButtonIdle;

	public float buttonRowHeight = 48f;
	public float buttonPositionModifier = 24f;
	public float transitionTime = 0f;

	private float guiScale = 1f;
	private float currentBrightness = 1f;
	private bool isTransitioning = false;

	private GUIStyle guiTextStyle;
	private GUIHandler guiMaster;
	
	void Start () {
		
		Screen.lockCursor = false;
		guiMaster = GetComponent<GUIHandler>();
		guiMaster.FadeOut(Color.white, 2f, true);

		guiTextStyle = new GUIStyle();
		isTransitioning = true;

	}
	
	void Update () {
		
		// Sizes are scaled against a 1920-pixel-tall screen, so at 1080 the scale is 0.5625.
		guiScale = Screen.height / 1920.0f;

		if(isTransitioning) {

			if(transitionTime <= 0) {
				Application.LoadLevel("Menu");
			} else {
				transitionTime -= Time.deltaTime;
			}

		}

	}

	void OnGUI() {

		// With alignRight and alignTop, the button's right edge sits at 80% of the width and its
		// top edge at 10% of the height.
		if(MenuButton(0.8f, 0.1f, quitButtonIdle, quitButtonActive, true, true)) {
			Application.Quit();
		}
		
		// Drawing this after the button keeps the cursor and fade overlay on top.
		guiMaster.Draw();

	}

	private bool MenuButton(float screenRelativeXPos, float screenRelativeYPos, Texture2D inactiveImage, Texture2D activeImage, bool alignRight = false, bool alignTop = false, bool alignCenter = false) {
		
		float xAlignmentOffset = 0f;
		float yAlignmentOffset = 0f;
		
		if(alignRight) {
			// Offsets are in unscaled texture pixels and are multiplied by guiScale when the rects
			// are built.
			xAlignmentOffset = -inactiveImage.width;
		}
		
		if(!alignTop) {
			yAlignmentOffset = -inactiveImage.height;
		}
		
		if(alignCenter) {
			// This comes after the alignRight branch, so centring overrides right alignment.
			xAlignmentOffset = -inactiveImage.width / 2f;
		}
		
		Rect buttonRect = new Rect(Screen.width * screenRelativeXPos + xAlignmentOffset * guiScale, Screen.height * screenRelativeYPos + yAlignmentOffset * guiScale, inactiveImage.width * guiScale, inactiveImage.height * guiScale);
		// The active image is centred on the inactive one. For example, a 200-wide idle texture
		// with a 220-wide active one shifts the active image 10 pixels left, before scaling.
		Rect imgRect = new Rect(Screen.width * screenRelativeXPos + (xAlignmentOffset + (inactiveImage.width / 2f - activeImage.width / 2f)) * guiScale, Screen.height * screenRelativeYPos + (yAlignmentOffset + (inactiveImage.height / 2f - activeImage.height / 2f)) * guiScale, activeImage.width * guiScale, activeImage.height * guiScale);
		
		
		// Input.mousePosition counts y from the bottom while GUI rects count from the top, so y is
		// flipped.
		if(buttonRect.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y))) {
			GUI.DrawTexture(imgRect, activeImage);
		} else {
			GUI.DrawTexture(buttonRect, inactiveImage);
		}
		
		// An empty label with a bare style makes the button invisible, so it only detects the
		// click.
		if(GUI.Button(buttonRect, string.Empty, guiTextStyle)) {
			return true;
		} else {
			return false;
		}
		
	}

}
