/*
 * Drives one on-screen zombie in Unity, reacting to touches, weapons, food items and its own
 * health. Each frame Update raycasts touches onto tagged body-part colliders and starts
 * animations, sounds and weapon prefabs. It records each step in the integer prevAniNum, and later
 * frames compare that code with finished clips to chain the next clip. All health changes pass
 * through ZombieHPBarProcess, which clamps zombieHP and tweens the bar. AngryProcess lowers
 * zombieColor, and once it reaches 0.5 the zombie counterattacks. Zombie kind, HP doubling,
 * purchases and used foods persist in PlayerPrefs and are re-read by the setting methods.
 */
using UnityEngine;
using System.Collections;

public class ZombieControl : MonoBehaviour {
	public GameObject mainCamera;
	public GameObject zombie;
	
	/// <summary>
	/// Points at one entry of hpBar, chosen by ZombieHPSetting; ZombieHPGauge and ZombieHPColor
	/// write to whichever bar is current.
	/// </summary>
	public UIProgressBar zombieHPBar;
	public Material zombieMaterial;
	
	/// <summary>
	/// Kept between 0 and zombieHPMax by ZombieHPBarProcess; the cap is 100, or 200 once HP2XStatus
	/// is nonzero.
	/// </summary>
	public float zombieHP = 100;
	public float zombieHPMax = 100;
	/// <summary>
	/// State code for the current animation step. Values set in this file: 1-4 idles, 31-36
	/// touches, 51-53 and 61-63 attacks, 101-102 hunger, 111-113 eating, 122/124 blood packs,
	/// 131-134 toxin, 202-203 stun gun, 211-222 chainsaw, 231 hammer, 271-273 grenade.
	/// </summary>
	public int prevAniNum;
	/// <summary>
	/// Filled by the raycast in Update and read right after it in the same touch iteration.
	/// </summary>
	public RaycastHit hit;
	/// <summary>
	/// Tint level: 1 is the normal colour and lower is angrier. The material's green and blue
	/// channels use this value, and the blood screen alpha is 1 minus it. At 0.5 or below, Update
	/// starts a counterattack.
	/// </summary>
	public float zombieColor = 1;
	
	/// <summary>
	/// 0 selects the 100-HP bar; any other value selects the 200-HP bar.
	/// </summary>
	public int hp2XStatus;
	public GameObject[] hpBarObject;
	public UIProgressBar[] hpBar;
	
	/// <summary>
	/// Grows while a held weapon keeps angryStatus on, and Update drains that much HP every frame.
	/// It is reset when a stun gun or chainsaw is released and when eating ends.
	/// </summary>
	public float angryTimer;
	
	public bool angryStatus;
	/// <summary>
	/// Per-frame tint step, recomputed from Time.deltaTime before each use.
	/// </summary>
	public float angryAmount;
	
	//steak
	public float eatTimer;
	public bool eatStatus;
	
	/// <summary>
	/// Set when HP drops below 10 while nothing is animating. It blocks touches and enables the
	/// steak and red blood pack buttons.
	/// </summary>
	public bool hungryStatus;
	
	public bool steakStatus;
	public bool attackStatus;
	public bool toxinStatus;
	public bool bloodPackStatus;
	
	public GameObject steakPrefab;	
	public GameObject steakObj;
	
	public GameObject toxinObj;
	public GameObject maleGBloodPack;
	public GameObject femaleGBloodPack;
	public GameObject maleRBloodPack;
	public GameObject femaleRBloodPack;
	
	/// <summary>
	/// Set through UIStatusChange; while true, touches on the zombie are ignored.
	/// </summary>
	public bool uiStatus;
	
	public bool fbStatus;
	public bool foodStatus;
	public bool tombStatus;
	public bool storeStatus;
	
	public UIPanelManager storePanelManager;
	public GameObject[] btStoreBuy;
	public GameObject[] storeSoldOut;
	/// <summary>
	/// Per-item purchase flags from PlayerPrefs "SpecialItemStatus0..2"; 1 means bought.
	/// </summary>
	public int[] storeItemStatus;
	
	//BloodFX
	public GameObject bloodScreen;
	public GameObject clawEffect;
	public GameObject crackEffect;
	
	//weapons
	public UIStateToggleBtn[] btWeapon;
	/// <summary>
	/// 0 means bare hands; otherwise it is the pressed button index plus one. Update handles 1 stun
	/// gun, 2 chainsaw, 3 hammer, 5 crossbow, 6 revolver, 7 shotgun and 8 grenade.
	/// </summary>
	public int weaponNum;
	
	public GameObject stunGunPrefab;	
	public GameObject chainSawPrefab;
	public GameObject hammerPrefab;
	public GameObject grenadePrefab;
	public GameObject grenadeTarget;
	public GameObject shotGunPrefab;
	public GameObject revolverPrefab;
	public GameObject crossBowPrefab;
	public GameObject crossBowTarget;
	public GameObject crossBowTargetTag;
	
	public bool stunGunStatus = false;
	public bool chainSawStatus = false;
	public bool hammerStatus = false;
	public bool hammerMode = false;
	public bool grenadeStatus = false;	
	public bool shotGunStatus = false;
	public bool revolverStatus = false;
	public bool crossBowStatus = false;
	
	/// <summary>
	/// The single weapon instance currently on screen. Update spawns it, and the release code, the
	/// counterattack or a weapon coroutine destroys it, so only one weapon can be tracked at a
	/// time.
	/// </summary>
	public GameObject weaponObj;
	public GameObject weaponEffectObj;
	public GameObject stunGunEffect;
	public GameObject chainSawEffect;
	
	public ParticleSystem hammerEffect;
	public ParticleSystem grenadeEffect;
	public ParticleSystem shotGunEffect;
	public ParticleSystem revolverEffect;
	public ParticleSystem crossBowEffect;
	
	public GameObject[] btSpecialWeapon;
	public GameObject[] btSpecialWeaponDisable;
	public int[] specialWeaponStatus;
	/// <summary>
	/// 0-3, set from the gauge on release. It picks hammerPowerTxt[power] and the clip "hammerLV" +
	/// (power + 1).
	/// </summary>
	public int hammerPower;
	
	public GameObject hammerGauge;
	public GameObject hammerGaugeTag;
	public GameObject[] hammerPowerTxt;
	
	public GameObject crossBowBolt;
	public bool crossBowMode = false;
	/// <summary>
	/// Captured at touch-begin for the crossbow, because the bolt is fired later by a coroutine
	/// after the finger lifts.
	/// </summary>
	public Vector3 hitPosition;
	public string hitPosName;
	public GameObject[] crossBowPowerTxt;
	public GameObject hitObject;
	
	//tomb
	public int tombNumber;
	public UIRadioBtn[] btTomb;
	public GameObject btTombWomenLock;
	
	//choose zombie kind
	public int zombieKindNum;	
	public GameObject zombieMale;
	public GameObject zombieFemale;
	
	public UIPanelManager panelManager;
	public GameObject btSteak;
	public GameObject btSteakDisable;
	
	public GameObject btRBPDisable;
	
	public GameObject foodPanel;
	public GameObject btFoodOpen;
	public GameObject btFoodClose;
	
	public GameObject[] btSpecialFood;
	public GameObject[] btSpecialFoodDisable;
	/// <summary>
	/// Per-slot food state from PlayerPrefs "SpecialFoodStatus0..2": 1 available, 2 used, any other
	/// value disabled.
	/// </summary>
	public int[] specialFoodStatus;
	public GameObject gBloodPackUsed;
    public GameObject toxinUsed;
	
