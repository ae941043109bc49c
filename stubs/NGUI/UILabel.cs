// Stand-in for NGUI's UILabel: a text widget; only the text and its colour are kept (nothing is drawn).
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
}
