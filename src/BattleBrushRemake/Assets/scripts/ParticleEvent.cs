using UnityEngine;

public class ParticleEvent : MonoBehaviour
{
		public GameObject[] particleEffects;

		public ParticleEvent ()
		{
		}

		void PlayParticleEffect (int s)
		{
				GameObject ParticleEmitter = Instantiate (particleEffects [s], this.transform.position, this.transform.rotation) as GameObject;
				ParticleEmitter.transform.parent = this.transform;
		}
}
