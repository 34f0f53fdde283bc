// The start: it does the engine's part for the project's scripts. It builds the scene that ZombieControl's
// public fields expect, filled as the engine's inspector would, and a player with FPSWalkeriPhone; it runs
// frames of the stand-in engine (stubs/) at one fixed step and takes one command a line (see README).
// Art is blank placeholders, each object named after the field that holds it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

public class Scene {
	/// <summary>
	/// Every frame advances engine time by this fixed step, and Wait turns seconds into frames by
	/// rounding: 0.1 s / (1/30 s) = 3 frames and 1.5 s gives 45.
	/// </summary>
	public const float Step = 1f / 30f;
	public readonly ZombieControl control;
	public readonly FPSWalkeriPhone walker;
	readonly TextWriter output;
	/// <summary>
	/// Objects made through Show, in creation order; Status lists the ones active in the hierarchy,
	/// so objects made with new GameObject never appear there.
	/// </summary>
	readonly List<GameObject> shown = new List<GameObject>();
	/// <summary>
	/// Press looks up the action here by object name, so only objects made through Button can be
	/// pressed.
	/// </summary>
	readonly Dictionary<string, Action> buttons = new Dictionary<string, Action>();
	/// <summary>
	/// Set only for the length of a walk command, so the walker's CustomUpdate runs in those frames
	/// alone.
	/// </summary>
	bool walking;
	/// <summary>
	/// The touch fed to Input each frame: it is Began on its first frame and Stationary after that,
	/// and it is dropped after the one frame in which it is Ended.
	/// </summary>
	Touch? finger;

	static readonly string[] parts = { "Head", "Body", "ArmLeft", "ArmRight", "LegLeft", "LegRight" };
	// x, y, width, height of each part's box, in the order of parts.
	static readonly float[] boxes = { 0f, 6.2f, 1.2f, 1.2f, 0f, 4.2f, 2f, 2.8f, 1.5f, 4.3f, 0.8f, 2.6f, -1.5f, 4.3f, 0.8f, 2.6f, 0.5f, 1.4f, 0.9f, 2.8f, -0.5f, 1.4f, 0.9f, 2.8f };
	/// <summary>
	/// These clips get an infinite length, so Animation.isPlaying stays true for them until another
	/// clip replaces them; any other clip counts as finished after one second.
	/// </summary>
	static readonly string[] looping = { "hungry", "eat", "toxin", "pack", "stunGun", "chainSawHead", "chainSawBody", "chainSawArmR", "chainSawArmL", "chainSawLegR", "chainSawLegL" };
	/// <summary>
	/// Each name must be a public field of ZombieControl, because the constructor sets the fields
	/// by reflection.
	/// </summary>
	static readonly string[] prefabs = { "steakPrefab", "clawEffect", "crackEffect", "stunGunPrefab", "chainSawPrefab", "hammerPrefab", "grenadePrefab", "shotGunPrefab", "revolverPrefab", "crossBowPrefab", "stunGunEffect", "chainSawEffect", "crossBowBolt" };

	public static void Main(string[] args) {
		// The file named on the command line comes first, then the PLAYERPREFS variable, then
		// playerprefs.txt in the working folder.
		string prefs = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "playerprefs.txt";
		Scene scene = new Scene(prefs, Console.Out);
		string line;
		// Reading stops at end of input or as soon as a frame has called Application.Quit.
		while (!Engine.quit && (line = Console.ReadLine()) != null) {
			scene.Command(line);
		}
	}

