/*
 * Keeps one record per player and the index of the current player. Awake loads player 0's unit
 * slot ids and paint limit from PlayerPrefs. Each frame, Update raises the max currency of players
 * 0 and 1 whenever their currency goes past it. Lookups convert between an array index and a
 * player name.
 */
using UnityEngine;

public class PlayerDataManager : MonoBehaviour {


	public PlayerData[] playerData;
	public bool lockMaxPlayercurrency;
	public int currentPlayer;
	// Use this for initialization
	void Awake () {

		// Needs at least one entry in playerData, and Update reads index 1 as well, so the
		// Inspector array needs at least two.
		for( int i = 0; i < playerData[0].units.Length; i++)
			playerData[0].units[i] = PlayerPrefs.GetInt("Player_0_UnitSlot_" + i + "_UnitId");

		UpdatePlayerPaintTotal();
	}

	public void UpdatePlayerPaintTotal(){
		playerData[0].maxCurrency =  PlayerPrefs.GetInt("BattleBrush_Player_PaintLimit");
		// GetInt returns 0 for a missing key, so a stored 0 counts as unset. It is replaced with
		// the starting total, which is then saved.
		if(playerData[0].maxCurrency==0){
			playerData[0].maxCurrency = PlayerLevelConstants.playerStartingPaintTotal;
			PlayerPrefs.SetInt("BattleBrush_Player_PaintLimit", PlayerLevelConstants.playerStartingPaintTotal);
		}
	}

	public string GetPlayerIDName( int id ) {
		if( id >= 0 && id < playerData.Length )
		      return playerData[id].name;
		return "Invalid";
	}
	
	public int GetPlayerNameID( string name ) {
		for( int i = 0; i < playerData.Length; i++ ) {
			if( playerData[i].name == name )
				return i;
		}
		// -1 means no name matched, and GetPlayerIDName(-1) returns "Invalid".
		return -1;
	}
	
	public void ModifyCurrentPlayerCurrency( int mod ) {
		// currentPlayer is not range-checked here, and a negative mod lowers the currency with no
		// floor.
		playerData[currentPlayer].currency += mod;
	}
	
	public int GetCurrentPlayerCurrency() {
		return playerData[currentPlayer].currency;
	}
	
	public void SetAttackingPlayer( int playerID ) {
	}
	
	public void SetAttackingPlayer( string playerName ) {
		// The call runs for every entry with a matching name, not just the first one.
		for( int i = 0; i < playerData.Length; i++ ) {
			if( playerData[i].name == playerName )
				SetAttackingPlayer( i );
		}
	}
	
	void Update() {
		if( playerData[0].currency > playerData[0].maxCurrency ) {
			playerData[0].maxCurrency = playerData[0].currency;
		}
		

		if( playerData[1].currency > playerData[1].maxCurrency ) {
			playerData[1].maxCurrency = playerData[1].currency;
		}
	}
}
