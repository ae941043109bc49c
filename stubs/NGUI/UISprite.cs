// Stand-in for NGUI's UISprite: an atlas sprite widget; only the sprite's name and its tint are kept (nothing is drawn).
using UnityEngine;

public class UISprite : MonoBehaviour
{
	public string spriteName = "";
	public Color color = Color.white;
}
