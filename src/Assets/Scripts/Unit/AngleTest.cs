/*
 * Each frame, turns the 0–180 angle to a target into a 0–360 facing, mirrors the sprite on one
 * half, and passes the angle and the moving and attacking flags to the Animator.
 */
using UnityEngine;

public class AngleTest : MonoBehaviour
{	
	public Transform target;
	public Animator sprite;
	public bool moving;
	public bool attacking;
	public bool showDebug;
	
	private float prevAngle;
	
	private Vector3 invertedScale;
	private Vector3 baseScale;
	
	void Start() {
		baseScale = new Vector3(sprite.transform.localScale.x, sprite.transform.localScale.y, sprite.transform.localScale.z);
		invertedScale = new Vector3(-baseScale.x, sprite.transform.localScale.y, sprite.transform.localScale.z);
	}
	
	void Update ()
	{
		float angle = Vector3.Angle((target.position - transform.position).normalized, transform.forward);
		if(target.position.x > transform.position.x) {
			// For a target on the right, the angle becomes 360 minus itself, so 30 turns into 330
			// and lands in the half that keeps the base scale.
			angle = 180 - angle + 180;
		}
		
		if(angle < 180) {
			sprite.transform.localScale = invertedScale;
		}else{
			sprite.transform.localScale = baseScale;
		}
		if(showDebug) {
			if(angle < 180) {
				Debug.Log("inverted");	
			}
			Debug.Log(angle);
		}
			 sprite.SetFloat("Direction", angle);
			 sprite.SetBool("Moving", moving);
			 sprite.SetBool("Attacking", attacking);
	}
}
