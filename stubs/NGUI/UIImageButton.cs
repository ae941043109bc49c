// Stand-in for NGUI's UIImageButton: in NGUI it only swaps its sprite on hover/press; the game just holds a reference to it.
using UnityEngine;

public class UIImageButton : MonoBehaviour
{
}
