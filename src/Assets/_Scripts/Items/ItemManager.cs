/*
 * Spawns the item prefab for the selected itemInfo entry and activates it at once. It passes in
 * the PlayerDataManager and UnitManager that Start finds on the same GameObject.
 */
using UnityEngine;

public class ItemManager : MonoBehaviour {

	public ItemInfo[] itemInfo;
	public GameObject itemPrefab;
	public int currentItem;
	
	private PlayerDataManager dataManager;
	private UnitManager unitManager;

	void Start () {
		dataManager = this.gameObject.GetComponent<PlayerDataManager>();
		unitManager = this.gameObject.GetComponent<UnitManager>();
	}
	
	public void UseItem( Vector3 pos, int owner )
	{
		// currentItem must index itemInfo, and the prefab must carry an Item component. UseItem
		// must run after Start, or the managers passed in are still null.
		GameObject itemObj = Instantiate(itemPrefab, pos, Quaternion.identity) as GameObject;
		Item item = itemObj.GetComponent<Item>();
		item.SetType( itemInfo[currentItem].type );
		item.SetDataManager( dataManager );
		item.SetUnitManager( unitManager );
		item.SetModifiers( itemInfo[currentItem].modifiers );
		item.SetOwner( owner );
		item.Activate();
	}
	
}
