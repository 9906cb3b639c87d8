/*
 * Each test gets its own instance, and the field initializer rebuilds the scene for it, so
 * equipment, the HUD and the Blaster's sound start fresh. The tests check which models are shown
 * and the HUD text after a selection, the static damage, range and animation rules, and firing.
 * Firing is run frame by frame through Example.RunLaser. TestScene's assembly attribute keeps
 * these tests from running alongside others, since CurrentBlockType and the scene are static.
 */
using UnityEngine;
using Xunit;

public class WeaponsManagerTests {
	private readonly WeaponsManager weapons = TestScene.Build();
	
	private bool Shown(string model) {
		return weapons.WeaponsObject.FindChild(model).gameObject.activeSelf;
	}
	
	private string HUD() {
		return GameObject.Find("HUD Message").GetComponent<HUDMessage>().Message;
	}
	
	[Fact]
	public void EquippingAToolShowsOnlyItsModel() {
		// Right after the scene's Start call, only Arm is shown.
		Assert.True(Shown("Arm"));
		Assert.False(Shown("Shovel") || Shown("Axe") || Shown("Pick") || Shown("Blaster"));
		
		weapons.SelectWeapon(Weapon.IronAxe);
		
		Assert.Equal("Equipped: IronAxe", HUD());
		// Arm stays shown next to the equipped tool's model.
		Assert.True(Shown("Arm") && Shown("Axe"));
		Assert.False(Shown("Shovel") || Shown("Pick") || Shown("Blaster"));
	}
	
	[Fact]
	public void ChoosingTheEquippedToolAgainUnequipsIt() {
		weapons.SelectWeapon(Weapon.StonePick);
		// Choosing the same weapon a second time returns to None.
		weapons.SelectWeapon(Weapon.StonePick);
		
		Assert.Equal(Weapon.None, weapons.SelectedWeapon);
		Assert.False(Shown("Pick"));
		Assert.True(Shown("Arm"));
	}
	
	[Fact]
	public void SelectingABlockEquipsPlace() {
		weapons.SelectWeapon(Weapon.Blaster);
		
		// A block switches any weapon to Place and hides the Blaster. A second block keeps Place
		// rather than toggling it off.
		weapons.SelectBlock(BlockType.Sandstone);
		
		Assert.Equal(BlockType.Sandstone, WeaponsManager.CurrentBlockType);
		Assert.Equal(Weapon.Place, weapons.SelectedWeapon);
		Assert.Equal("Equipped: Place", HUD());
		Assert.False(Shown("Blaster"));
		
		weapons.SelectBlock(BlockType.Stone);
		
		Assert.Equal(Weapon.Place, weapons.SelectedWeapon);
	}
	
	[Fact]
	public void ToolRules() {
		Assert.Equal(2, WeaponsManager.GetWeaponDamageAgainstBlock(Weapon.StoneShovel, BlockType.JungleGrass));
		Assert.Equal(2, WeaponsManager.GetWeaponDamageAgainstBlock(Weapon.StonePick, BlockType.IronOre));
		Assert.Equal(4, WeaponsManager.GetWeaponDamageAgainstBlock(Weapon.IronAxe, BlockType.Wood));
		// A wrong tool still deals 1, as the pick on wood shows.
		Assert.Equal(1, WeaponsManager.GetWeaponDamageAgainstBlock(Weapon.IronPick, BlockType.Wood));
		Assert.Equal(1, WeaponsManager.GetWeaponDamageAgainstBlock(Weapon.Blaster, BlockType.Stone));
		Assert.Equal(3, WeaponsManager.GetWeaponDamageAgainstMob(Weapon.Blaster));
		// An exact float compare is fine because 1.5 is exact in binary.
		Assert.Equal(1.5f, WeaponsManager.GetWeaponDamageAgainstMob(Weapon.StoneAxe));
		Assert.Equal(50, WeaponsManager.GetWeaponRange(Weapon.Blaster));
		Assert.Equal(12, WeaponsManager.GetWeaponRange(Weapon.Place));
		Assert.Equal("shoot", WeaponsManager.GetAnimationForWeapon(Weapon.Blaster));
		Assert.Equal("mine", WeaponsManager.GetAnimationForWeapon(Weapon.IronShovel));
		Assert.Equal(Weapon.IronShovel, WeaponsManager.GetWeaponForBlock(BlockType.IronShovel));
		Assert.Equal(Weapon.None, WeaponsManager.GetWeaponForBlock(BlockType.Sand));
	}
	
	[Fact]
	public void IronShovelDealsFourToGround() {
		Assert.Equal(4, WeaponsManager.GetWeaponDamageAgainstBlock(Weapon.IronShovel, BlockType.Dirt));
	}
	
	[Fact]
	public void BlasterShootsALaserThatFliesToTheTargetAndIsGone() {
		weapons.SelectWeapon(Weapon.Blaster);
		
		// The laser starts at the Projectile Source (0.5, 1.5, 0.5) and stops at (2.5, 3.5, 4.5),
		// half a unit short of the target on each axis.
		weapons.DoWeaponAnimation(new Vector3(3, 4, 5));
		
		Assert.True(weapons.WeaponsObject.FindChild("Blaster").GetComponent<AudioSource>().isPlaying);
		Assert.Equal(weapons.WeaponsObject.FindChild("Blaster").FindChild("Projectile Source").position, GameObject.Find("Laser(Clone)").transform.position);
		Assert.Equal(new Vector3(2.5f, 3.5f, 4.5f), Example.RunLaser().transform.position);
		// Once destroyed, the clone is no longer found in the scene.
		Assert.Null(GameObject.Find("Laser(Clone)"));
	}
	
	[Fact]
	public void OtherToolsShootNothing() {
		weapons.SelectWeapon(Weapon.IronPick);
		
		weapons.DoWeaponAnimation(new Vector3(3, 4, 5));
		
		Assert.Null(GameObject.Find("Laser(Clone)"));
		// The scene is new, so this AudioSource has never had Play called.
		Assert.False(weapons.WeaponsObject.FindChild("Blaster").GetComponent<AudioSource>().isPlaying);
	}
}
