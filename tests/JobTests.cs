// One test for each job of ../shared/JOBS.md, run through the start's own scene and commands, and the
// rules that the jobs rest on. Each test launches on a PlayerPrefs file of its own, which it writes itself.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The stand-in engine's world is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests : IDisposable {
	/// <summary>
	/// This prefs line is needed by the tests that use weapon buttons 2 to 7; without it those
	/// buttons are hidden and Press refuses them.
	/// </summary>
	const string Weapons = "SpecialItemStatus2=1";
	/// <summary>
	/// Each test gets its own temporary prefs file, and Dispose deletes it.
	/// </summary>
	readonly string prefs = Path.GetTempFileName();
	StringWriter output;
	Scene scene;

	ZombieControl z { get { return scene.control; } }

	public void Dispose() { File.Delete(prefs); }

	/// <summary>
	/// Launch overwrites the prefs file; Relaunch reuses the file as it stands, so whatever the
	/// previous scene saved carries over into the next launch.
	/// </summary>
	string Launch(params string[] prefsLines) {
		File.WriteAllLines(prefs, prefsLines);
		return Relaunch();
	}

	string Relaunch() {
		// The seed is fixed before the scene starts, so the random choices (idle clips, shake
		// offsets, attack kind) repeat from run to run.
		UnityEngine.Random.seed = 7;
		output = new StringWriter();
		scene = new Scene(prefs, output);
		return output.ToString();
	}

	// What the start printed for these commands.
	string Run(params string[] commands) {
		// Clearing the buffer first means the result holds only what these commands printed.
		output.GetStringBuilder().Clear();
		foreach (string command in commands) {
			scene.Command(command);
		}
		return output.ToString();
	}

	// A grenade on the target: 100 damage, then hunger.
	string Starve() {
		// The grenade lies on the target's own position (0, 3, -1.4), which is distance 0 and
		// power 3, so it does 10 + 30 × 3 = 100 damage.
		return Run("wait 1", "press btWeapon[7]", "tap Body", "place grenadePrefab(Clone) 0 3 -1.4", "wait 8");
	}

	static GameObject Named(string name) { return Engine.objects.Find(o => o.name == name); }

	[Fact]
	public void Launch_RestoresKindAndShowsWhatWasBought() {
		// An empty prefs file gives the defaults: male zombie, one HP bar, nothing bought.
		string text = Launch();
		Assert.Contains("anim zombieMale wakeup", text);
		Assert.Contains("sound wakeupClip[male]", text);
		Assert.True(z.zombieMale.activeSelf && !z.zombieFemale.activeSelf);
		Assert.Single(z.bgObject, b => b.activeSelf);
		Assert.True(z.hpBarObject[0].activeSelf && !z.hpBarObject[1].activeSelf);
		Assert.Equal(1f, z.hpBar[0].Value);
		Assert.True(!z.btSpecialWeapon[5].activeSelf && z.btSpecialWeaponDisable[5].activeSelf);
		Assert.True(!z.btTomb[1].gameObject.activeSelf && z.btTombWomenLock.activeSelf);
		Assert.True(z.btStoreBuy[2].activeSelf && !z.storeSoldOut[2].activeSelf);
		Assert.True(!z.btSpecialFood[2].activeSelf && z.btSpecialFoodDisable[2].activeSelf);

		text = Launch("ZombieKind=1", "HP2XStatus=1", "SpecialItemStatus0=1", "SpecialItemStatus2=1", "SpecialFoodStatus2=1");
		Assert.Contains("anim zombieFemale wakeup", text);
		Assert.Contains("sound wakeupClip[female]", text);
		Assert.True(!z.zombieMale.activeSelf && z.zombieFemale.activeSelf);
		// With HP2XStatus the second bar is shown and HP starts at 200.
		Assert.True(z.hpBarObject[1].activeSelf && z.zombieHP == 200f);
		Assert.True(z.btSpecialWeapon[5].activeSelf && !z.btSpecialWeaponDisable[5].activeSelf);
		Assert.True(z.btTomb[1].gameObject.activeSelf && !z.btTombWomenLock.activeSelf);
		Assert.True(!z.btStoreBuy[2].activeSelf && z.storeSoldOut[2].activeSelf);
		Assert.True(z.btSpecialFood[2].activeSelf);
	}

	[Fact]
	public void Idle_PlaysIdleClipsAndNeverTwoToFourTwiceInARow() {
		Launch();
		string text = Run("wait 300");
		string[] clips = Regex.Matches(text, @"anim zombieMale (\w+)").Select(m => m.Groups[1].Value).ToArray();
		Assert.Equal(new[] { "idle1", "idle2", "idle3", "idle4" }, clips.Distinct().OrderBy(c => c));
		for (int i = 1; i < clips.Length; i++) {
			// Only idle1 may follow itself; idle2 to idle4 never repeat back to back.
			Assert.True(clips[i] == "idle1" || clips[i] != clips[i - 1]);
		}
		Assert.Equal(clips.Count(c => c == "idle3"), Regex.Matches(text, @"sound idle3Clip\[male\]").Count);
		Assert.DoesNotContain("idle1Clip", text);
	}

	[Fact]
	public void BareHandTouch_PlaysThePartsClipAndSound() {
		Launch();
		// A tap during the wakeup clip plays no touch clip, so the test waits a second before the
		// real taps.
		Assert.DoesNotContain("touchHead", Run("tap Head"));
		Run("wait 1");
		string[] parts = { "Head", "touchHead", "touchHeadClip", "Body", "touchBody", "touchBodyClip", "ArmLeft", "touchArmL", "touchLAClip",
			"ArmRight", "touchArmR", "touchRAClip", "LegLeft", "touchLegL", "touchLLClip", "LegRight", "touchLegR", "touchRLClip" };
		for (int i = 0; i < parts.Length; i += 3) {
			string text = Run("tap " + parts[i]);
			// The newline after the clip name makes the match exact, so a longer clip that begins
			// with this name would not count.
			Assert.Contains("anim zombieMale " + parts[i + 1] + "\n", text);
			Assert.Contains("sound " + parts[i + 2] + "[male]", text);
		}
		// A tap on the backdrop's collider hits no body part and plays no touch clip or sound.
		Assert.DoesNotContain("touch", Run("tap Backdrop"));
	}

	[Fact]
	public void WeaponButtons_SwitchAndPressedTwiceLeaveNone() {
		Launch();
		Run("press btWeapon[0]");
		Assert.Equal(1, z.weaponNum);
		Run("press btWeapon[1]");
		Assert.Equal(2, z.weaponNum);
		Assert.Equal(0, z.btWeapon[0].StateNum);
		// Pressing the selected weapon again toggles it off, leaving weapon 0 and printing 0.
		Assert.Contains("print 0", Run("press btWeapon[1]"));
		Assert.Equal(0, z.weaponNum);
	}

	[Fact]
	public void StunGun_HoldTintsAndDrainsFasterThenEnds() {
		Launch();
		Run("wait 1", "press btWeapon[0]");
		string text = Run("touch Body");
		Assert.Contains("anim zombieMale stunGun", text);
		Assert.Contains("spawn stunGunPrefab(Clone)", text);
		Assert.Contains("spawn stunGunEffect(Clone)", text);
		float hp0 = z.zombieHP;
		Run("wait 1.5");
		float hp1 = z.zombieHP;
		Run("wait 1.5");
		// The loss in the second 1.5 s must exceed the loss in the first, so the drain speeds up
		// while the touch is held.
		Assert.True(hp0 - hp1 > 0f && z.zombieHP < hp1 - (hp0 - hp1));
		// The tint falls below 0.7 and is written into the material's green channel.
		Assert.True(z.zombieColor < 0.7f && z.zombieMaterial.color.g == z.zombieColor);
		text = Run("release");
		Assert.Contains("anim zombieMale stunGunEnd", text);
		Assert.Contains("destroy stunGunEffect(Clone)", text);
	}

	[Fact]
	public void Chainsaw_HoldPlaysThePartThenItsEnd() {
		Launch();
		Run("wait 1", "press btWeapon[1]");
		string text = Run("hold ArmLeft 1");
		Assert.Contains("anim zombieMale chainSawArmL\n", text);
		Assert.Contains("anim zombieMale chainSawArmLEnd", text);
		Assert.Contains("sound chainSawLAEndClip[male]", text);
		Assert.Contains("sound chainSawEndClip", text);
		Assert.True(z.zombieHP < 100f);
	}

	[Theory]
	[InlineData(0.9f, 0)]
	[InlineData(-0.6f, 1)]
	[InlineData(0.2f, 2)]
	[InlineData(0.05f, 3)]
	public void Hammer_PowerComesFromTheGaugeTag(float tagX, int power) {
		Launch(Weapons);
		// The x of the gauge tag decides the power: 0.9 gives 0, -0.6 gives 1, 0.2 gives 2 and
		// 0.05 gives 3.
		Run("wait 1", "press btWeapon[2]", "place hammerGaugeTag " + tagX + " 0 0", "touch Body");
		Assert.True(z.hammerGauge.activeSelf);
		string text = Run("release", "wait 3");
		Assert.Contains("spawn hammerPowerTxt[" + power + "](Clone)", text);
		Assert.Contains("anim zombieMale hammerLV" + (power + 1), text);
		Assert.Contains("destroy hammerPrefab(Clone)", text);
		// Damage is 10 plus 10 per power level; power 2, for example, leaves 100 − 10 − 20 = 70.
		Assert.Equal(100f - 10f - 10f * power, z.zombieHP);
		Assert.False(z.hammerGauge.activeSelf);
		// After the hit the camera is back at its launch height of 4.5.
		Assert.Equal(4.5f, z.mainCamera.transform.position.y);
	}

	[Theory]
	[InlineData(0.6f, 0)]
	[InlineData(0.5f, 1)]
	[InlineData(0.42f, 2)]
	[InlineData(0.35f, 3)]
	[InlineData(0.3f, 4)]
	public void Crossbow_PowerComesFromTheTargetTagAndZeroMisses(float scale, int power) {
		Launch(Weapons);
		// A smaller target tag gives more power, and at 0.6 the power is 0. Each level does 5
		// damage, for example 0.35 → 3 → 85.
		Run("wait 1", "press btWeapon[4]", "scale crossBowTargetTag " + scale, "touch LegLeft");
		Assert.True(z.crossBowTarget.activeSelf);
		string text = Run("release", "wait 1");
		Assert.Contains("spawn crossBowPowerTxt[" + power + "](Clone)", text);
		Assert.Equal(100f - 5f * power, z.zombieHP);
		GameObject bolt = Named("crossBowBolt(Clone)");
		// A power-0 shot misses: no bolt is left and HP stays at 100.
		Assert.Equal(power > 0, bolt != null);
		if (power > 0) {
			Assert.Equal("LegLeft", bolt.transform.parent.gameObject.tag);
			Assert.Contains("anim zombieMale revolverLegL", text);
		}
		Assert.False(z.crossBowTarget.activeSelf);
	}

	[Fact]
	public void Revolver_HitsThePartForFive() {
		Launch(Weapons);
		string text = Run("wait 1", "press btWeapon[5]", "tap Head");
		Assert.Contains("anim zombieMale revolverHead", text);
		Assert.Contains("effect revolverEffect", text);
		Assert.Equal(95f, z.zombieHP);
	}

	[Fact]
	public void Shotgun_HitsThePartForTen() {
		Launch(Weapons);
		string text = Run("wait 1", "press btWeapon[6]", "tap ArmRight");
		Assert.Contains("anim zombieMale shotGunArmR", text);
		Assert.Contains("sound shotGunClip", text);
		Assert.Equal(90f, z.zombieHP);
	}

	[Theory]
	[InlineData(2.5f, 0)]
	[InlineData(1.5f, 1)]
	[InlineData(1f, 2)]
	[InlineData(0.3f, 3)]
	public void Grenade_PowerComesFromWhereItLies(float distance, int power) {
		Launch(Weapons);
		string text = Run("wait 1", "press btWeapon[7]", "tap Body", "place grenadePrefab(Clone) " + distance + " 3 -1.4", "wait 6");
		Assert.Contains("spawn hammerPowerTxt[" + power + "](Clone)", text);
		Assert.Matches(@"grenadeStart[\s\S]*anim zombieMale grenade\n[\s\S]*grenadeEnd", text);
		// Damage is 10 plus 30 per level and HP never goes below 0; at 0.3, power 3 gives 100 − 10
		// − 90 = 0.
		Assert.Equal(Math.Max(0f, 100f - 10f - 30f * power), z.zombieHP);
	}

	[Fact]
	public void Anger_CounterattacksAndBlocksTouchesUntilItEnds() {
		Launch();
		Run("wait 1", "press btWeapon[0]");
		// Holding the stun gun on the body for 5.5 s is enough to make the zombie angry.
		string text = Run("touch Body", "wait 5.5", "release");
		Assert.Contains("sound crack2Clip", text);
		Assert.True(z.attackStatus);
		text += Run("tap Body");
		// Taps made after the anger sound, while the attack runs, spawn no stun gun.
		Assert.DoesNotContain("spawn stunGunPrefab", text.Substring(text.IndexOf("crack2Clip")));
		text += Run("wait 3");
		Assert.False(z.attackStatus);
		Assert.Matches(@"attack1Start[\s\S]*attack1Claw1[\s\S]*clawEffect[\s\S]*attack1Claw2|attack2Start[\s\S]*attack2Punch1[\s\S]*crackEffect[\s\S]*attack2Punch2", text);
		// Each attack vibrates twice, once for each claw or punch.
		Assert.Equal(2, Regex.Matches(text, "vibrate").Count);
	}

	[Fact]
	public void Anger_IdleBelowHalfHpAttacksUnprovoked() {
		Launch(Weapons);
		// A grenade at distance 1 is power 2: 100 − 10 − 60 = 30, which is below half HP.
		Run("wait 1", "press btWeapon[7]", "tap Body", "place grenadePrefab(Clone) 1 3 -1.4", "wait 6");
		Assert.Equal(30f, z.zombieHP);
		string text = Run("wait 30");
		Assert.Matches("anim zombieMale attack[12]Start", text);
		// No anger sound line comes directly before the attack, so the attack came without
		// provocation.
		Assert.DoesNotMatch("crack2Clip\n[^\n]*attack[12]Start", text);
	}

	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	public void Hunger_UnderTenHpOnlyTheSteakHelpsAndEatingEndsAtMax(int hp2x) {
		Launch(Weapons, "HP2XStatus=" + hp2x);
		// Pressing the steak while the zombie is not hungry changes nothing.
		z.SteakPressed();
		Assert.False(z.steakStatus);
		string text = Starve();
		// With 200 HP one grenade leaves 100, so a second one is needed to reach 0.
		if (hp2x == 1) text = Run("tap Body", "place grenadePrefab(Clone) 0 3 -1.4", "wait 8");
		Assert.Equal(0f, z.zombieHP);
		Assert.Matches(@"hungryStart[\s\S]*anim zombieMale hungry\n", text);
		Assert.True(z.btSteak.activeSelf);
		// While hungry the zombie ignores touches and plays no clip.
		Assert.DoesNotContain("anim", Run("tap Head"));
		text = Run("press btFoodOpen", "press btSteak", "wait 3");
		Assert.Matches(@"eatStart[\s\S]*anim zombieMale eat\n", text);
		Assert.True(z.zombieHP > 0f && z.zombieHP < z.zombieHPMax);
		text = Run("wait 15");
		Assert.Contains("eatEnd", text);
		// Eating stops only at the maximum: 100, or 200 with HP2X.
		Assert.Equal(100f + 100f * hp2x, z.zombieHP);
		Assert.False(z.hungryStatus);
	}

	[Fact]
	public void RedBloodPack_HealsAndEndsHunger() {
		Launch(Weapons, "SpecialFoodStatus0=1");
		Starve();
		Assert.True(z.btSpecialFood[0].activeSelf);
		string text = Run("press btFoodOpen", "press btSpecialFood[0]", "wait 4.5");
		Assert.Matches(@"anim zombieMale pack\n[\s\S]*packClear", text);
		Assert.Equal(100f, z.zombieHP);
		Assert.False(z.hungryStatus || z.maleRBloodPack.activeSelf);
	}

	[Fact]
	public void GreenBloodPack_HealsAndHalvesDamageForGood() {
		Launch(Weapons, "SpecialFoodStatus1=1");
		Run("wait 1", "press btWeapon[6]", "tap Body", "wait 2");
		Assert.Equal(90f, z.zombieHP);
		// The shotgun left 90; the green pack heals back to 100 and halves later damage, so the
		// next shotgun hit takes 5 instead of 10.
		string text = Run("press btFoodOpen", "press btSpecialFood[1]", "wait 4.5");
		Assert.Matches(@"anim zombieMale pack\n[\s\S]*packClear", text);
		Assert.Equal(100f, z.zombieHP);
		Assert.True(z.gBloodPackUsed.activeSelf && !z.btSpecialFood[1].activeSelf);
		Run("tap Body");
		Assert.Equal(95f, z.zombieHP);

		// The green pack's use is saved in prefs, so after a relaunch the halving is still in
		// force and the used mark is still shown.
		Relaunch();
		Assert.Equal(1f, z.zombieHPBar.renderer.material.color.g);
		Assert.True(z.gBloodPackUsed.activeSelf);
		Run("wait 1", "press btWeapon[6]", "tap Body");
		Assert.Equal(95f, z.zombieHP);
	}

	[Fact]
	public void Toxin_RunsItsChainAndKeepsTheDoubleBar() {
		Launch("SpecialFoodStatus2=1");
		string text = Run("press btFoodOpen", "press btSpecialFood[2]", "wait 6");
		Assert.Matches(@"toxinStart[\s\S]*anim zombieMale toxin\n[\s\S]*toxinEnd[\s\S]*toxinClear", text);
		Assert.True(z.zombieHP == 200f && z.hpBarObject[1].activeSelf && z.toxinUsed.activeSelf && !z.toxinObj.activeSelf);
		Relaunch();
		Assert.True(z.zombieHPMax == 200f && z.hpBarObject[1].activeSelf);
	}

	[Fact]
	public void FoodPanel_SlidesAndSwapsButtonsButNotDuringAnger() {
		Launch();
		Run("press btFoodOpen");
		// Open is x = -400 and closed is x = 0.
		Assert.Equal(-400f, z.foodPanel.transform.position.x);
		Assert.True(z.btFoodClose.activeSelf && !z.btFoodOpen.activeSelf);
		Run("press btFoodClose");
		Assert.Equal(0f, z.foodPanel.transform.position.x);
		Assert.True(!z.btFoodClose.activeSelf && z.btFoodOpen.activeSelf);
		// While the stun gun is held the zombie is angry-bound, so the open button is refused and
		// the panel stays shut.
		Run("wait 1", "press btWeapon[0]", "touch Body", "press btFoodOpen");
		Assert.Equal(0f, z.foodPanel.transform.position.x);
		Assert.True(z.btFoodOpen.activeSelf);
	}

	[Fact]
	public void Tomb_OpensOnlyWhileIdleAndSwitchesTheKindForTheNextLaunch() {
		Launch();
		// The tomb does not open while the touch clip plays; after 1.5 s more the zombie is idle
		// and it does.
		Run("wait 1", "tap Head", "press btTombOpen");
		Assert.False(Named("TombPanel").activeSelf);
		Run("wait 1.5", "press btTombOpen");
		Assert.True(Named("TombPanel").activeSelf && z.uiStatus);
		// Without SpecialItemStatus0 the female button stays hidden behind its lock, and the press
		// is refused.
		Assert.Contains("btTomb[1] is not shown", Run("press btTomb[1]"));

		Launch("SpecialItemStatus0=1");
		// Deselecting the chainsaw after a one-second hold leaves the zombie hurt but idle, so the
		// tomb can open.
		Run("wait 1", "press btWeapon[1]", "hold Body 1", "press btWeapon[1]", "wait 2", "press btTombOpen");
		Assert.True(z.zombieHP < 100f);
		Run("press btTomb[1]", "press btTombClose");
		// Switching kind shows the other zombie with HP reset to 100, and closing the panel clears
		// the UI state.
		Assert.True(z.zombieFemale.activeSelf && !z.zombieMale.activeSelf && z.zombieHP == 100f && !z.uiStatus);
		Assert.Contains("anim zombieFemale wakeup", Relaunch());
	}

	[Fact]
	public void Store_BlocksTouchesWhileOpenAndShowsWhatWasBought() {
		Launch("SpecialItemStatus1=1");
		Run("wait 1", "press btStoreOpen");
		Assert.True(Named("ArmoryPanel").activeSelf);
		Assert.True(z.btStoreBuy[0].activeSelf && !z.storeSoldOut[0].activeSelf);
		// A bought item shows "sold out" in place of its buy button.
		Assert.True(!z.btStoreBuy[1].activeSelf && z.storeSoldOut[1].activeSelf);
		Assert.DoesNotContain("touchHead", Run("tap Head"));
		Run("press btStoreClose");
		Assert.Contains("touchHead", Run("tap Head"));
	}

	[Fact]
	public void HpBar_FollowsHpOverMax() {
		Launch(Weapons, "HP2XStatus=1");
		Run("wait 1", "press btWeapon[5]", "tap Head");
		// The bar is HP over max, here 195 / 200 = 0.975, and below full it turns red.
		Assert.Equal(195f / 200f, z.zombieHPBar.Value, 3);
		Assert.Equal(0f, z.zombieHPBar.renderer.material.color.g);
	}

	[Fact]
	public void BackKey_Quits() {
		Launch();
		// The Home key quits, and the engine's quit flag also stops any further frames.
		Assert.Contains("quit", Run("key Home"));
		Assert.True(Engine.quit);
	}

	[Fact]
	public void ZombieKind_OtherThanZeroOrOneLeavesTheZombie() {
		Launch();
		// A kind other than 0 or 1 changes neither the zombie nor the saved kind.
		z.ZombieSetting(2);
		Assert.Same(z.zombieMale, z.zombie);
		Assert.True(z.zombieMale.activeSelf);
		Assert.Equal(0, PlayerPrefs.GetInt("ZombieKind"));
	}

	[Fact]
	public void Walker_MovesAlongItsFacingAndIgnoresSmallInput() {
		Launch();
		Run("walk 0 0 1 1");
		Vector3 position = scene.walker.transform.position;
		Assert.Equal(1f, position.z, 3);
		Assert.Equal(1f - 20f * Scene.Step, position.y, 3);
		Run("turn 90", "walk 0 0 1 0.5");
		Assert.Equal(3f, scene.walker.transform.position.x, 3);
		// Input of 0.05 is too small to move the walker along x, while y keeps falling frame by
		// frame.
		Run("walk 0 0 0.05 1");
		Assert.Equal(3f, scene.walker.transform.position.x, 3);
		Assert.Equal(1f - 50f * Scene.Step, scene.walker.transform.position.y, 3);
	}
}
