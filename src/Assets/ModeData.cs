/*
 * ModeData is an empty serializable base for mode data. MultiplayerPassAndPlayData adds the
 * pass-and-play clips, light, timings and paint per turn, and BaseGameMode.SetData accepts it.
 */
using UnityEngine;

// Base of the data a game mode is given by the GameManager.
[System.Serializable]
public class ModeData
{
}

[System.Serializable]
public class MultiplayerPassAndPlayData : ModeData
{
	public AudioClip[] music;
	public AudioClip brushBrushingAudio;
	public AudioClip outOfPaintAudio;

	public bool lockMaxPlayercurrency = false;
	public Light light;
	public float fadeTime = 1.0f;
	/// <summary>
	/// Defaults to 1000; a value saved with the scene replaces it.
	/// </summary>
	public int paintPerTurn = 1000;

	public AudioClip beginMatchSound;
	public AudioClip attackPhaseSound;
	public AudioClip incomingAttackSound;
	public AudioClip defensePhaseSound;
	public AudioClip winSound;

	public float showAttackingForcesTime = 3.0f;
	public GameObject quickAttackerCamBorderHack;
	public float defendingForcesChargeWait = 1.0f;
	public float destroyUnitsDelay = 1.0f;
}
