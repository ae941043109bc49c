/*
 * Every soundInterval seconds, spawns the audioEffect prefab at this transform and plays a random
 * clip from sounds on it.
 */
using UnityEngine;

public class DrumSoundcontroller : MonoBehaviour {
	
	public AudioClip[] sounds;
	
	public GameObject audioEffect;
	
	private float lastSound;
	
	public float soundInterval = 1.5f;
	
	void Update () {
		// lastSound starts at 0, so the first sound plays once Time.time passes soundInterval.
		if(lastSound + soundInterval < Time.time){
			GameObject gObj = Instantiate(audioEffect, transform.position, transform.rotation) as GameObject;
			// The int overload of Random.Range excludes its max, so every clip can be picked. An
			// empty array has no valid index.
			gObj.audio.clip = sounds[Random.Range(0, sounds.Length)];
			gObj.audio.Play();
			lastSound = Time.time;
		}	
	}
}
