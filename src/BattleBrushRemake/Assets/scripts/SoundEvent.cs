/*
 * Spawns a copy of audioPlayer at this object's pose, gives it clip s, and plays it.
 */
using UnityEngine;

public class SoundEvent : MonoBehaviour
{
		public AudioClip[] audioClip;
		public GameObject audioPlayer;
		
		void PlaySound (int s)
		{
				GameObject soundObject = Instantiate (audioPlayer, this.transform.position, this.transform.rotation) as GameObject;
				soundObject.audio.clip = audioClip [s];
				soundObject.audio.Play ();
		}
}