	public Scene(string prefsFile, TextWriter output) {
		// Makes "{0:0.00}" in the log and in Status print a dot as the decimal separator on any
		// machine.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		this.output = output;
		// The engine's world and input are static, so a second Scene, as each test makes, would
		// otherwise see the first one's objects and coroutines.
		Engine.Reset();
		PlayerPrefs.Use(prefsFile);

		GameObject camera = new GameObject("mainCamera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.transform.position = new Vector3(0f, 4.5f, -10f);
		ZombieControl z = control = new GameObject("zombieControl").AddComponent<ZombieControl>();
		z.mainCamera = camera;
		// The male zombie is the one in use until a script switches it.
		z.zombie = z.zombieMale = Zombie("zombieMale");
		z.zombieFemale = Zombie("zombieFemale");
		GameObject backdrop = new GameObject("backdrop");
		backdrop.tag = "Backdrop";
		backdrop.layer = 8;
		backdrop.transform.position = new Vector3(2.6f, 8f, 1f);
		backdrop.AddComponent<BoxCollider>();
		z.zombieMaterial = new Material();
		z.bloodScreen = Show("bloodScreen", null);
		z.bloodScreen.AddComponent<Renderer>();
		z.bgObject = Many("bgObject", 3, null, true);

		z.hpBarObject = Many("hpBarObject", 2, null, true);
		z.hpBar = new UIProgressBar[2];
		for (int i = 0; i < 2; i++) {
			z.hpBar[i] = z.hpBarObject[i].AddComponent<UIProgressBar>();
			z.hpBarObject[i].AddComponent<Renderer>();
		}

		z.btWeapon = new UIStateToggleBtn[8];
		for (int i = 0; i < 8; i++) {
			int weapon = i;
			// Copying i gives each delegate its own index; a delegate that captured the loop
			// variable would see 8 when it runs.
			z.btWeapon[i] = Button("btWeapon[" + i + "]", null, delegate {
				z.btWeapon[weapon].SetToggleState(1 - z.btWeapon[weapon].StateNum);
				z.WeaponSelected(weapon);
			}).AddComponent<UIStateToggleBtn>();
		}
		z.btSpecialWeapon = new GameObject[6];
		for (int i = 0; i < 6; i++) {
			// The special weapons are not separate objects: they are weapon buttons 2 to 7, so
			// showing or hiding one also decides whether that weapon can be pressed.
			z.btSpecialWeapon[i] = z.btWeapon[i + 2].gameObject;
		}
		z.btSpecialWeaponDisable = Many("btSpecialWeaponDisable", 6, null, true);

		z.panelManager = Show("panelManager", null).AddComponent<UIPanelManager>();
		GameObject tombPanel = Show("TombPanel", z.panelManager.gameObject);
		z.btTomb = new UIRadioBtn[2];
		for (int i = 0; i < 2; i++) {
			int kind = i;
			z.btTomb[i] = Button("btTomb[" + i + "]", tombPanel, delegate { z.ZombieSetting(kind); }).AddComponent<UIRadioBtn>();
		}
		z.btTombWomenLock = Show("btTombWomenLock", tombPanel);
		// This button has no parent, so it can be pressed whether or not the tomb panel is shown.
		Button("btTombOpen", null, z.TombBTPressed);
		Button("btTombClose", tombPanel, delegate {
			z.UIStatusChange(0);
			tombPanel.SetActive(false);
		});

		z.storePanelManager = Show("storePanelManager", null).AddComponent<UIPanelManager>();
		GameObject armoryPanel = Show("ArmoryPanel", z.storePanelManager.gameObject);
		z.btStoreBuy = Many("btStoreBuy", 3, armoryPanel, true);
		z.storeSoldOut = Many("storeSoldOut", 3, armoryPanel, true);
		Button("btStoreOpen", null, z.StoreOpen);
		Button("btStoreClose", armoryPanel, delegate {
			z.StoreClose();
			armoryPanel.SetActive(false);
		});

		z.foodPanel = Show("foodPanel", null);
		z.btFoodOpen = Button("btFoodOpen", null, delegate { z.FoodPanel(0); });
		z.btFoodClose = Button("btFoodClose", null, delegate { z.FoodPanel(1); });
		z.btSteak = Button("btSteak", z.foodPanel, z.SteakPressed);
		z.btSteakDisable = Show("btSteakDisable", z.foodPanel);
		z.btRBPDisable = Show("btRBPDisable", z.foodPanel);
		z.btSpecialFood = new GameObject[] {
			Button("btSpecialFood[0]", z.foodPanel, z.UseRBloodPack),
			Button("btSpecialFood[1]", z.foodPanel, z.UseGBloodPack),
			Button("btSpecialFood[2]", z.foodPanel, z.UseToxin)
		};
		z.btSpecialFoodDisable = Many("btSpecialFoodDisable", 3, z.foodPanel, true);
		z.gBloodPackUsed = Show("gBloodPackUsed", z.foodPanel);
		z.toxinUsed = Show("toxinUsed", z.foodPanel);

		z.toxinObj = Show("toxinObj", null);
		z.maleGBloodPack = Show("maleGBloodPack", null);
		z.femaleGBloodPack = Show("femaleGBloodPack", null);
		z.maleRBloodPack = Show("maleRBloodPack", null);
		z.femaleRBloodPack = Show("femaleRBloodPack", null);
		// Hiding happens after Show, so these objects stay in the shown list and appear in Status
		// once a script activates them.
		foreach (GameObject hidden in new GameObject[] { tombPanel, armoryPanel, z.btRBPDisable, z.toxinObj, z.maleGBloodPack, z.femaleGBloodPack, z.maleRBloodPack, z.femaleRBloodPack }) {
			hidden.SetActive(false);
		}

		z.hammerGauge = Show("hammerGauge", null);
		z.hammerGaugeTag = Show("hammerGaugeTag", z.hammerGauge);
		z.hammerGaugeTag.AddComponent<Animation>();
		z.crossBowTarget = Show("crossBowTarget", null);
		z.crossBowTargetTag = Show("crossBowTargetTag", z.crossBowTarget);
		z.crossBowTargetTag.AddComponent<Animation>();
		z.grenadeTarget = Show("grenadeTarget", null);
		z.grenadeTarget.transform.position = new Vector3(0f, 3f, -1.4f);

		foreach (string name in prefabs) {
			typeof(ZombieControl).GetField(name).SetValue(z, new GameObject(name));
		}
		z.crossBowPrefab.AddComponent<Animation>();
		// The power texts are made without Show, so Status never lists them; their clones show up
		// in the log only, as "spawn ...(Clone)".
		z.hammerPowerTxt = Many("hammerPowerTxt", 4, null, false);
		z.crossBowPowerTxt = Many("crossBowPowerTxt", 5, null, false);
		// Every public ParticleSystem and AudioClip field gets an object named after the field, so
		// the log reads "effect <field>" or "sound <field>". Clip arrays get two clips named
		// "<field>[male]" and "<field>[female]".
		foreach (FieldInfo field in typeof(ZombieControl).GetFields()) {
			if (field.FieldType == typeof(ParticleSystem)) {
				field.SetValue(z, new GameObject(field.Name).AddComponent<ParticleSystem>());
			}
			if (field.FieldType == typeof(AudioClip)) {
				field.SetValue(z, new AudioClip { name = field.Name });
			}
			if (field.FieldType == typeof(AudioClip[])) {
				field.SetValue(z, new AudioClip[] { new AudioClip { name = field.Name + "[male]" }, new AudioClip { name = field.Name + "[female]" } });
			}
		}

		GameObject player = new GameObject("player");
		player.transform.position = new Vector3(0f, 1f, -5f);
		walker = player.AddComponent<FPSWalkeriPhone>();

		// The scripts' Start runs in the first of these 3 frames, so everything it reads must
		// already be set up; the first status line therefore shows the state after Start.
		Wait(0.1f);
		Status();
	}

	GameObject Zombie(string name) {
		GameObject zombie = Show(name, null);
		Animation animation = zombie.AddComponent<Animation>();
		foreach (string clip in looping) {
			animation.clipLength[clip] = float.PositiveInfinity;
		}
		// Each body part is a child of the zombie with its own tag and box collider. Touch finds
		// it by tag and Physics.Raycast hits it.
		for (int i = 0; i < parts.Length; i++) {
			GameObject part = new GameObject(name + "." + parts[i]);
			part.tag = parts[i];
			part.layer = 9;
			part.transform.parent = zombie.transform;
			// The box is placed at world coordinates. For example, Head sits at (0, 6.2, 0) with a
			// 1.2 × 1.2 box.
			part.transform.position = new Vector3(boxes[i * 4], boxes[i * 4 + 1], 0f);
			part.AddComponent<BoxCollider>().size = new Vector3(boxes[i * 4 + 2], boxes[i * 4 + 3], 1f);
		}
		return zombie;
	}

	GameObject Show(string name, GameObject parent) {
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		shown.Add(go);
		return go;
	}

	GameObject[] Many(string name, int count, GameObject parent, bool show) {
		GameObject[] many = new GameObject[count];
		for (int i = 0; i < count; i++) {
			many[i] = show ? Show(name + "[" + i + "]", parent) : new GameObject(name + "[" + i + "]");
		}
		return many;
	}

	GameObject Button(string name, GameObject parent, Action press) {
		// Registering the same name again replaces the earlier action.
		buttons[name] = press;
		return Show(name, parent);
	}

	// One frame: the touch held now, if any, and the walker's update; then what happened in it.
	void Frame() {
		// Input is rebuilt every frame, so a script sees the touch only in frames while it is
		// held.
		Input.touches.Clear();
		if (finger != null) Input.touches.Add(finger.Value);
		Engine.Frame(Step);
		// The walker moves after the engine frame, so Update and coroutines have already run with
		// its old position.
		if (walking) walker.CustomUpdate();
		foreach (string line in Engine.log) {
			output.WriteLine("[{0:0.00}] {1}", Engine.time, line);
		}
		Engine.log.Clear();
		if (finger != null) {
			Touch next = finger.Value;
			next.phase = TouchPhase.Stationary;
			// After this step a tap spans 6 frames: Touch waits 3 (Began, then Stationary,
			// Stationary), and Release waits 3 (Ended, then two frames with no touch).
			finger = finger.Value.phase == TouchPhase.Ended ? (Touch?)null : next;
		}
	}

	void Wait(float seconds) {
		// The loop stops early if a frame quits, so later frames never run after Application.Quit.
		for (int i = (int)Math.Round(seconds / Step); i > 0 && !Engine.quit; i--) {
			Frame();
		}
	}

	public void Command(string line) {
		// Splits on any run of whitespace, so extra spaces between words are harmless.
		string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		try {
			switch (w.Length == 0 ? "" : w[0]) {
			case "touch":
				Touch(w);
				break;
			case "release":
				Release();
				break;
			case "tap":
				Touch(w);
				Release();
				break;
			case "hold":
				// The time is always the last word, whatever Touch reads before it, so both "hold
				// Body 1" and "hold 320 480 1" work.
				float seconds = Number(w[w.Length - 1]);
				Touch(w);
				Wait(seconds);
				Release();
				break;
			case "press":
				Press(w[1]);
				break;
			case "wait":
				Wait(Number(w[1]));
				break;
			case "key":
				// An unknown key name makes Enum.Parse throw ArgumentException, which is reported
				// as a bad command. The key is held for 3 frames and then released.
				Input.keys.Add((KeyCode)Enum.Parse(typeof(KeyCode), w[1]));
				Wait(0.1f);
				Input.keys.Clear();
				break;
			case "place":
				Find(w[1]).transform.position = new Vector3(Number(w[2]), Number(w[3]), Number(w[4]));
				break;
			case "scale":
				float scale = Number(w[2]);
				Find(w[1]).transform.localScale = new Vector3(scale, scale, scale);
				break;
			case "walk":
				Vector3 direction = new Vector3(Number(w[1]), Number(w[2]), Number(w[3]));
				float time = Number(w[4]);
				walker.SetMoveDirection(direction);
				walking = true;
				Wait(time);
				walking = false;
				break;
			case "turn":
				walker.transform.eulerAngles = new Vector3(0f, Number(w[1]), 0f);
				break;
			default:
				// An unknown command prints no status line.
				output.WriteLine("unknown command: '" + line + "' (commands: touch, release, tap, hold, press, wait, key, place, scale, walk, turn)");
				return;
			}
		} catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException) {
			output.WriteLine("bad command: '" + line + "': " + e.Message);
			return;
		}
		// A status line follows every command that succeeded.
		Status();
	}

