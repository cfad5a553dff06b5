/*
 * Saves and loads a binary file in the data folder: a format tag string, then three position
 * floats and two ints in a fixed order. Load reads the values only if the tag matches, then places
 * the player, or puts them at the SpawnPoint in debug mode, and passes health and game state to
 * Convenience. The camera is fixed whether or not a save was read. The binder resolves serialised
 * type names against the running assembly, whatever assembly name was recorded.
 */
using System.IO;
using System.Runtime.Serialization;
using UnityEngine;

public sealed class VersionDeserializationBinder : SerializationBinder 
{ 
	public override System.Type BindToType( string assemblyName, string typeName )
	{ 
		if ( !string.IsNullOrEmpty( assemblyName ) && !string.IsNullOrEmpty( typeName ) ) 
		{ 
			System.Type typeToDeserialize = null; 
			
			// Replacing the recorded assembly name lets types resolve even when the stored
			// assembly identity differs from the running one.
			assemblyName = System.Reflection.Assembly.GetExecutingAssembly().FullName; 
			
			// The following line of code returns the type. 
			typeToDeserialize = System.Type.GetType( string.Format( "{0}, {1}", typeName, assemblyName ) ); 
			
			return typeToDeserialize; 
		} 
		
		// A missing assembly or type name resolves to no type.
		return null; 
	}
}

public class SaveLoad
{
	/// <summary>
	/// Written first in every save; files starting with any other string are ignored on load.
	/// </summary>
	private const string saveFormatTag = "SaveGame1";

	/// <summary>
	/// Set once in a static initializer; calling the parameterless Save and Load uses this path.
	/// </summary>
	public static string currentFilePath = Application.dataPath + "/SaveGame.sav";

	public static void Save()
	{
		Save(currentFilePath);
	}

	public static void Save(string filePath)
	{
		SaveData saveData = new SaveData();
		Vector3 playerPos = GameObject.FindGameObjectWithTag("Player").transform.position;
		saveData.playerPosX = playerPos.x;
		saveData.playerPosY = playerPos.y;
		saveData.playerPosZ = playerPos.z;
		saveData.gameState = Convenience.GetGameState();
		saveData.playerHealth = Convenience.GetPlayerHealth();

		// Save the data
		Stream stream = File.Open(filePath, FileMode.Create); 
		BinaryWriter writer = new BinaryWriter(stream);
		// Write order must match the read order in Load: string, three Singles, then two Int32s.
		writer.Write(saveFormatTag);
		writer.Write(saveData.playerPosX);
		writer.Write(saveData.playerPosY);
		writer.Write(saveData.playerPosZ);
		writer.Write(saveData.gameState);
		writer.Write(saveData.playerHealth);
		writer.Flush();
		stream.Close(); 
	}

	public static void Load()
	{
		Load(currentFilePath);
	}

	public static void Load(string filePath)
	{
		SaveData saveData = new SaveData();
		// Load the data
		if (File.Exists(filePath))
		{
			Stream stream = File.Open(filePath, FileMode.Open); 
			BinaryReader reader = new BinaryReader(stream);
			// The values are read only after the tag matches, so any other file leaves the player
			// untouched.
			bool isValidSave = reader.ReadString() == saveFormatTag;
			if (isValidSave)
			{
				saveData.playerPosX = reader.ReadSingle();
				saveData.playerPosY = reader.ReadSingle();
				saveData.playerPosZ = reader.ReadSingle();
				saveData.gameState = reader.ReadInt32();
				saveData.playerHealth = reader.ReadInt32();
			}
			// The stream is closed before the loaded values are applied.
			stream.Close(); 
			
			if (isValidSave)
			{
				// Check for Debug mode
				if (Convenience.GetIsDebugMode())
				{
					// Debug mode, set the player to the default spawn point
					GameObject.FindGameObjectWithTag("Player").transform.position = GameObject.FindGameObjectWithTag("SpawnPoint").transform.position;
				}
				else
				{
					// Regular mode, use save file
					GameObject.FindGameObjectWithTag("Player").transform.position = new Vector3(saveData.playerPosX, saveData.playerPosY, saveData.playerPosZ);
				}
				// Health and game state are restored in both debug and regular mode.
				Convenience.SetPlayerHealth(saveData.playerHealth);
				Convenience.SetGameState(saveData.gameState);
			}
		}
		// Runs even when no file exists or the tag does not match.
		Convenience.FixCameraPosition();
	}

}
