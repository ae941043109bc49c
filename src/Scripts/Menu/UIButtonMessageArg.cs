using UnityEngine;

// Like NGUI's UIButtonMessage, but the message carries an int argument (a level, unit, slot or world index).
public class UIButtonMessageArg : MonoBehaviour {
	public GameObject target;		// defaults to this object
	public string functionName;		// empty: the button does nothing
	public int arg;

	void OnClick()
	{
		if( !enabled || string.IsNullOrEmpty(functionName) ) return;
		if( target == null ) target = gameObject;
		target.SendMessage(functionName, arg, SendMessageOptions.DontRequireReceiver);
	}
}