	static float Number(string word) {
		return float.Parse(word, NumberStyles.Float, CultureInfo.InvariantCulture);
	}

	GameObject Find(string name) {
		// Takes the latest object with that name, so "place grenadePrefab(Clone) ..." moves the
		// newest clone.
		GameObject go = Engine.objects.FindLast(o => o.name == name);
		if (go == null) throw new ArgumentException("no object named " + name);
		return go;
	}

	// A touch begins on a body part shown (by its tag) or on a screen point (x y), and is held until release.
	void Touch(string[] w) {
		Vector3 point;
		// A first character that is a letter means a tag; anything else means screen coordinates x
		// and y.
		if (char.IsLetter(w[1][0])) {
			// Takes the first active object with this tag. Only one zombie is active, so the tag
			// picks a part of the zombie on screen.
			GameObject part = Engine.objects.Find(o => o.tag == w[1] && o.activeInHierarchy);
			if (part == null) throw new ArgumentException("nothing tagged " + w[1] + " is shown");
			// The touch lands on the centre of the part, mapped through the main camera.
			point = Camera.main.WorldToScreenPoint(part.transform.position);
		} else {
			point = new Vector3(Number(w[1]), Number(w[2]), 0f);
		}
		finger = new Touch { position = new Vector2(point.x, point.y), phase = TouchPhase.Began };
		Wait(0.1f);
	}

