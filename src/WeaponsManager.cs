/*
 * Tracks the tool the player holds, shows only that tool's model under WeaponsObject, and answers
 * static lookups for damage, range, animation and block-to-weapon mapping. SelectWeapon hides
 * every child except "Arm", then ActivateWeapon shows the chosen model and posts a HUD message.
 * SelectBlock stores the block type in a static shared by every instance, then equips Place.
 * DoWeaponAnimation acts only for the Blaster, firing a laser projectile.
 */
using UnityEngine;

public class WeaponsManager : MonoBehaviour {
	public Transform WeaponsObject;
	public Weapon SelectedWeapon = Weapon.None;
	/// <summary>
	/// Static, so it is shared across all WeaponsManager instances; it is read and written through
	/// CurrentBlockType.
	/// </summary>
	private static BlockType _currentBlockType;
	
	// Use this for initialization
	void Start () {
		SelectWeapon(Weapon.None);
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void SelectWeapon(Weapon weapon) {
		// Selecting the held weapon again toggles it off: with IronAxe held, SelectWeapon(IronAxe)
		// leaves None.
		if (SelectedWeapon == weapon) {
			weapon = Weapon.None;
		}
		SelectedWeapon = weapon;
		for( int i = 0; i < WeaponsObject.childCount; ++i ) {
			// "Arm" stays visible; every other child is hidden before one model is re-shown.
			if (WeaponsObject.GetChild(i).gameObject.name != "Arm") {
				WeaponsObject.GetChild(i).gameObject.SetActiveRecursively(false);
			}
		}
		ActivateWeapon(weapon);
	}
	
	private void ActivateWeapon(Weapon weapon) {
		if( weapon != Weapon.None ) {
			GameObject weaponObject = GetWeaponObject(weapon);
			if( weaponObject != null ) {
				weaponObject.SetActiveRecursively(true);
			}
			// The message appears even when GetWeaponObject returns null, as it does for Place,
			// which has no case there.
			GameObject.Find("HUD Message").GetComponent<HUDMessage>().ShowMessage("Equipped: "+weapon.ToString ());
		}
	}
	
	private GameObject GetWeaponObject(Weapon weapon) {
		switch(weapon) {
		// Stone and iron variants share one model, so only the name in the message differs.
		case Weapon.StoneShovel:
		case Weapon.IronShovel:
			return WeaponsObject.FindChild("Shovel").gameObject;
		case Weapon.StoneAxe:
		case Weapon.IronAxe:
			return WeaponsObject.FindChild("Axe").gameObject;
		case Weapon.StonePick:
		case Weapon.IronPick:
			return WeaponsObject.FindChild("Pick").gameObject;
		case Weapon.Blaster:
			return WeaponsObject.FindChild("Blaster").gameObject;
		}
		return null;
	}
	
	public void SelectBlock(BlockType type) {
		// Another block keeps Place equipped; only the same block again unequips it.
		if (SelectedWeapon == Weapon.Place && type != CurrentBlockType) {
			SelectedWeapon = Weapon.None;
		}
		CurrentBlockType = type;
		SelectWeapon(Weapon.Place);
	}
	
	public static BlockType CurrentBlockType {
		get {
			return _currentBlockType;
		}
		set {
			_currentBlockType = value;
		}
	}
	
	public static int GetWeaponDamageAgainstBlock(Weapon weapon, BlockType blockType) {
		// Baseline for any unlisted pairing: IronShovel on Dirt gives 4, on Stone falls through to
		// 1.
		int damage = 1;
		switch(weapon) {
		case Weapon.None:
		case Weapon.Blaster:
			return damage;
		case Weapon.StoneShovel:
		case Weapon.IronShovel:
			switch(blockType) {
			case BlockType.Grass:
			case BlockType.Dirt:
			case BlockType.JungleGrass:
				return weapon == Weapon.IronShovel ? 4 : 2;
			default:
				return damage;
			}
		case Weapon.StonePick:
			switch(blockType) {
			case BlockType.Stone:
			case BlockType.IronOre:
				return 2;
			default:
				return damage;
			}
		case Weapon.IronPick:
			switch(blockType) {
			case BlockType.Stone:
			case BlockType.IronOre:
				return 4;
			default:
				return damage;
			}
		case Weapon.StoneAxe:
			switch(blockType) {
			case BlockType.Wood:
				return 2;
			default:
				return damage;
			}
		case Weapon.IronAxe:
			switch(blockType) {
			case BlockType.Wood:
				return 4;
			default:
				return damage;
			}
		}
		return damage;
	}
	
	public static float GetWeaponDamageAgainstMob(Weapon weapon) {
		float damage = 1.5f;
		switch(weapon) {
		case Weapon.Blaster:
			// Only the Blaster differs; every other weapon, None included, does 1.5.
			return 3;
		}
		return damage;
	}
	
	public static float GetWeaponRange(Weapon weapon) {
		switch(weapon) {
		case Weapon.Blaster:
			// All weapons but the Blaster reach 12 units.
			return 50;
		}
		return 12;
	}
	
	public static Weapon GetWeaponForBlock(BlockType block) {
		switch(block) {
		case BlockType.StoneAxe: return Weapon.StoneAxe;
		case BlockType.IronAxe: return Weapon.IronAxe;
		case BlockType.StonePick: return Weapon.StonePick;
		case BlockType.IronPick: return Weapon.IronPick;
		case BlockType.Blaster: return Weapon.Blaster;
		case BlockType.IronShovel: return Weapon.IronShovel;
		case BlockType.StoneShovel: return Weapon.StoneShovel;
		}
		return Weapon.None;
	}
	
	public static string GetAnimationForWeapon(Weapon weapon) {
		switch(weapon) {
			case Weapon.Blaster: return "shoot";
			default: return "mine";
		}	
	}
	public void DoWeaponAnimation(Vector3 destination) {
		// Each axis drops by half a unit, so (3, 4, 5) becomes (2.5, 3.5, 4.5).
		destination = new Vector3(destination.x - 0.5f, destination.y - 0.5f, destination.z - 0.5f);
		if( SelectedWeapon == Weapon.Blaster ) {
			GetWeaponObject(SelectedWeapon).GetComponent<AudioSource>().Play();
			GameObject prefab = Resources.Load("Projectiles/Laser") as GameObject;
			// The laser spawns at the Blaster model's "Projectile Source" child with no rotation;
			// ShootTowards then aims it at the shifted destination.
			GameObject projectile = GameObject.Instantiate(prefab, GetWeaponObject(SelectedWeapon).transform.FindChild("Projectile Source").position, Quaternion.identity) as GameObject;
			projectile.GetComponent<Projectile>().ShootTowards(destination);
		}
	}
}
