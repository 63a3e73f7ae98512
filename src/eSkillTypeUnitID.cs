/// <summary>
/// ユニットスキル種類
/// </summary>
public enum eSkillTypeUnitID
{
	/// <summary>
	/// None is 0 and later names count up implicitly, so PerfectShield is 29. Reordering or
	/// inserting entries changes every later value.
	/// </summary>
	None = 0,
	PowerupUnit,
	PowerupElement,
	PowerupByDefeatEnemy,
	SupportElement,
	Heal,
	Defenseup,
	SupportHealing,
	DietUnit,
	ScaledownUnit,
	Poison,
	Connective,
	DisplayCatchpoint,
	SpreadAttack,
	SuicideAttack,
	HpReferenceAttack,
	HpAbsorb,
	SummonBomb,
	SummonHealball,
	SummonConnectionball,
	SummonPowerstone,
	SummonWeightstone,
	SummonShuffleball,
	SummonGiantball,
	SummonControllball,
	PercentageAttack,
	FeverPromotion,
	EnemyTurnExtension,
	Penetration,
	PerfectShield,
}
