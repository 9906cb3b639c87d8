/*
 * Reads the world name from the first argument into PlayerPrefs, builds the scene once, then runs
 * each line from standard input as a command until input ends. Run picks a command by its first
 * word and uses the shared static weapons and cache. The cache stays null until a "new" or "load"
 * line, so cache commands before that throw and the error is printed. The tests call the public
 * BuildScene and RunLaser, so they build the same scene and fly lasers the same way.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

// Does the engine's part: builds the scene, calls the scripts as the engine would and takes
// typed commands, one a line, printing a line of what came back.
public class Example {
	private static WeaponsManager weapons;
	private static BlockCache cache;
	
	static void Main(string[] args) {
		// With no argument this throws before the loop starts. The "save" command builds the path
		// it reports from this name.
		PlayerPrefs.SetString("WorldName", args[0]);
		weapons = BuildScene();
		string line;
		while ((line = Console.ReadLine()) != null) {
			try {
				string result = Run(line.Split(' '));
				// Run returns null for "new" and "load", so those lines print nothing.
				if (result != null) {
					Console.WriteLine(result);
				}
			} catch (Exception e) {
				// A bad number, a name not in the enum, or a cache command before "new"/"load" is
				// printed this way, and the loop goes on.
				Console.WriteLine(e.GetType().Name + ": " + e.Message);
			}
		}
	}
	
	// The scene the scripts expect; the player's WeaponsManager is started as the engine does.
	public static WeaponsManager BuildScene() {
		new GameObject("World").AddComponent<World>();
		new GameObject("HUD Message").AddComponent<HUDMessage>();
		GameObject player = new GameObject("Player");
		GameObject tools = new GameObject("Weapons");
		tools.transform.parent = player.transform;
		// Equipped walks these children in this order, so shown models are listed as Arm, Shovel,
		// Axe, Pick, Blaster.
		foreach (string name in new[] { "Arm", "Shovel", "Axe", "Pick", "Blaster" }) {
			new GameObject(name).transform.parent = tools.transform;
		}
		Transform blaster = tools.transform.FindChild("Blaster");
		blaster.gameObject.AddComponent<AudioSource>();
		GameObject source = new GameObject("Projectile Source");
		source.transform.parent = blaster;
		// The tests expect a fired laser to start at this point.
		source.transform.position = new Vector3(0.5f, 1.5f, 0.5f);
		GameObject laser = new GameObject("Laser");
		laser.AddComponent<Projectile>();
		// The template stays in the scene as "Laser". The Instantiate stub names each copy
		// "Laser(Clone)", which is the name "fire" and RunLaser look for.
		Resources.Add("Projectiles/Laser", laser);
		WeaponsManager manager = player.AddComponent<WeaponsManager>();
		manager.WeaponsObject = tools.transform;
		player.SendMessage("Start");
		return manager;
	}
	
	// Runs frames until the laser is gone, as the engine does; the last position is where it ended.
	public static GameObject RunLaser() {
		// The reference is taken before the loop because Find stops returning the laser once it is
		// destroyed, while the object keeps its final position.
		GameObject laser = GameObject.Find("Laser(Clone)");
		// At Projectile.Speed 40 each frame moves the laser 0.8 units. From (0.5, 1.5, 0.5) to
		// (2.5, 3.5, 4.5) is about 4.9 units, so it arrives on the 7th frame.
		Time.deltaTime = 0.02f;
		// The loop ends only when Projectile.Update reaches the destination and destroys the
		// laser.
		while (GameObject.Find("Laser(Clone)") != null) {
			laser.SendMessage("Update");
		}
		return laser;
	}
	
	private static string Run(string[] p) {
		switch (p[0]) {
		case "new":
			// Replaces any earlier cache without saving it.
			cache = new BlockCache(int.Parse(p[1]));
			return null;
		case "load":
			cache = new BlockCache();
			cache.Load();
			return null;
		case "save":
			cache.Save();
			return "saved " + BlockCache.GetDocumentsPath() + PlayerPrefs.GetString("WorldName") + "_" + BlockCache.filename_blocks;
		case "chunk":
			// p[1] to p[3] give the chunk origin. The counts are ordered by enum value, followed
			// by how many chunk origins are queued for redraw.
			byte[] blocks = cache.GetChunkData(At(p));
			return string.Join(", ", blocks.GroupBy(b => (BlockType)b).OrderBy(g => g.Key).Select(g => g.Key + " " + g.Count()))
				+ "; TerrainToDrawList: " + GameObject.Find("World").GetComponent<World>().TerrainToDrawList.Count;
		case "get":
			return ((BlockType)cache.GetBlock(At(p))).ToString();
		case "set":
			// The block name is the fifth word, after the three coordinates.
			cache.SetBlock(At(p), (byte)Enum.Parse<BlockType>(p[4]));
			return "set";
		case "flush":
			cache.Flush(At(p));
			return "flushed";
		case "weapon":
			weapons.SelectWeapon(Enum.Parse<Weapon>(p[1]));
			return Equipped();
		case "block":
			weapons.SelectBlock(Enum.Parse<BlockType>(p[1]));
			return Equipped() + "; block: " + WeaponsManager.CurrentBlockType;
		case "rules":
			Weapon weapon = Enum.Parse<Weapon>(p[1]);
			// Invariant culture prints 1.5 with a dot under any locale.
			return "block damage " + WeaponsManager.GetWeaponDamageAgainstBlock(weapon, Enum.Parse<BlockType>(p[2]))
				+ ", mob damage " + WeaponsManager.GetWeaponDamageAgainstMob(weapon).ToString(CultureInfo.InvariantCulture)
				+ ", range " + WeaponsManager.GetWeaponRange(weapon) + ", animation " + WeaponsManager.GetAnimationForWeapon(weapon);
		case "tool":
			return WeaponsManager.GetWeaponForBlock(Enum.Parse<BlockType>(p[1])).ToString();
		case "fire":
			weapons.DoWeaponAnimation(At(p));
			GameObject laser = GameObject.Find("Laser(Clone)");
			if (laser == null) {
				return "no laser was shot";
			}
			// The start is read before RunLaser moves the laser.
			string start = laser.transform.position.ToString();
			// The AudioSource stub never clears isPlaying, so after the first shot this stays
			// true.
			return "sound played: " + weapons.WeaponsObject.FindChild("Blaster").GetComponent<AudioSource>().isPlaying
				+ "; laser from " + start + " to " + RunLaser().transform.position;
		}
		// An empty line gets here too, since Split gives one empty word.
		return "unknown command: " + p[0];
	}
	
	/// <summary>
	/// Invariant culture reads "0.5" the same under any locale. Fewer than three coordinates throws
	/// an IndexOutOfRangeException, which Main prints.
	/// </summary>
	private static Vector3 At(string[] p) {
		return new Vector3(float.Parse(p[1], CultureInfo.InvariantCulture), float.Parse(p[2], CultureInfo.InvariantCulture), float.Parse(p[3], CultureInfo.InvariantCulture));
	}
	
	private static string Equipped() {
		// The last text the HUD was given, such as "Equipped: IronAxe".
		string hud = GameObject.Find("HUD Message").GetComponent<HUDMessage>().Message;
		string shown = "";
		for (int i = 0; i < weapons.WeaponsObject.childCount; ++i) {
			GameObject model = weapons.WeaponsObject.GetChild(i).gameObject;
			// Only direct children of Weapons are checked.
			if (model.activeSelf) {
				shown += " " + model.name;
			}
		}
		return "selected: " + weapons.SelectedWeapon + "; HUD: " + hud + "; shown:" + shown;
	}
}
