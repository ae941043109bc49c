/*
 * Plays a three-stage brush animation on Start. The brush moves to the paint-start anchor, then
 * moves to the done anchor while the slider fills from 0 to 1, then exits to the ending anchor.
 * The tweens run as separate coroutines, so each stage waits with WaitForSeconds for the same
 * duration as its tween.
 */
using UnityEngine;
using System.Collections;

public class BrushPainting : MonoBehaviour {

	public Transform brushStartingAnchor, startPaintingAnchor, donePaintingAnchor, brushEndingAnchor, brush;
	public UISlider uiSlider;
	public float enterExitTime = 1.0f, paintingTime = 0.5f;
	
	
	void Start () 
	{
		StartAnim ();
	}
	public void StartAnim() 
	{
		StartCoroutine(AnimatePainting());
	}
	
	IEnumerator AnimatePainting()
	{
		// The slider and brush are reset first, so each run starts empty and from the starting
		// anchor.
		uiSlider.sliderValue = 0.0f;
		brush.position =  brushStartingAnchor.position;
		StartCoroutine( TweenTransToPos( enterExitTime, brush, startPaintingAnchor.position) );
		
		yield return( new WaitForSeconds( enterExitTime )); 
		StartCoroutine( TweenSlider( 0.0f, 1.0f, paintingTime, uiSlider ) );
		StartCoroutine( TweenTransToPos( paintingTime, brush, donePaintingAnchor.position) );
		
		yield return( new WaitForSeconds( paintingTime )); 
		StartCoroutine( TweenTransToPos( enterExitTime, brush, brushEndingAnchor.position) );
		yield return( new WaitForSeconds( enterExitTime )); 
	}

	IEnumerator TweenSlider ( float from, float to, float time, UISlider slider ) {
		float tweenStartTime = Time.time;
		while(tweenStartTime + time > Time.time){
			// T is the fraction of time elapsed. For example, with time 0.5 and 0.2 s gone, T = 1
			// - 0.3/0.5 = 0.4.
			float T = 1.0f - ((tweenStartTime + time) - Time.time)/time;
			T = Mathf.Clamp( T, 0.0f, 1.0f );
			slider.sliderValue = Mathf.Lerp( from, to, T );
			yield return( null );
		}
		// The loop stops once the time has run out, so the end value is set exactly here. With
		// time 0 the loop is skipped and the slider jumps straight to the end value.
		slider.sliderValue = to;
	}
	IEnumerator TweenTransToPos( float time, Transform trans, Vector3 target )
	{
		float tweenStartTime = Time.time;
		// The start position is captured once, so the lerp runs from a fixed origin rather than
		// from the position it moved to last frame.
		Vector3 transStartPos = trans.position;
		
		while(tweenStartTime + time > Time.time)
		{
			float T = 1.0f - ((tweenStartTime + time) - Time.time)/time;
			T = Mathf.Clamp( T, 0.0f, 1.0f );
			trans.position = Vector3.Lerp( transStartPos, target, T );
			yield return( null );
		}
		trans.position = target;
	}
}
