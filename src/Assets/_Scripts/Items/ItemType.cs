// How an item acts (Item.ApplyModifier).
public enum ItemType
{
	OneShotEffect,
	Global_UnitBuff,
	Global_EnemyUnitBuff,
	Global_AlliedUnitBuff,
	Paintable_UnitBuff,
	Paintable_Environment,
	Invalid
}
