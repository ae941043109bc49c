// What an item's modifier changes.
public enum ModifierType
{
	Invalid,
	Hp,
	AttackPower,
	MovementSpeed,
	AttackSpeed,
	PaintCost,
	Player_Paint,
	Player_Hp,
	Other
}
