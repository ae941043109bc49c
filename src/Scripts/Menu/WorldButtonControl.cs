using UnityEngine;

// On the level select container: one level page and one selection button per world, in world order.
public class WorldButtonControl : MonoBehaviour {
	public GameObject worlds;				// children carry WorldContainer
	public GameObject worldSelectionButtons;	// children carry WorldSelectionContainer

	private int currentWorld;

	public int GetWorldCount() { return worlds.transform.childCount; }
	public int GetCurrentWorld() { return currentWorld; }

	public WorldContainer GetWorldContainer(int world)
	{
		return worlds.transform.GetChild(world).GetComponent<WorldContainer>();
	}

	public WorldSelectionContainer GetWorldSelectionContainer(int world)
	{
		return worldSelectionButtons.transform.GetChild(world).GetComponent<WorldSelectionContainer>();
	}

	public void SetCurrentWorldButton(int world)
	{
		currentWorld = world;
	}

	// shows world's levels, hides the other worlds
	public void WorldSelected(int world)
	{
		SetCurrentWorldButton(world);
		for( int i = 0; i < worlds.transform.childCount; i++ )
		{
			worlds.transform.GetChild(i).gameObject.SetActive(i == world);
		}
	}
}
