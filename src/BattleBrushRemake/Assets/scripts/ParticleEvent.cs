/*
 * Spawns the effect prefab at index s at this object's pose, parented so it follows this object.
 */
using UnityEngine;

public class ParticleEvent : MonoBehaviour
{
		public GameObject[] particleEffects;

		void PlayParticleEffect (int s)
		{
				GameObject particleEffect = Instantiate (particleEffects [s], this.transform.position, this.transform.rotation) as GameObject;
				particleEffect.transform.parent = this.transform;
		}
}