	public AudioClip[] wakeupClip;
	public AudioClip[] idle1Clip;
	public AudioClip[] idle2Clip;
	public AudioClip[] idle3Clip;
	public AudioClip[] idle4Clip;
	public AudioClip[] attack1Clip;
	public AudioClip[] attack2Clip;
	public AudioClip[] eatClip;
	public AudioClip[] bloodPackClip;
	public AudioClip[] toxinEndClip;
	public AudioClip[] touchHeadClip;
	public AudioClip[] touchBodyClip;
	public AudioClip[] touchLLClip;
	public AudioClip[] touchLAClip;
	public AudioClip[] touchRLClip;
	public AudioClip[] touchRAClip;
	public AudioClip[] stunGunAttackClip;
	public AudioClip[] chainSawAttackClip;
	public AudioClip[] chainSawHeadEndClip;
	public AudioClip[] chainSawBodyEndClip;
	public AudioClip[] chainSawLLEndClip;
	public AudioClip[] chainSawRLEndClip;
	public AudioClip[] chainSawLAEndClip;
	public AudioClip[] chainSawRAEndClip;
	public AudioClip[] grenadeEndClip;
	public AudioClip chainSawEndClip;
	public AudioClip clawClip;
	public AudioClip crack1Clip;
	public AudioClip crack2Clip;
    public AudioClip hammerTagClip;
    public AudioClip hammerHitClip;
    public AudioClip hammerStartClip;
    public AudioClip grenadeExpClip;
    public AudioClip shotGunClip;
    public AudioClip revolverClip;
    public AudioClip crossBowClip;
	
	public GameObject voiceControl;
	
	void Start () {
		// PlayerPrefs.GetInt returns 0 when the key is missing, so a first run starts with the
		// male zombie.
		zombieKindNum = PlayerPrefs.GetInt("ZombieKind");
		ZombieSetting(zombieKindNum);
		
		// While "wakeup" plays, every touch branch in Update is skipped.
		zombie.animation.CrossFade("wakeup");	
		AudioSource.PlayClipAtPoint(wakeupClip[zombieKindNum], Vector3.zero);
		
		// Integer Random.Range excludes its upper bound, so this yields 0, 1 or 2, one for each
		// bgObject entry.
		curBG = Random.Range(0,3);
		BGSetting(curBG);
		
		//bloodscreen init
		bloodScreen.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 0f);
		
		// Aiming widgets stay hidden until a hammer, crossbow or grenade touch shows them.
		hammerGauge.SetActive(false);
		crossBowTarget.SetActive(false);
		grenadeTarget.SetActive(false);
		btFoodClose.SetActive(false);
		
