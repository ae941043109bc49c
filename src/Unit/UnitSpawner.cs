/*
 * Sets up units already in the scene at start and instantiates new ones, deriving each unit's
 * owner, enemy, facing direction and attacking flag from player data before passing them to the
 * unit. Units created through AddUnit are also registered with UnitManager; scene units found in
 * Start are only set up.
 */
using UnityEngine;

public class UnitSpawner : MonoBehaviour {

    public PlayerDataManager dataManager;
    UnitManager unitManager;
    GameManager gameManager;

	void Start () {
        gameManager = gameObject.GetComponent<GameManager>();
        unitManager = gameObject.GetComponent<UnitManager>();

        GameObject[] units = GameObject.FindGameObjectsWithTag("Unit");
        for (int i = 0; i < units.Length; i++)
        {
            Unit newUnit = units[i].GetComponent<Unit>();
            SetupUnit(newUnit);
        }
	}

    void SetupUnit(Unit unit)
    {
        if (unit)
        {
            string ownerStr = unit.owner;
            // Only the owner string "0" maps to player 0 with enemy 1; any other string maps to
            // player 1 with enemy 0.
            int enemy = (ownerStr == "0") ? 1 : 0;
            int owner = (ownerStr == "0") ? 0 : 1;
            
            int ownerFacingDir = dataManager.playerData[owner].zDir;
            bool ownerAttacking = dataManager.playerData[owner].attacking;

            unit.SetupUnit(owner, enemy, ownerFacingDir, ownerAttacking, UnitStateManager.UnitState.UnitIdle, dataManager, unitManager);
        }
    }

    void SetupUnit(Unit unit, int owner)
    {
        if (unit)
        {
            // Any owner other than 0 gets enemy 0.
            int enemy = (owner == 0) ? 1 : 0;

            int ownerFacingDir = dataManager.playerData[owner].zDir;
            bool ownerAttacking = dataManager.playerData[owner].attacking;

            unit.SetupUnit(owner, enemy, ownerFacingDir, ownerAttacking, UnitStateManager.UnitState.UnitIdle, dataManager, unitManager);
        }
    }

    public void AddUnit(GameObject prefab, Vector3 pos)
    {
        if (prefab)
        {
            // The prefab is checked for a Unit before instantiating, and the spawn height is
            // forced to 0.
            Unit newUnit = prefab.GetComponent<Unit>();
            if (newUnit)
            {
                newUnit = ((GameObject)Instantiate(prefab, new Vector3(pos.x, 0, pos.z), Quaternion.identity)).GetComponent<Unit>();
                // The owner name goes through the string overload, so the unit is set up as player
                // 0 only if the name is "0", while registration uses the currentPlayer index.
                newUnit.owner = dataManager.GetPlayerIDName(dataManager.currentPlayer);
                SetupUnit(newUnit);
                unitManager.AddUnit(newUnit.gameObject, dataManager.currentPlayer);
            }
        }
    }

    public void AddUnit(GameObject prefab, Vector3 pos, int owner)
    {
        if (prefab)
        {
            Unit newUnit = prefab.GetComponent<Unit>();
            if (newUnit)
            {
                newUnit = ((GameObject)Instantiate(prefab, new Vector3(pos.x, 0, pos.z), Quaternion.identity)).GetComponent<Unit>();
                newUnit.owner = owner.ToString();
                SetupUnit(newUnit, owner);
                unitManager.AddUnit(newUnit.gameObject, owner);

                // In solo-versus-AI mode new units attack-move by default and give no kill paint
                // reward, and player 1's units show an indicator; in other modes they start idle.
                if (gameManager.gameMode == GameManager.GameMode.SoloVsAI)
                {
                    newUnit.RestrictSplatSphereDist();
                    newUnit.stats.killPaintReward = 0;
                    newUnit.SetAttackMove();
                    newUnit.SetBaseState(UnitStateManager.UnitState.UnitAttackMoving);
                    if (owner == 1)
                        newUnit.ShowIndicator();
                   
                }
                else
                    newUnit.SetBaseState(UnitStateManager.UnitState.UnitIdle);
            }
        }
    }

}
