/*
 * Gives particles from a legacy ParticleAnimator one fixed color over their lifetime, keeping the
 * same number of color keys.
 */
using UnityEngine;

public class ColorEffect : MonoBehaviour
{
	public ParticleAnimator particleAnimator;
	
	public void SetParticleColor( Color col ) {
		Color[] animatedColors = new Color[particleAnimator.colorAnimation.Length];
		for( int i =0; i< animatedColors.Length; i++ ) {
			animatedColors[i] = col;
		}
		particleAnimator.colorAnimation = animatedColors;
	}
}