		// Brings the HP bar, tomb buttons, food buttons, weapon buttons and store rows in line
		// with saved PlayerPrefs.
		ZombieHPSetting();
		TombSetting();
		FoodSetting();
		WeaponSetting();
		StoreSetting();
	}
	
	/// <summary>
	/// Called at start and from the tomb buttons. Only 0 and 1 are handled; any other value still
	/// lands in zombieKindNum, but the active model stays as it was.
	/// </summary>
	public void ZombieSetting(int kind) {
		zombieKindNum = kind; 
		
		switch(kind) {
		case 0 :
			PlayerPrefs.SetInt("ZombieKind", 0);
			
			zombieMale.SetActive(true);
			zombieFemale.SetActive(false);			
			// Every later animation call goes through zombie, so it must point at the visible
			// model.
			zombie = zombieMale;
			
			btTomb[0].SetState(0);
			btTomb[1].SetState(1);
			break;
			
		case 1 :
			PlayerPrefs.SetInt("ZombieKind", 1);
			
			zombieMale.SetActive(false);
			zombieFemale.SetActive(true);
			zombie = zombieFemale;
			
			btTomb[0].SetState(1);
			btTomb[1].SetState(0);		
			break;
		}
		
		// Resets HP to full for the newly chosen model.
		ZombieHPSetting();
	}
	
	//=======================================================
	//BG Setting
	//=======================================================
	public GameObject[] bgObject;
	public int curBG;
	
	//bg change
	void BGSetting(int index) {
		// The loop is fixed at three, so bgObject needs at least three entries; all are hidden
		// before the chosen one is shown.
		for (int i=0; i<3; i++) {
			bgObject[i].SetActive(false);
		}
		
		PlayerPrefs.SetInt("BG", index);
		bgObject[index].SetActive(true);
	}
	//=======================================================
	//ZombieHP Setting: 2X OR 1X
	//=======================================================
	public void ZombieHPSetting() {
		// ToxinProcess sets this key to 1; it is never cleared in this file.
		hp2XStatus = PlayerPrefs.GetInt("HP2XStatus");
		
		if (hp2XStatus == 0) {
			hpBarObject[0].SetActive(true);
			hpBarObject[1].SetActive(false);
			
			zombieHPBar = hpBar[0];
			// Each call refills HP to the cap; after the toxin, for example, the zombie starts
			// again at 200/200.
			zombieHP = 100;
			zombieHPMax = 100;
			
		}else{
			hpBarObject[0].SetActive(false);
			hpBarObject[1].SetActive(true);
			
			zombieHPBar = hpBar[1];
			zombieHP = 200;
			zombieHPMax = 200;
		}
		
		// Zero damage only animates the current value onto the newly active bar.
		ZombieHPBarProcess(zombieHP, 0f);		
		ZombieHPColor();
	}
		
	/// <summary>
	/// Each animation chain below advances one step per frame, and only once the previous clip has
	/// stopped. The order matters: tint, then counterattack trigger, then chains, then HP drain and
	/// heal, then hunger, then touches, and finally the idle fallback when nothing plays.
	/// </summary>
	void Update () {
		
		//android back key process
		if (Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.Home)) {
			Application.Quit();
		}
			
		// Darkens at 0.1 per second while a weapon is held. From 1.0 it takes about 5 seconds of
		// holding to reach the 0.5 threshold.
		if (angryStatus && zombieColor > 0.5f && !attackStatus) {
			angryAmount = Time.deltaTime * 0.1f;
			AngryProcess(angryAmount);
		}
		
		// Recovers at the same 0.1 per second once released. The last step can push zombieColor
		// slightly above 1, since it is not clamped.
		if (!angryStatus && zombieColor < 1) {
			angryAmount = Time.deltaTime * 0.1f;
			zombieColor += angryAmount;
			
			zombieMaterial.color = new Color(1f, zombieColor, zombieColor, 1f);
			bloodScreen.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 1f - zombieColor);
		}
		
		// Hammer, shotgun and other one-shot weapons also lower zombieColor through AngryProcess,
		// so they can trip this too. attackStatus keeps it from firing twice, and grenades are
		// excluded while their own sequence runs.
		if (zombieColor <= 0.5f && !attackStatus && !grenadeStatus) {
			AudioSource.PlayClipAtPoint(crack2Clip, Vector3.zero);
			
			attackStatus = true;
			stunGunStatus = false;
			chainSawStatus = false;
			angryStatus = false;
			
			// The held weapon is removed before the attack. Overwriting prevAniNum below means the
			// finger-up branches for the stun gun (202) and chainsaw (211-221) no longer match.
			Destroy (weaponObj.gameObject);			
			if (weaponEffectObj != null) Destroy(weaponEffectObj.gameObject);
			
			// Picks 0 or 1 with equal odds.
			int randAtt = Random.Range(0, 2);
			switch (randAtt) {
				case 0:
					zombie.animation.Play("attack1Start");
					AudioSource.PlayClipAtPoint(attack1Clip[zombieKindNum], Vector3.zero);
					prevAniNum = 51;
					break;					
				
				case 1:
					zombie.animation.Play("attack2Start");
					AudioSource.PlayClipAtPoint(attack2Clip[zombieKindNum], Vector3.zero);
					
					prevAniNum = 61;
					break;
			}
		}
		
		
		//hit after processes
		//attack one
		if (prevAniNum == 51 && !zombie.animation.IsPlaying("attack1Start")) {
				zombie.animation.CrossFade("attack1Claw1");
				clawEffect.transform.localScale = new Vector3(-1f,1f,1f);
				Handheld.Vibrate();
				Instantiate(clawEffect, new Vector3(-24f, 136f, 0f), Quaternion.identity);
				AudioSource.PlayClipAtPoint(clawClip, Vector3.zero);
			
				prevAniNum = 52;
		}
		
		if (prevAniNum == 52 &&!zombie.animation.IsPlaying("attack1Claw1")) {
				zombie.animation.CrossFade("attack1Claw2");
				clawEffect.transform.localScale = new Vector3(1f,1f,1f);
				Handheld.Vibrate();
				Instantiate(clawEffect, new Vector3(39f, 32f, 0f), Quaternion.identity);
				AudioSource.PlayClipAtPoint(clawClip, Vector3.zero);
			
				prevAniNum = 53;
		}
		
		// Touches stay blocked until the last claw clip finishes.
		if (prevAniNum == 53 && !zombie.animation.IsPlaying("attack1Claw2") && attackStatus)
		{
			attackStatus = false;
		}		
		
		//attack two
		if (prevAniNum == 61 && !zombie.animation.IsPlaying("attack2Start")) {
				zombie.animation.CrossFade("attack2Punch1");
				Handheld.Vibrate();
				Instantiate(crackEffect, new Vector3(48f, 154f, 0f), Quaternion.identity);
				AudioSource.PlayClipAtPoint(crack1Clip, Vector3.zero);
			
				prevAniNum = 62;
		}
		if (prevAniNum == 62 &&!zombie.animation.IsPlaying("attack2Punch1")) {
				zombie.animation.CrossFade("attack2Punch2");
				Handheld.Vibrate();
				Instantiate(crackEffect, new Vector3(-29f, 42f, 0f), Quaternion.identity);
				AudioSource.PlayClipAtPoint(crack2Clip, Vector3.zero);
			
				prevAniNum = 63;
		}
		if (prevAniNum == 63 && !zombie.animation.IsPlaying("attack2Punch2") && attackStatus)
		{
			attackStatus = false;
		}		
		
		//GrenadeEnd
		if (prevAniNum == 271 && !zombie.animation.IsPlaying("grenadeStart")) {
				zombie.animation.CrossFade("grenade");
				AudioSource.PlayClipAtPoint(grenadeEndClip[zombieKindNum], Vector3.zero);
			
				prevAniNum = 272;
		}
		if (prevAniNum == 272 &&!zombie.animation.IsPlaying("grenade")) {
				zombie.animation.CrossFade("grenadeEnd");
				AudioSource.PlayClipAtPoint(wakeupClip[zombieKindNum], Vector3.zero);
			
				prevAniNum = 273;
				grenadeStatus = false;
		}
		
		//HammerEnd
		if (prevAniNum == 231 && hammerMode && !zombie.animation.IsPlaying("hammerLV" + (hammerPower+1))) {
			hammerMode = false;
		}
		
		
		//Toxin Process
		if (prevAniNum == 131 && !zombie.animation.IsPlaying("toxinStart")) {
				zombie.animation.CrossFade("toxin");
				AudioSource.PlayClipAtPoint(eatClip[zombieKindNum], Vector3.zero);
			
				prevAniNum = 132;
				StartCoroutine(ToxinProcess());
		}
		
		// Clearing toxinStatus re-enables touches and the food panel.
		if (prevAniNum == 133 && !zombie.animation.IsPlaying("toxinEnd")) {
			toxinObj.SetActive(false);
			zombie.animation.CrossFade("toxinClear");
			
			prevAniNum = 134;
			toxinStatus = false;
		}
		
		
		//Eat Process
		if (prevAniNum == 111 && !zombie.animation.IsPlaying("eatStart")) {
			eatStatus = true;
			zombie.animation.CrossFade("eat");
			AudioSource.PlayClipAtPoint(eatClip[zombieKindNum], Vector3.zero);
			
			prevAniNum = 112;
		}
		
		// Eating ends only when HP reaches the cap. It clears hunger and both timers, then removes
		// the steak.
		if (zombieHP >= zombieHPMax && prevAniNum == 112) {
			zombie.animation.CrossFade("eatEnd");
			
			steakStatus = false;
			eatStatus = false;
			
			hungryStatus = false;
			attackStatus = false;
			
			eatTimer = 0;
			angryTimer = 0;
			
			prevAniNum = 113;
			Destroy(steakObj);
		}
		
		
		// The drain per frame equals angryTimer, which grows by 0.01 per second. After 2 seconds
		// of holding at 60 fps, that is about 0.02 HP per frame, or 1.2 HP per second, and still
		// rising.
		if (angryStatus && zombieHP > 0 &&!attackStatus) {
			angryTimer += Time.deltaTime * 0.01f;
			ZombieHPBarProcess(zombieHP, angryTimer * -1);
		}
		
		// After 1 second of eating, each frame heals 0.1 HP, about 6 HP per second at 60 fps.
		if (eatStatus && zombieHP < zombieHPMax) {
			eatTimer += Time.deltaTime;
			ZombieHPBarProcess(zombieHP, eatTimer * 0.1f);
		}
		
		
		// Hunger starts only between animations and outside attacks, so a clip in progress delays
		// it by at least a frame.
		if (zombieHP < 10 && !zombie.animation.isPlaying && !hungryStatus && !attackStatus) {
			hungryStatus = true;
			zombie.animation.CrossFade("hungryStart");
			prevAniNum = 101;
        }
		
		if (prevAniNum == 101 && !zombie.animation.IsPlaying("hungryStart")) {
			zombie.animation.CrossFade("hungry");
			prevAniNum = 102;
		}
		
		// The buttons are re-synced every frame. The red blood pack (slot 0) is offered only while
		// hungry, and only if bought.
		if (hungryStatus) {
			btSteak.SetActive(true);
			btSteakDisable.SetActive(false);
			
			if (PlayerPrefs.GetInt("SpecialFoodStatus0") == 1) {
				btSpecialFood[0].SetActive(true);
				btRBPDisable.SetActive(false);
			}
		}else{
			btSteak.SetActive(false);
			btSteakDisable.SetActive(true);
			
			if (PlayerPrefs.GetInt("SpecialFoodStatus0") == 1) {
				btSpecialFood[0].SetActive(false);
				btRBPDisable.SetActive(true);
			}
		}
		
		//touch zombie
		if (Input.touchCount != 0) {
	   		// Every active touch is handled in turn, so two fingers can act in one frame.
	   		for (int i=0; i<Input.touchCount; i++) {
				Touch touch = Input.GetTouch(i);
				Ray ray = Camera.main.ScreenPointToRay(touch.position);
				
				// Touches are ignored during attacks, hunger, eating, open UI or store, hammer or
				// grenade sequences, toxin and blood packs. HP must also be at least 10.
				if (touch.phase == TouchPhase.Began && !attackStatus && !hungryStatus && !steakStatus && !uiStatus && !storeStatus && zombieHP >= 10 && !hammerMode && !grenadeStatus && !toxinStatus && !bloodPackStatus) {
					// Rays reach 1000 units, and colliders on layer 8 are skipped.
					if (Physics.Raycast(ray, out hit, 1000) && hit.collider.gameObject.layer != 8) {
						
						//weaponNum == 0(none)
						if (weaponNum == 0 && !zombie.animation.IsPlaying("wakeup")) {
							
							//head
							if (hit.collider.gameObject.tag == "Head") {
								zombie.animation.CrossFade("touchHead");
								AudioSource.PlayClipAtPoint(touchHeadClip[zombieKindNum], Vector3.zero);
								prevAniNum = 31;
							}
							
							//armL
							if (hit.collider.gameObject.tag == "ArmLeft") {
								zombie.animation.CrossFade("touchArmL");
								AudioSource.PlayClipAtPoint(touchLAClip[zombieKindNum], Vector3.zero);
								prevAniNum = 32;
							}
							
							//armR
							if (hit.collider.gameObject.tag == "ArmRight") {
								zombie.animation.CrossFade("touchArmR");
								AudioSource.PlayClipAtPoint(touchRAClip[zombieKindNum], Vector3.zero);
								prevAniNum = 33;
							}
							
							//body
							if (hit.collider.gameObject.tag == "Body") {
								zombie.animation.CrossFade("touchBody");
								AudioSource.PlayClipAtPoint(touchBodyClip[zombieKindNum], Vector3.zero);
								prevAniNum = 34;
							}
							
							//legL
							if (hit.collider.gameObject.tag == "LegLeft") {
								zombie.animation.CrossFade("touchLegL");
								AudioSource.PlayClipAtPoint(touchLLClip[zombieKindNum], Vector3.zero);
								prevAniNum = 35;
							}
							
							//legR
							if (hit.collider.gameObject.tag == "LegRight") {
								zombie.animation.CrossFade("touchLegR");
								AudioSource.PlayClipAtPoint(touchRLClip[zombieKindNum], Vector3.zero);
								prevAniNum = 36;
							}
						}
						
						
						//weaponNum == 1 (StunGun)
						if (weaponNum == 1 && !zombie.animation.IsPlaying("wakeup") && !stunGunStatus && hit.collider.gameObject.layer == 9) {
							stunGunStatus = true;
							
							weaponObj = Instantiate(stunGunPrefab, new Vector3(hit.point.x, hit.point.y, hit.point.z-0.5f), Quaternion.identity) as GameObject;
							weaponObj.transform.eulerAngles = new Vector3(-26f, 18f, 0f);							
							weaponEffectObj = Instantiate(stunGunEffect, new Vector3(0f, 4f, -1.5f), Quaternion.identity) as GameObject;							
							
							zombie.animation.CrossFade("stunGun");
							AudioSource.PlayClipAtPoint(stunGunAttackClip[zombieKindNum], Vector3.zero);
							
							prevAniNum = 202;
							angryStatus = true;
						}
						
						
						//ChainSaw
						if (weaponNum == 2 && !zombie.animation.IsPlaying("wakeup") && !chainSawStatus) {
							
							//head
							if (hit.collider.gameObject.tag == "Head") {
								chainSawStatus = true;
								
								weaponObj = Instantiate(chainSawPrefab, new Vector3(hit.point.x-0.3f, hit.point.y, hit.point.z), Quaternion.identity) as GameObject;
								weaponObj.transform.eulerAngles = new Vector3(-26f, 18f, 6.7f);
								
								zombie.animation.CrossFade("chainSawHead");
								AudioSource.PlayClipAtPoint(chainSawAttackClip[zombieKindNum], Vector3.zero);
								
								prevAniNum = 211;
								angryStatus = true;
							}
							
							//body
							if (hit.collider.gameObject.tag == "Body") {
								chainSawStatus = true;
								
								weaponObj = Instantiate(chainSawPrefab, new Vector3(hit.point.x-0.3f, hit.point.y, hit.point.z), Quaternion.identity) as GameObject;
								weaponObj.transform.eulerAngles = new Vector3(-26f, 18f, 6.7f);
								zombie.animation.CrossFade("chainSawBody");								
								AudioSource.PlayClipAtPoint(chainSawAttackClip[zombieKindNum], Vector3.zero);
								
								prevAniNum = 213;
								angryStatus = true;
							}
							
							//armRight
							if (hit.collider.gameObject.tag == "ArmRight") {
								chainSawStatus = true;
								
								weaponObj = Instantiate(chainSawPrefab, new Vector3(hit.point.x-0.3f, hit.point.y, hit.point.z), Quaternion.identity) as GameObject;
								weaponObj.transform.eulerAngles = new Vector3(-26f, 18f, 6.7f);
								zombie.animation.CrossFade("chainSawArmR");								
								AudioSource.PlayClipAtPoint(chainSawAttackClip[zombieKindNum], Vector3.zero);
								
								prevAniNum = 215;
								angryStatus = true;
							}
							
							//armLeft
							if (hit.collider.gameObject.tag == "ArmLeft") {
								chainSawStatus = true;
								
								weaponObj = Instantiate(chainSawPrefab, new Vector3(hit.point.x-0.3f, hit.point.y, hit.point.z), Quaternion.identity) as GameObject;
								weaponObj.transform.eulerAngles = new Vector3(-26f, 18f, 6.7f);
								zombie.animation.CrossFade("chainSawArmL");								
								AudioSource.PlayClipAtPoint(chainSawAttackClip[zombieKindNum], Vector3.zero);
								
								prevAniNum = 217;
								angryStatus = true;
							}
							
							//legRight
							if (hit.collider.gameObject.tag == "LegRight") {
								chainSawStatus = true;
								
								weaponObj = Instantiate(chainSawPrefab, new Vector3(hit.point.x-0.3f, hit.point.y, hit.point.z), Quaternion.identity) as GameObject;
								weaponObj.transform.eulerAngles = new Vector3(-26f, 18f, 6.7f);
								zombie.animation.CrossFade("chainSawLegR");								
								AudioSource.PlayClipAtPoint(chainSawAttackClip[zombieKindNum], Vector3.zero);
								
								prevAniNum = 219;
								angryStatus = true;
							}
							
							//legLeft
							if (hit.collider.gameObject.tag == "LegLeft") {
								chainSawStatus = true;
								
								weaponObj = Instantiate(chainSawPrefab, new Vector3(hit.point.x-0.3f, hit.point.y, hit.point.z), Quaternion.identity) as GameObject;
								weaponObj.transform.eulerAngles = new Vector3(-26f, 18f, 6.7f);
								zombie.animation.CrossFade("chainSawLegL");								
								AudioSource.PlayClipAtPoint(chainSawAttackClip[zombieKindNum], Vector3.zero);
								
								prevAniNum = 221;
								angryStatus = true;
							}
						}
						
						//Hammer
						if (weaponNum == 3 && !zombie.animation.IsPlaying("wakeup") && !hammerStatus && !hammerMode && prevAniNum != 231 && hit.collider.gameObject.layer == 9) {
							hammerStatus = true;
							hammerGauge.transform.position = new Vector3(0, hit.point.y + 1, -2f);
							hammerGauge.SetActive(true);
						}
						
						//CrossBow
						if (weaponNum == 5 && !zombie.animation.IsPlaying("wakeup") && !crossBowStatus && !crossBowMode && hit.collider.gameObject.layer == 9) {
							crossBowStatus = true;
							
							weaponObj = Instantiate(crossBowPrefab) as GameObject;
							crossBowTarget.transform.position = new Vector3(hit.point.x, hit.point.y, -2f);
							crossBowTarget.SetActive(true);
							
							hitPosition = hit.point;
							hitPosName = hit.collider.gameObject.tag;
							
							hitObject = hit.collider.gameObject;
						}
						
						//Revolver
						if (weaponNum == 6 && !zombie.animation.IsPlaying("wakeup") && !revolverStatus && hit.collider.gameObject.layer == 9) {
							revolverStatus = true;
							
							weaponObj = Instantiate(revolverPrefab) as GameObject;
							revolverEffect.gameObject.transform.position = new Vector3(hit.point.x, hit.point.y, hit.point.z);
							revolverEffect.Play();
							AudioSource.PlayClipAtPoint(revolverClip, Vector3.zero);
							
							StartCoroutine(RevolverProcess());
							
							//head
							if (hit.collider.gameObject.tag == "Head") {
								zombie.animation.CrossFade("revolverHead");
							}
							
							//body
							if (hit.collider.gameObject.tag == "Body") {
								zombie.animation.CrossFade("revolverBody");
							}
							
							//armRight
							if (hit.collider.gameObject.tag == "ArmRight") {
								zombie.animation.CrossFade("revolverArmR");
							}
							
							//armLeft
							if (hit.collider.gameObject.tag == "ArmLeft") {
								zombie.animation.CrossFade("revolverArmL");
							}
							
							//legRight
							if (hit.collider.gameObject.tag == "LegRight") {
								zombie.animation.CrossFade("revolverLegR");
							}
							
							//legLeft
							if (hit.collider.gameObject.tag == "LegLeft") {
								zombie.animation.CrossFade("revolverLegL");
							}
						}
						
						//ShotGun
						if (weaponNum == 7 && !zombie.animation.IsPlaying("wakeup") && !shotGunStatus && hit.collider.gameObject.layer == 9) {
							shotGunStatus = true;
							
							weaponObj = Instantiate(shotGunPrefab) as GameObject;
							shotGunEffect.gameObject.transform.position = new Vector3(hit.point.x, hit.point.y, hit.point.z);
							shotGunEffect.Play();
							AudioSource.PlayClipAtPoint(shotGunClip, Vector3.zero);
							
							StartCoroutine(ShotGunProcess());
							
							//head
							if (hit.collider.gameObject.tag == "Head") {
								zombie.animation.CrossFade("shotGunHead");
							}
							
							//body
							if (hit.collider.gameObject.tag == "Body") {
								zombie.animation.CrossFade("shotGunBody");
							}
							
							//armRight
							if (hit.collider.gameObject.tag == "ArmRight") {
								zombie.animation.CrossFade("shotGunArmR");
							}
							
							//armLeft
							if (hit.collider.gameObject.tag == "ArmLeft") {
								zombie.animation.CrossFade("shotGunArmL");
							}
							
							//legRight
							if (hit.collider.gameObject.tag == "LegRight") {
								zombie.animation.CrossFade("shotGunLegR");
							}
							
							//legLeft
							if (hit.collider.gameObject.tag == "LegLeft") {
								zombie.animation.CrossFade("shotGunLegL");
							}
						}
						
						//Grenade
						if (weaponNum == 8 && !zombie.animation.IsPlaying("wakeup") && !grenadeStatus && hit.collider.gameObject.layer == 9) {
							grenadeStatus = true;
							
							weaponObj = Instantiate(grenadePrefab, new Vector3(0, 10, -1.4f), 
							                        new Quaternion(Random.Range(0,90), Random.Range(0,90), Random.Range(0,90), 0)) as GameObject;
							grenadeTarget.SetActive(true);
							
							StartCoroutine(GrenadeProcess());
						}
					}
				}
						
				//finger up, attack process
				if (touch.phase == TouchPhase.Ended) {
					// Lifting any finger stops the anger and drain, even for weapons that are not
					// held.
					angryStatus = false;
						
					//StunGun
					if (prevAniNum == 202) {
						stunGunStatus = false;
						Destroy (weaponObj.gameObject);
						Destroy (weaponEffectObj.gameObject);
						
						zombie.animation.CrossFade("stunGunEnd");
						prevAniNum = 203;
						angryTimer = 0;
					}
					
					//ChainSaw
					switch (prevAniNum) {
					case 211:
						chainSawStatus = false;
						Destroy (weaponObj.gameObject);
						zombie.animation.CrossFade("chainSawHeadEnd");
						
						AudioSource.PlayClipAtPoint(chainSawHeadEndClip[zombieKindNum], Vector3.zero);
						AudioSource.PlayClipAtPoint(chainSawEndClip, Vector3.zero);
						prevAniNum = 212;
						angryTimer = 0;
						break;
					case 213:
						chainSawStatus = false;
						Destroy (weaponObj.gameObject);
						zombie.animation.CrossFade("chainSawBodyEnd");
						
						AudioSource.PlayClipAtPoint(chainSawBodyEndClip[zombieKindNum], Vector3.zero);
						AudioSource.PlayClipAtPoint(chainSawEndClip, Vector3.zero);
						prevAniNum = 214;
						angryTimer = 0;
						break;
					case 215:
						chainSawStatus = false;
						Destroy (weaponObj.gameObject);
						zombie.animation.CrossFade("chainSawArmREnd");
						
						AudioSource.PlayClipAtPoint(chainSawRAEndClip[zombieKindNum], Vector3.zero);
						AudioSource.PlayClipAtPoint(chainSawEndClip, Vector3.zero);
						prevAniNum = 216;
						angryTimer = 0;
						break;
					case 217:
						chainSawStatus = false;
						Destroy (weaponObj.gameObject);
						zombie.animation.CrossFade("chainSawArmLEnd");
						
						AudioSource.PlayClipAtPoint(chainSawLAEndClip[zombieKindNum], Vector3.zero);
						AudioSource.PlayClipAtPoint(chainSawEndClip, Vector3.zero);
						prevAniNum = 218;
						angryTimer = 0;
						break;
					case 219:
						chainSawStatus = false;
						Destroy (weaponObj.gameObject);
						zombie.animation.CrossFade("chainSawLegREnd");
						
						AudioSource.PlayClipAtPoint(chainSawRLEndClip[zombieKindNum], Vector3.zero);
						AudioSource.PlayClipAtPoint(chainSawEndClip, Vector3.zero);
						prevAniNum = 220;
						angryTimer = 0;
						break;
					case 221:
						chainSawStatus = false;
						Destroy (weaponObj.gameObject);
						zombie.animation.CrossFade("chainSawLegLEnd");
						
						AudioSource.PlayClipAtPoint(chainSawLLEndClip[zombieKindNum], Vector3.zero);
						AudioSource.PlayClipAtPoint(chainSawEndClip, Vector3.zero);
						prevAniNum = 222;
						angryTimer = 0;
						break;
					}
					
					//Hammer
					if (hammerStatus && !hammerMode && prevAniNum != 231) {
						hammerStatus = false;
						hammerMode = true;
						hammerGaugeTag.animation.Stop();
						
						hammerPower = 0;
						
						if (hammerGaugeTag.transform.position.x <= -0.8f || hammerGaugeTag.transform.position.x >= 0.8f) {
							hammerPower = 0;
						}else if (hammerGaugeTag.transform.position.x <= -0.5f || hammerGaugeTag.transform.position.x >= 0.5f) {
							hammerPower = 1;
						}else if (hammerGaugeTag.transform.position.x <= -0.1f || hammerGaugeTag.transform.position.x >= 0.1f) {
							hammerPower = 2;
						}else {
							hammerPower = 3;
						}
						
						StartCoroutine(HammerProcess(hammerPower));
					}
					
					
					//CrossBow
					if (crossBowStatus && !crossBowMode) {
						crossBowStatus = false;
						crossBowMode = true;
						crossBowTargetTag.animation.Stop();
						int cbPower = 0;
						
						if (crossBowTargetTag.transform.localScale.x >= 0.59f || crossBowTargetTag.transform.localScale.x <= 0.23f) {
							cbPower = 0;
						}else if (crossBowTargetTag.transform.localScale.x >= 0.48f) {
							cbPower = 1;
						}else if (crossBowTargetTag.transform.localScale.x >= 0.395f) {
							cbPower = 2;
						}else if (crossBowTargetTag.transform.localScale.x >= 0.32f) {
							cbPower = 3;
						}else {
							cbPower = 4;
						}
						Instantiate(crossBowPowerTxt[cbPower]);
						
						if (cbPower == 0) {
							StartCoroutine(CrossBowMiss());
						}else{
							StartCoroutine(CrossBowProcess(cbPower));
						}
					}
				}
			}
		}
		
		if (!zombie.animation.isPlaying) {
			// Rolls 1-10. Rolls 1-5 (half the time) play idle1. Rolls 6-8 play the other idles,
			// unless that idle just played. Rolls 9-10 attack only below 50 HP. A roll whose
			// condition fails plays nothing, so the next frame rolls again.
			int randAni = Random.Range(1, 11);
			
			//-----normal
			if (randAni <= 5) {
				zombie.animation.Play("idle1");
				prevAniNum = 1;
			}
			
			if (randAni == 6 && prevAniNum != 2) {						
				zombie.animation.Play("idle2");
				AudioSource.PlayClipAtPoint(idle2Clip[zombieKindNum], Vector3.zero);
				prevAniNum = 2;
			}
			
			if (randAni == 7 && prevAniNum != 3) {						
				zombie.animation.Play("idle3");
				AudioSource.PlayClipAtPoint(idle3Clip[zombieKindNum], Vector3.zero);
				prevAniNum = 3;
			}
			
			if (randAni == 8 && prevAniNum != 4) {						
				zombie.animation.Play("idle4");
				AudioSource.PlayClipAtPoint(idle4Clip[zombieKindNum], Vector3.zero);
				prevAniNum = 4;
			}
			
			if (randAni == 9 && prevAniNum != 51 && zombieHP < 50 && !crossBowStatus && !hammerStatus && !grenadeStatus) {
				attackStatus = true;
				zombie.animation.Play("attack1Start");
				AudioSource.PlayClipAtPoint(attack1Clip[zombieKindNum], Vector3.zero);
				prevAniNum = 51;
			}
			
			if (randAni == 10 && prevAniNum != 61 && zombieHP < 50 && !crossBowStatus && !hammerStatus && !grenadeStatus) {
				attackStatus = true;
				zombie.animation.Play("attack2Start");
				AudioSource.PlayClipAtPoint(attack2Clip[zombieKindNum], Vector3.zero);
				prevAniNum = 61;
			}
		}
	}
	//===============================================
	//AngryProcess
	void AngryProcess(float amount) {
		// zombieColor is not clamped. For example, a shotgun (0.3) from 0.8 lands on 0.5, and the
		// next Update starts a counterattack.
		zombieColor -= amount;
		
		zombieMaterial.color = new Color(1f, zombieColor, zombieColor, 1f);
		bloodScreen.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 1f - zombieColor);
	}
	//===============================================
	//HammerProcess
	IEnumerator HammerProcess(int power) {
		// Timeline: the text and sound play at 0 seconds, the hammer appears at 1.0, the effect
		// starts at 1.6, and the hit lands at 1.8. Cleanup happens at 2.8.
		Instantiate(hammerPowerTxt[power]);
		AudioSource.PlayClipAtPoint(hammerTagClip, Vector3.zero);
		yield return new WaitForSeconds(1f);
		
		hammerGauge.SetActive(false);
		weaponObj = Instantiate(hammerPrefab) as GameObject;
		
		yield return new WaitForSeconds(0.6f);
		hammerEffect.Play();
		
		yield return new WaitForSeconds(0.2f);
		iTween.ShakePosition(mainCamera, iTween.Hash("amount", new Vector3(0f, 1f, 0f), "time", 0.3f));
		AudioSource.PlayClipAtPoint(hammerHitClip, Vector3.zero);
		
		zombie.animation.Play("hammerLV" + (power+1));
		prevAniNum = 231;
		// Damage is 10 + 10 × power and anger is 0.1 + 0.1 × power, so power 3 deals 40 HP and 0.4
		// tint.
		ZombieHPBarProcess(zombieHP, (10f + (power * 10f)) * -1);
		AngryProcess(0.1f + (power * 0.1f));
		
		yield return new WaitForSeconds(1f);
		Destroy (weaponObj.gameObject);
		AudioSource.PlayClipAtPoint(wakeupClip[zombieKindNum], Vector3.zero);
		
		// Puts the camera back at its fixed position once the shake is over.
		mainCamera.transform.position = new Vector3(0f, 4.5f, -10);
	}
	//===============================================
	//CrossBowProcess
	IEnumerator CrossBowProcess(int cbPower) {
		weaponObj.animation.Play("fire");
		AudioSource.PlayClipAtPoint(crossBowClip, Vector3.zero);
		yield return new WaitForSeconds(0.1f);
		
		GameObject tmpBolt = Instantiate(crossBowBolt, hitPosition, Quaternion.identity) as GameObject;
		// Parenting the bolt to the struck collider makes it follow that body part's animation.
		tmpBolt.transform.parent = hitObject.transform;
		crossBowEffect.gameObject.transform.position = hitPosition;
		crossBowEffect.Play();
		
		//head
		if (hitPosName == "Head") {
			zombie.animation.CrossFade("revolverHead");
		}
		
		//body
		if (hitPosName == "Body") {
			zombie.animation.CrossFade("revolverBody");
		}
		
		//armRight
		if (hitPosName == "ArmRight") {
			zombie.animation.CrossFade("revolverArmR");
		}
		
		//armLeft
		if (hitPosName == "ArmLeft") {
			zombie.animation.CrossFade("revolverArmL");
		}
		
		//legRight
		if (hitPosName == "LegRight") {
			zombie.animation.CrossFade("revolverLegR");
		}
		
		//legLeft
		if (hitPosName == "LegLeft") {
			zombie.animation.CrossFade("revolverLegL");
		}
		
		// Damage is 5 × power and anger is 0.05 + 0.05 × power; power 4 deals 20 HP and 0.25 tint.
		ZombieHPBarProcess(zombieHP, cbPower * -5);
		AngryProcess(0.05f + (cbPower * 0.05f));
			
		yield return new WaitForSeconds(0.4f);
		crossBowTarget.SetActive(false);
		Destroy(weaponObj);
		
		// Clearing crossBowMode allows the next crossbow touch.
		crossBowMode = false;
	}
	
	/// <summary>
	/// A miss skips the damage and only cleans up after half a second.
	/// </summary>
	IEnumerator CrossBowMiss() {
		yield return new WaitForSeconds(0.5f);
		crossBowTarget.SetActive(false);
		Destroy(weaponObj);
		
		crossBowMode = false;
	}
	//===============================================
	//RevolverProcess
	IEnumerator RevolverProcess() {
		// This runs before the first yield, so the 5 HP and 0.15 tint land in the same frame as
		// the touch.
		ZombieHPBarProcess(zombieHP, -5f);
		AngryProcess(0.15f);
		
		yield return new WaitForSeconds(0.6f);
		Destroy (weaponObj);
		revolverStatus = false;
	}
	//===============================================
	//ShotGunProcess
	IEnumerator ShotGunProcess() {
		// Applied on the touch frame: 10 HP and 0.3 tint.
		ZombieHPBarProcess(zombieHP, -10f);
		AngryProcess(0.3f);
		
		yield return new WaitForSeconds(0.6f);
		Destroy (weaponObj);
		
		yield return new WaitForSeconds(1.4f);
		shotGunStatus = false;
	}
	//===============================================
	//GrenadeProcess
	IEnumerator GrenadeProcess() {
		yield return new WaitForSeconds(3f);
		float distance = Vector3.Distance(weaponObj.transform.position, grenadeTarget.transform.position);
		int grenadePower;
		
		// The grenade's distance to the target sets its power. At 2.1 or more, power is 0; from
		// 1.4 up to 2.1 it is 1; from 0.7 up to 1.4 it is 2; below 0.7 it is 3.
		if (distance >= 2.1f) {
			grenadePower = 0;
		}else if (distance >= 1.4f) {
			grenadePower = 1;
		}else if (distance >= 0.7f) {
			grenadePower = 2;
		}else {
			grenadePower = 3;
		}
		
		// Reuses the hammer's power texts, so hammerPowerTxt needs four entries.
		Instantiate(hammerPowerTxt[grenadePower]);
		
		grenadeTarget.SetActive(false);
		Destroy (weaponObj.gameObject);
		grenadeEffect.Play();
		AudioSource.PlayClipAtPoint(grenadeExpClip, Vector3.zero);
		
		// Damage is 10 + 30 × power. Power 3 deals 100, which empties a 100-HP bar; after the
		// green pack it deals 50.
		ZombieHPBarProcess(zombieHP, (10 + (grenadePower*30)) * -1);
		AngryProcess(0.2f + (grenadePower*0.1f));
		
		zombie.animation.CrossFade("grenadeStart");
		// Hands control to Update's grenade chain.
		prevAniNum = 271;
		
	}
	
	//===============================================
	//WeaponSelected
	public void WeaponSelected (int weapon) {		
		// Resets the previously selected button, whose index is weaponNum - 1.
		if (weaponNum != 0) {
			btWeapon[weaponNum -1].SetToggleState(0);
		}
		
		// Reads the pressed button's state after that reset. State 0 means no weapon; state 1
		// selects it as weapon + 1.
		if (btWeapon[weapon].StateNum == 0) {
			weaponNum = 0;
		}
		
		if (btWeapon[weapon].StateNum == 1) {
			weaponNum = weapon + 1;
		}
		
		print (weaponNum);
	}
	
	//eat steak
	public void SteakPressed() {
		// The steak is offered only to a hungry zombie.
		if (!hungryStatus) {
			return;
		}
		
		// Closes the food panel before steakStatus is set, and that flag blocks touches until
		// eating ends.
		FoodPanel(1);
		steakObj = Instantiate(steakPrefab) as GameObject;
		steakStatus = true;
		zombie.animation.CrossFade("eatStart");
		prevAniNum = 111;
	}
	
	//=====set hp color=====
	public void ZombieHPColor() {
		// A used green blood pack (status 2) turns the bar green for good; otherwise it is red.
		if (PlayerPrefs.GetInt("SpecialFoodStatus1") == 2) {
			zombieHPBar.renderer.material.color = new Color(0f, 1f, 0f, 1f);
		}else{
			zombieHPBar.renderer.material.color = new Color(1f, 0f, 0f, 1f);
		}
	}
	
	//-----use blood pack-----
	public void UseRBloodPack() {
		// Refused while eating. It writes no used state to PlayerPrefs, so it is offered again
		// whenever the zombie is hungry.
		if (eatStatus) {
			return;
		}
		
		// Closes the panel before bloodPackStatus is set, because FoodPanel refuses to move while
		// that flag is on.
		FoodPanel(1);
		zombie.animation.CrossFade("pack");
		prevAniNum = 122;
		
		AudioSource.PlayClipAtPoint(bloodPackClip[zombieKindNum], Vector3.zero);
		
		if (PlayerPrefs.GetInt("ZombieKind") == 0) {
			maleRBloodPack.SetActive(true);
		}else{
			femaleRBloodPack.SetActive(true);
		}
		
		bloodPackStatus = true;
		
		StartCoroutine(RBloodPackProcess());
	}
	
	/// <summary>
	/// Over 4.4 seconds in total, it refills HP to the cap at the 2-second mark, since damage
	/// equals max minus current, and then hides the pack.
	/// </summary>
	IEnumerator RBloodPackProcess() {
		yield return new WaitForSeconds(2f);
		zombie.animation.CrossFade("packClear");
		prevAniNum = 124;
		
		ZombieHPBarProcess(zombieHP, zombieHPMax - zombieHP);
		
		yield return new WaitForSeconds(2.4f);
		maleRBloodPack.SetActive(false);
		femaleRBloodPack.SetActive(false);
		
		bloodPackStatus = false;
		hungryStatus = false;
	}
	
	/// <summary>
	/// Marks slot 1 as used. From then on ZombieHPBarProcess halves all damage and the bar turns
	/// green.
	/// </summary>
	public void UseGBloodPack() {
		FoodPanel(1);
		PlayerPrefs.SetInt("SpecialFoodStatus1", 2);
		FoodSetting();
		
		zombie.animation.CrossFade("pack");
		prevAniNum = 122;
		
		AudioSource.PlayClipAtPoint(bloodPackClip[zombieKindNum], Vector3.zero);
		
		if (PlayerPrefs.GetInt("ZombieKind") == 0) {
			maleGBloodPack.SetActive(true);
		}else{
			femaleGBloodPack.SetActive(true);
		}
		
		bloodPackStatus = true;
		
		StartCoroutine(GBloodPackProcess());
	}
	
	/// <summary>
	/// Same timing as the red pack, plus a bar colour refresh once status 2 is stored.
	/// </summary>
	IEnumerator GBloodPackProcess() {
		yield return new WaitForSeconds(2f);
		zombie.animation.CrossFade("packClear");
		prevAniNum = 124;
		
		ZombieHPBarProcess(zombieHP, zombieHPMax - zombieHP);
		ZombieHPColor();
		
		yield return new WaitForSeconds(2.4f);
		maleGBloodPack.SetActive(false);
		femaleGBloodPack.SetActive(false);
		
		bloodPackStatus = false;
		hungryStatus = false;
	}
	
	/// <summary>
	/// Marks slot 2 as used, then sizes the toxin prop for the current model. toxinStatus blocks
	/// touches and the food panel until the chain in Update ends.
	/// </summary>
	public void UseToxin() {
		FoodPanel(1);
		PlayerPrefs.SetInt("SpecialFoodStatus2", 2);
		FoodSetting();
		
		if (PlayerPrefs.GetInt("ZombieKind") == 0) {
			toxinObj.transform.localScale = new Vector3(2f, 2f, 2f);
		}else{
			toxinObj.transform.localScale = new Vector3(1.85f, 1.85f, 1.85f);
		}
		
		toxinObj.SetActive(true);
		zombie.animation.CrossFade("toxinStart");
		prevAniNum = 131;
		
		toxinStatus = true;
	}
	
	/// <summary>
	/// Runs 3 seconds into the toxin chain. It saves HP2XStatus = 1, so the zombie switches to the
	/// 200-HP bar at full health, now and on later runs.
	/// </summary>
	IEnumerator ToxinProcess() {
		yield return new WaitForSeconds(3f);
		zombie.animation.CrossFade("toxinEnd");
		prevAniNum = 133;
		AudioSource.PlayClipAtPoint(toxinEndClip[zombieKindNum], Vector3.zero);
		
		PlayerPrefs.SetInt("HP2XStatus", 1);
		ZombieHPSetting();
		hungryStatus = false;
	}
	//-----tomb options-----
	public void TombSetting() {
		// Purchased item 0 unlocks the female tomb button; otherwise a lock overlay covers it.
		int womenStatus = PlayerPrefs.GetInt("SpecialItemStatus0");
		
		if (womenStatus == 1) {
			btTomb[1].gameObject.SetActive(true);
			btTombWomenLock.SetActive(false);
		}else{
			btTomb[1].gameObject.SetActive(false);
			btTombWomenLock.SetActive(true);
		}
	}
	
	public void TombBTPressed() {
		// Opens only when prevAniNum is 30 or less, so any reaction, weapon or food state above 30
		// blocks it.
		if (prevAniNum > 30) {
			return;
		}
		
		panelManager.BringIn("TombPanel");
		UIStatusChange(1);
	}
	
	//-----UI Status-----
	public void UIStatusChange(int status) {
		// Any value other than 0 or 1 leaves uiStatus unchanged.
		switch (status) {
			case 0 :
				uiStatus = false;
				break;
			case 1 :
				uiStatus = true;
				break;
		}
	}
	
	//food using panel setting
	public void FoodSetting() {
		// Rebuilt each call from PlayerPrefs. btSpecialFood and btSpecialFoodDisable need three
		// entries each.
		specialFoodStatus = new int[3];
		
		for (int i=0; i<3; i++) {
			
			specialFoodStatus[i] = PlayerPrefs.GetInt("SpecialFoodStatus" + i);
			
			if (specialFoodStatus[i] == 1) {
				btSpecialFood[i].SetActive(true);
				btSpecialFoodDisable[i].SetActive(false);
				
				if (i == 1) {
					gBloodPackUsed.SetActive(false);
				}
				
				if (i == 2) {
					toxinUsed.SetActive(false);
				}
				
			}else if(specialFoodStatus[i] == 2) {
				btSpecialFood[i].SetActive(false);
				btSpecialFoodDisable[i].SetActive(false);
				
				if (i == 1) {
					gBloodPackUsed.SetActive(true);
				}
				
				if (i == 2) {
					toxinUsed.SetActive(true);
				}
				
			}else{
				btSpecialFood[i].SetActive(false);
				btSpecialFoodDisable[i].SetActive(true);
				
				if (i == 1) gBloodPackUsed.SetActive(false);
				if (i == 2) toxinUsed.SetActive(false);
			}
		}
	}
	
	//open or close food panel
	public void FoodPanel(int status) {
		// The panel cannot move during toxin, blood pack, eating or anger. This is why the item
		// methods call it before setting their own flags.
		if (toxinStatus || bloodPackStatus || eatStatus || angryStatus) {
			return;
		}
		
		switch (status) {
			// 0 slides the panel 400 units left to open it; 1 slides it 400 units right to close
			// it.
			case 0 :
				btFoodOpen.SetActive(false);
				btFoodClose.SetActive(true);			
				
				iTween.MoveBy(foodPanel, iTween.Hash("x", -400f, "time", 0.1f, "easeType", "linear"));
				break;
				
			case 1 :
				btFoodOpen.SetActive(true);
				btFoodClose.SetActive(false);
				
				iTween.MoveBy(foodPanel, iTween.Hash("x", 400f, "time", 0.1f, "easeType", "linear"));
				break;
		}
	}
		
	//weapon setting
	public void WeaponSetting() {
		// Buying item 2 unlocks all six special weapon buttons at once, so both arrays need six
		// entries.
		int weaponStatus = PlayerPrefs.GetInt("SpecialItemStatus2");
		if (weaponStatus == 1) {
			for (int i=0; i<6; i++) {
				btSpecialWeapon[i].SetActive(true);
				btSpecialWeaponDisable[i].SetActive(false);
			}
		}else{
			for (int i=0; i<6; i++) {
				btSpecialWeapon[i].SetActive(false);
				btSpecialWeaponDisable[i].SetActive(true);
			}
		}		
	}
	
	//store status setting
	public void StoreSetting() {
		storeItemStatus = new int[3];
		
		for (int i=0; i<3; i++) {
			storeItemStatus[i] = PlayerPrefs.GetInt("SpecialItemStatus" + i);
			
			//already purchase
			if (storeItemStatus[i] == 1) {
				btStoreBuy[i].SetActive(false);
				storeSoldOut[i].SetActive(true);
			
			}else{
				btStoreBuy[i].SetActive(true);
				storeSoldOut[i].SetActive(false);
			}
		}
	}
	
	//store
	public void StoreOpen() {
		// storeStatus blocks touches on the zombie until StoreClose runs.
		storeStatus = true;
		storePanelManager.BringIn("ArmoryPanel");
	}
	
	public void StoreClose() {
		storeStatus = false;
	}
	
	//=====ZombieHP Bar Setting=====
	void ZombieHPBarProcess(float curHP, float damage) {
		if (PlayerPrefs.GetInt("SpecialFoodStatus1") == 2 && damage < 0) {
			damage *= 0.5f;
		}
		
		zombieHP = curHP + damage;		
		if (zombieHP <= 0) zombieHP = 0;		
		
		
		// The cap here is chosen from the PlayerPrefs key and not from zombieHPMax.
		if (PlayerPrefs.GetInt("HP2XStatus") == 0) {
			if (zombieHP >= 100) zombieHP = 100;
		}else{
			if (zombieHP >= 200) {
				zombieHP = 200;
			}
		}
		
		float fromValue = curHP / zombieHPMax;
		float toValue = zombieHP / zombieHPMax;
		if (toValue <= 0) toValue = 0;
		if (toValue >= 1) toValue = 1;
		
		// Over 0.1 seconds, iTween calls ZombieHPGauge by name with each step, so that method's
		// name and float parameter must stay as they are.
		iTween.ValueTo(gameObject, iTween.Hash("time", 0.1f, "from", fromValue, 
			"to", toValue, "easetype", iTween.EaseType.linear, "onupdate", "ZombieHPGauge"));
	}
	
	//=====ZombieHPGauge=====
	void ZombieHPGauge(float hpValue) {
		// Receives iTween's 0-1 fraction and writes it to the current bar.
		zombieHPBar.Value = hpValue;
	}
}
