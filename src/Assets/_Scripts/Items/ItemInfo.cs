/*
 * Serializable item definitions edited in the Inspector. ItemManager hands an entry's type and
 * modifiers to each spawned Item.
 */
using UnityEngine;

[System.Serializable]
public class ItemInfo{	
	public string name;
	public ItemType type;
	public Modifier[] modifiers;
	public string description;
	public GameObject indicatorEffect;
}

[System.Serializable]
public class Modifier{
	public ModifierType type = ModifierType.Invalid;
	/// <summary>
	/// When true, value is a percent of the current amount, so 10 means 10%. When false, it is a
	/// flat amount.
	/// </summary>
	public bool percentage;
	public float value;
	public float timeOut;
	public string other;
}
