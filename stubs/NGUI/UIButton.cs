// Stand-in for NGUI's UIButton: in NGUI it only tints its widget on hover/press; the game just holds a reference to it.
using UnityEngine;

public class UIButton : MonoBehaviour
{
}
