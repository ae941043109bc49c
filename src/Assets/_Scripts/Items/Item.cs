/*
 * Applies an item's modifiers once and then removes the item. ItemManager calls the setters first
 * and then Activate. Activate sends each modifier through ApplyModifier, which branches on
 * itemType. Only the one-shot branch changes any state: it adds paint or HP to the current player
 * in dataManager. The other branches make no changes.
 */
using UnityEngine;

public class Item : MonoBehaviour {

	private Modifier[] modifiers;
	private int ownerID;
	private PlayerDataManager dataManager;
	private UnitManager unitManager;
	private ItemType itemType;
	private GameObject effectIndicator;

	public void SetType( ItemType t ) { 
		itemType = t; 
	}
	public void SetDataManager( PlayerDataManager dataMan ) { 	dataManager = dataMan; }
	public void SetUnitManager( UnitManager unitMan ) { unitManager = unitMan; }
	public void SetOwner( int owner ) {	ownerID = owner; }
	public void SetIndicator( GameObject effectInd ) { effectIndicator = effectInd; }
	public void SetModifiers( Modifier[] mod ) { modifiers = mod; }

	public void Activate()
	{
		// modifiers and dataManager must be set before this point, because both are used here.
		foreach(Modifier modifier in modifiers)		ApplyModifier(modifier);
		// Unity waits until the end of the frame to destroy the object, so every modifier above
		// has already been applied.
		Destroy(this.gameObject);
	}

	public void ApplyModifier( Modifier modifier )
	{
		switch ( itemType )
		{
			case ItemType.OneShotEffect: ApplyOneShotModifier( modifier ); break;
			
			case ItemType.Global_UnitBuff: break;
			
			case ItemType.Global_EnemyUnitBuff: ApplyGlobalEnemyUnitBuff( modifier ); break;
			
			case ItemType.Global_AlliedUnitBuff: ApplyGlobalAlliedUnitBuff( modifier ); break;
			
			case ItemType.Paintable_UnitBuff: break;
			
			case ItemType.Paintable_Environment: break; 
			
			case ItemType.Invalid: break;
		}
	}
		
	public void ApplyGlobalAlliedUnitBuff( Modifier modifier )
	{
		switch( modifier.type )
		{
			case ModifierType.Hp: break;
			case ModifierType.AttackPower: break;
			case ModifierType.MovementSpeed: break;
			case ModifierType.AttackSpeed: break;
			case ModifierType.PaintCost: break;
		}
	}
	
	public void ApplyGlobalEnemyUnitBuff( Modifier modifier ){
				switch( modifier.type )
		{
			case ModifierType.Hp: break;
			case ModifierType.AttackPower: break;
			case ModifierType.MovementSpeed: break;
			case ModifierType.AttackSpeed: break;
			case ModifierType.PaintCost: break;
		}
	}

	public void ApplyOneShotModifier( Modifier modifier )
	{

		switch( modifier.type )
		{
			case ModifierType.Player_Paint: 
				// With percentage on, value 10 and currency 250, this adds (int)(250*0.1) = 25.
				// With percentage off, it adds 10. The cast truncates toward zero.
				dataManager.playerData[dataManager.currentPlayer].currency += (int)(modifier.percentage ? dataManager.playerData[dataManager.currentPlayer].currency  * (modifier.value*0.01f): modifier.value); break;
			case ModifierType.Player_Hp:
				dataManager.playerData[dataManager.currentPlayer].currentHP +=(int) (modifier.percentage ? dataManager.playerData[dataManager.currentPlayer].currentHP * (modifier.value*0.01f) : modifier.value);
				// A heal is clamped to totalHP. A negative value has no lower bound here.
				if(dataManager.playerData[dataManager.currentPlayer].currentHP > dataManager.playerData[dataManager.currentPlayer].totalHP)
					dataManager.playerData[dataManager.currentPlayer].currentHP = dataManager.playerData[dataManager.currentPlayer].totalHP;
				break;
			case ModifierType.Other: break;
		}
	}

}
