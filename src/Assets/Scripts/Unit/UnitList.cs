using UnityEngine;

// Every unit of the game, in id order (SpawnController, the menu and the palette read it).
public class UnitList : MonoBehaviour
{
	public UnitData[] unitList;
}
