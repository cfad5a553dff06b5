using UnityEngine;
using System.IO;
using System;

public class SettingsHandler : MonoBehaviour
{
		/// <summary>
		/// Initialize settings
		/// </summary>
		void Start()
		{
				LoadSettings(Convenience.settingsFileName);
		}

		/// <summary>
		/// Called when game is closed; save settings for next session
		/// </summary>
		void OnApplicationQuit()
		{
				SaveSettings(Convenience.settingsFileName);
		}

		/// <summary>
		/// Writes specified settings to the file of specified name
		/// </summary>
		public static void SaveSettings(string fileName)
		{
				string editedFileContent =
						"[VISUAL SETTINGS]" + "\r\n" + 
						"Resolution=" + Screen.width + "*" + Screen.height + "\r\n" + 
						"Full Screen=" + Screen.fullScreen + "\r\n" + 
						"Texture Quality=" + QualitySettings.masterTextureLimit + "\r\n" +
						"Bloom=" + Camera.main.GetComponent<Bloom>().enabled + "\r\n" +
						"Ambient Occlusion=" + Camera.main.GetComponent<SSAOEffect>().enabled + "\r\n" + 
						"\r\n" + 
						"[GAMEPLAY SETTINGS]" + "\r\n" + 
						"Mouse Sensitivity=" + Convenience.GetMouseSensitivity() + "\r\n" +
						"Brightness=" + Convenience.GetBrightness();

				File.WriteAllText(Application.dataPath + "/" + fileName, editedFileContent);
		}

		/// <summary>
		/// Loads settings from the file of specified name
		/// </summary>
		public static void LoadSettings(string fileName)
		{
				if (File.Exists(Application.dataPath + "/" + fileName))
				{
						// The text is also split on '*', so the resolution yields two entries;
						// with "\r\n" endings, index 0 is the header, 1 the width, 2 the height, 3
						// fullscreen, 4 texture, 5 bloom, 6 AO, 7 the blank line, 8 the gameplay
						// header, 9 sensitivity, 10 brightness.
						string[] lines = File.ReadAllText(Application.dataPath + "/" + fileName).Split(new[] { '\n', '*' });
						
						//remove prefixes
						for (int i = 0; i < lines.Length; i++)
						{
								// Only the text after the last '=' is kept; lines without '=' stay
								// as they are.
								lines[i] = lines[i].Split('=')[lines[i].Split('=').Length - 1];
						}
						
						// A trailing '\r' is accepted because Boolean.Parse and Int32.Parse ignore
						// surrounding whitespace.
						bool fullscreenOn = Boolean.Parse(lines[3]);
						int resolutionWidth = Int32.Parse(lines[1]);
						int resolutionHeight = Int32.Parse(lines[2]);
						int textureQuality = Int32.Parse(lines[4]);
						bool bloomOn = Boolean.Parse(lines[5]);
						bool aoOn = Boolean.Parse(lines[6]);
						// Sensitivity and brightness are saved rounded to whole numbers, so
						// Int32.Parse reads them.
						int mouseSensitivity = Int32.Parse(lines[9]);
						int brightness = Int32.Parse(lines[10]);


						// SETTING THE SETTINGS
						if(Screen.width != resolutionWidth || Screen.height != resolutionHeight)
								Screen.SetResolution(resolutionWidth, resolutionHeight, fullscreenOn);

						if(QualitySettings.masterTextureLimit != textureQuality)
								QualitySettings.masterTextureLimit = textureQuality;

						// A saved true leaves Bloom as it is; only false is applied.
						if(!bloomOn)
								Camera.main.GetComponent<Bloom>().enabled = false;

						Camera.main.GetComponent<SSAOEffect>().enabled = aoOn;

						Convenience.SetMouseSensitivity(mouseSensitivity);

						Convenience.SetBrightness(brightness);
				}
				else
				{
						// With no file present, the current settings are written to create it.
						SaveSettings(fileName);
				}
		}
}
