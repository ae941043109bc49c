/*
 * Stretches this object's x scale at start by screen width over a 532 base: 798 gives 1.5.
 */
using UnityEngine;

public class ScaleUiForResolution : MonoBehaviour
{

    void Start()
    {
		float baseScreenWidth = 532.0f;		
		float curWidth = Screen.width;
		
		if(curWidth != baseScreenWidth)
		{
			float ratio = (curWidth - baseScreenWidth)/baseScreenWidth;
			
			this.transform.localScale = new Vector3(ratio + 1 , 1, 1);			
		}
		
    }
}
