/*
 * Holds the player's position, game state and health, and implements ISerializable so a formatter
 * can write and read these values under fixed keys. The deserialising constructor must read the
 * same key names that GetObjectData writes.
 */
using UnityEngine;
using System.Runtime.Serialization;

[System.Serializable]
public class SaveData : ISerializable
{
	public float playerPosX;
	public float playerPosY;
	public float playerPosZ;

	public int gameState;
	public int playerHealth;

	/// <summary>
	/// SaveLoad creates instances with this constructor and fills the fields directly.
	/// </summary>
	public SaveData()
	{
		// Default constructor
	}

	// Custom constructor
	public SaveData(SerializationInfo info, StreamingContext ctxt)
	{
		// These keys must match the ones in GetObjectData, or deserialisation fails.
		playerPosX = (float)info.GetValue("PlayerPositionX", typeof(float));
		playerPosY = (float)info.GetValue("PlayerPositionY", typeof(float));
		playerPosZ = (float)info.GetValue("PlayerPositionZ", typeof(float));
		gameState = (int)info.GetValue("GameState", typeof(int));
		playerHealth = (int)info.GetValue("PlayerHealth", typeof(int));
	}
	
	// Custom Serializer method
	public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
	{
		info.AddValue("PlayerPositionX", playerPosX);
		info.AddValue("PlayerPositionY", playerPosY);
		info.AddValue("PlayerPositionZ", playerPosZ);
		info.AddValue("GameState", gameState);
		info.AddValue("PlayerHealth", playerHealth);
	}
}
