using UnityEngine;

/// <summary>
/// Sits on the "Game" object beside GUIHandler: holds the game-wide settings and state, pauses on
/// Escape, draws the pause menu and the red damage overlay.
/// </summary>
public class MasterController : MonoBehaviour {
	public float mouseSensitivity = 100f; // A percentage, so 100 leaves the mouse unscaled
	public bool gameIsPaused = false;
	public int gameState = 0;
	public bool endCutScene = false;
	public bool debugMode = false;

	private GUIHandler guiHandler;
	private float damageVisual = 0f;

	// Use this for initialization
	void Start () 
	{
		guiHandler = GetComponent<GUIHandler>();
		// The options menus label with this style, and nothing else hands GUIHandler one.
		guiHandler.SetStyle(new GUIStyle());
	}
	
	// Update is called once per frame
	void Update () 
	{
		// The pause cannot be toggled during the end cut-scene.
		if (Input.GetKeyDown(KeyCode.Escape) && !endCutScene)
			gameIsPaused = !gameIsPaused;

		// The cursor is locked in play and free in the pause.
		Screen.lockCursor = !gameIsPaused;

		// An overlay of full opacity is gone after one second.
		if (damageVisual > 0f)
			damageVisual -= Time.deltaTime;
	}

	void OnGUI()
	{
		// The red overlay is drawn first, so the menus sit on top of it.
		if (damageVisual > 0f)
		{
			Color tempCol = GUI.color;
			GUI.color = new Color(1f, 0f, 0f, damageVisual);
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), guiHandler.fadeOutTexture);
			GUI.color = tempCol;
		}

		// GUIHandler draws the options menus itself; only the root menu is drawn here.
		if (guiHandler.Draw(true, gameIsPaused) == 0 && gameIsPaused)
		{
			if (GUI.Button(new Rect(Screen.width / 2f - 128f, Screen.height / 2f - 64f, 256f, 32f), "RESUME"))
				gameIsPaused = false;

			if (GUI.Button(new Rect(Screen.width / 2f - 128f, Screen.height / 2f - 16f, 256f, 32f), "OPTIONS"))
				guiHandler.SetCurrentMenu(1);

			// Quitting saves the game and the settings through their OnApplicationQuit.
			if (GUI.Button(new Rect(Screen.width / 2f - 128f, Screen.height / 2f + 32f, 256f, 32f), "QUIT"))
				Application.Quit();
		}
	}

	/// <summary>
	/// Covers the screen in red at the given opacity, e.g. 0.8 for a hit and 1 for death.
	/// </summary>
	public void DamageVisual(float amount)
	{
		damageVisual = amount;
	}
}
