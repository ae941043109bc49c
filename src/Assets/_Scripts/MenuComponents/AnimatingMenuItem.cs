using UnityEngine;

public class AnimatingMenuItem : MonoBehaviour
{
	public void SetAnimating(bool animating)
	{
		//if set animate true, play else stop
		if(animating)
		{
			if(this.animation)
			{
				animation.Play();
				animation.wrapMode = WrapMode.Loop;
			}
		}
		else
		{
			if(this.animation){
				 animation.Stop();
				 animation.wrapMode = WrapMode.Once;
				}
		}
	}	
}