	void Release() {
		// Releasing with nothing held throws, and the caller reports it as a bad command.
		if (finger == null) throw new ArgumentException("no touch is held");
		finger = new Touch { position = finger.Value.position, phase = TouchPhase.Ended };
		Wait(0.1f);
	}

	// A toggle button flips its state before its message; a button that is not shown refuses the press,
	// as do the buttons on the food panel while it is closed (at rest, off screen).
	void Press(string name) {
		Action press;
		if (!buttons.TryGetValue(name, out press)) throw new ArgumentException("no button named " + name);
		GameObject button = Find(name);
		Transform food = control.foodPanel.transform;
		// The food panel counts as open only while its x is negative (the tests see -400 when open
		// and 0 when closed), so its buttons refuse presses while it sits at rest.
		if (button.activeInHierarchy && (button.transform.parent != food || food.position.x < 0f)) {
			press();
		} else {
			output.WriteLine(name + " is not shown: press refused");
		}
		Wait(0.1f);
	}

	void Status() {
		ZombieControl z = control;
		// Gives the names of the shown objects active in the hierarchy, in creation order.
		List<string> names = shown.FindAll(o => o.activeInHierarchy).ConvertAll(o => o.name);
		// A bar colour with green exactly 1 prints as green; any other value prints as red.
		output.WriteLine("status: HP {0:0.##}/{1} bar {2:0.00} {3}, tint {4:0.00}, weapon {5}, food panel x {6:0}, walker {7}, shown: {8}",
			z.zombieHP, z.zombieHPMax, z.zombieHPBar.Value, z.zombieHPBar.renderer.material.color.g == 1f ? "green" : "red",
			z.zombieColor, z.weaponNum, z.foodPanel.transform.position.x, walker.transform.position, string.Join(" ", names));
	}
}
