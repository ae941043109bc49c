using UnityEngine;

public class SoundEvent : MonoBehaviour
{
		public AudioClip[] audioClip;
		public GameObject audioPlayer;
		
		public SoundEvent ()
		{
		}
		
		void PlaySound (int s)
		{
				GameObject AudioPlayer = Instantiate (audioPlayer, this.transform.position, this.transform.rotation) as GameObject;
				AudioPlayer.audio.clip = audioClip [s];
				AudioPlayer.audio.Play ();
		}
}
