/// <summary>
/// Nine tool choices with None first, so default(Weapon) is None.
/// </summary>
public enum Weapon {
	None,
	StoneShovel,
	IronShovel,
	StoneAxe,
	IronAxe,
	StonePick,
	IronPick,
	Blaster,
	Place
}
