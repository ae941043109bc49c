// Stand-in for NGUI's UIButtonMessage: on a click (OnClick, as Host.Click delivers it) sends functionName,
// without argument, to target (its own object when none is set). Disabled, or with no function name, it does nothing.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		(target != null ? target : gameObject).SendMessage(functionName, SendMessageOptions.DontRequireReceiver);
	}
}
