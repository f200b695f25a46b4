/*
 * Runs one player's equipment, damage, debuffs, death and end-of-match results, both on the owning
 * client and on remote copies reached through Photon RPCs. Start runs on the owner only: it wires
 * in the EquipmentManager, GasManager and WorldManager found on the world object and replays the
 * saved appearance as buffered EquipItem calls. Damage arrives through TakeDamage on every client.
 * When health reaches zero, Die runs everywhere, while rewards, saved stats and the lobby
 * countdown run only on the owner. Debuffs are named coroutines that each RPC restarts, and they
 * share the slowed flag and the blood effect target set by HealthbarProcess.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

public class PlayerManager : MonoBehaviour 
{
	#region Player Slots
	public PlayerSlotManager helmetSlot; 
	public PlayerSlotManager hairSlot; 
	public PlayerSlotManager eyeSlot; 
	public PlayerSlotManager chestSlot; 
	public PlayerSlotManager chestAddSlot; 
	public PlayerSlotManager shoulderSlot; 
	public PlayerSlotManager armSlot;
	public PlayerSlotManager mainWeaponSlot; 
	public PlayerSlotManager offWeaponSlot;
	public PlayerSlotManager beltSlot; 
	public PlayerSlotManager legSlot;
	public PlayerSlotManager cloakSlot;
	#endregion

	/// <summary>
	/// Comma-separated codes of items equipped with isItem set. Die sends this string to the master
	/// client, so the dropped chest carries these codes.
	/// </summary>
	public string backpackDbCode;

	private PlayerStats ps;
	public PhotonView photonView;
	public EquipmentManager em;
	private SkillDatabase sd;

	public AudioSource source;
	public AudioClip equipClip; 
	public List<ItemBase> backpackItems;

	[Header("Foot Sounds")]
	public AudioSource audioSource;
	public AudioClip[] grassClips;
	public AudioClip[] dirtClips;
	public AudioClip[] woodClips;
	public AudioClip[] rockClips;

	public Animator anim; 
	private AxisPlayerMove apm;

	public HUDText hudText;

	public bool isDead;
	public AudioClip[] dieClips;
	public GameObject skillButtons;
	private GameObject dieScreen;
	private WorldManager wm;
	public bool canUseSkill = true;

	public CameraFilterPack_Vision_Blood_Fast bloodFX;
	/// <summary>
	/// The value that bloodFX.HoleSize eases toward in Update. HealthbarProcess sets it to the
	/// health ratio plus 0.75.
	/// </summary>
	private float targetFXScale;

	#region Debuffs
	public bool slowed;
	public bool stunned; 
	public bool burning;
	/// <summary>
	/// Slow and hamstring are tracked separately, so ending one leaves the player slowed while the
	/// other still runs.
	/// </summary>
	private bool slowLasts, hamstringLasts;

	#region Arrows
	public GameObject frostBoltArrow;
	public GameObject iceLanceArrow; 
	public GameObject thunderBoltArrow; 
	public GameObject fireBallArrow; 
	public GameObject fireBlastArrow; 
	#endregion

	#region Stun
	[SerializeField] private ParticleSystem[] stunFXS;
	[SerializeField] private AudioSource stunSource;
	[SerializeField] private AudioClip stunClip;
	#endregion

	#region Slow
	[SerializeField] private ParticleSystem[] slowFXS;
	[SerializeField] private AudioSource slowSource;
	[SerializeField] private AudioClip slowClip;
	#endregion

	#region Poison
	[SerializeField] private AudioSource poisonSource;
	[SerializeField] private AudioClip poisonClip;
	[SerializeField] private ParticleSystem[] poisonFXS;
	#endregion

	#region Bleed
	[SerializeField] private AudioSource bleedSource;
	[SerializeField] private AudioClip bleedClip;
	[SerializeField] private ParticleSystem[] bleedFXS;
	#endregion

	#region Hamstring
	[SerializeField] private ParticleSystem[] hamstringFXS;
	[SerializeField] private AudioSource hamstringSource;
	[SerializeField] private AudioClip hamstringClip;
	#endregion

	#region Burn
	[SerializeField] private AudioSource burnSource;
	[SerializeField] private ParticleSystem[] burnFXS;
	#endregion

	[SerializeField] private GameObject joystick;

	[SerializeField] private GameObject minimap;
	#endregion

	private GasManager gm;

	public int myHighestDamage;
	public int myTotalDamage;
	public int myKills;

	public int myRewards;
	/// <summary>
	/// Set when Start equips a saved main-hand weapon, so the first EquipItem for that slot also
	/// hands its item to the item detector.
	/// </summary>
	private bool isStartWeapon;

	public ItemDetectorManager idm;

	/// <summary>
	/// Active scene name. TakeDamage ignores all damage while it is "Starter".
	/// </summary>
	private string map;
	
	#region Starter
	void Start()
	{
		ps = GetComponent<PlayerStats>();
		sd = GetComponent<SkillDatabase>();

		map = SceneManager.GetActiveScene().name;

		// Everything below runs only on the client that owns this player. Remote copies set up
		// only the stats, skills and scene name above.
		if(photonView.isMine)
		{
			GameSettings.SetKeys();

			apm = GetComponent<AxisPlayerMove>();
			// The EquipmentManager, GasManager and WorldManager all sit on the same world object.
			// Setting myPlayer gives the EquipmentManager a reference back to this player.
			em = GameObject.Find("_WorldManager").GetComponent<EquipmentManager>();
			em.myPlayer = this;
			gm = em.GetComponent<GasManager>();
			wm = em.GetComponent<WorldManager>();

			dieScreen = wm.gameOverScreen;

			int _chest = EncryptedPlayerPrefs.GetInt("chest");
			int _hair = EncryptedPlayerPrefs.GetInt("hair");
			int _eye = EncryptedPlayerPrefs.GetInt("eye");
			int _weapon = EncryptedPlayerPrefs.GetInt("weapon");

			// AllBuffered makes Photon replay these calls to players who join later, so they also
			// see this look. Hair and eye pass false, so they only swap visible models and never
			// touch stats or skills.
			photonView.RPC("EquipItem", PhotonTargets.AllBuffered, new object[] {"Chest", _chest, true, "null"});
			photonView.RPC("EquipItem", PhotonTargets.AllBuffered, new object[] {"Hair", _hair, false, "null"});		
			photonView.RPC("EquipItem", PhotonTargets.AllBuffered, new object[] {"Eye", _eye, false, "null"});		

			// A stored weapon value of 99999 skips equipping any starting main-hand weapon.
			if(_weapon != 99999)
			{
				isStartWeapon = true;
				photonView.RPC("EquipItem", PhotonTargets.AllBuffered, new object[] {"MainHandWeapon", _weapon, true, "null"});		
			}

			// Starts the target at the effect's current size, so Update has nothing to ease until
			// health changes.
			targetFXScale = bloodFX.HoleSize;

			#region Advertisement Initialize
			if (Advertisement.isSupported)
			{
				Advertisement.Initialize( "YOUR_GAME_ID", true );                                              
			}
			#endregion

			#region Playtimes
			// Counts started matches in the saved preferences.
			int plays = EncryptedPlayerPrefs.GetInt("plays");
			plays++;
			EncryptedPlayerPrefs.SetInt("plays", plays);
			#endregion
		}
    }
	#endregion

	void Update()
	{
		if(photonView.isMine)
		{
			// Closes about 2 x deltaTime of the remaining gap each frame, so health changes fade
			// into the effect over roughly a second instead of jumping.
			bloodFX.HoleSize = Mathf.Lerp(bloodFX.HoleSize, targetFXScale , Time.deltaTime * 2);
		}
	}

	#region PunRPCs
	#region Death RPCs
	[PunRPC]
	public void SpawnChest(string code)
	{
		// InstantiateSceneObject creates an object owned by the room rather than by this player,
		// and Photon only allows that on the master client, which is why Die targets this RPC at
		// MasterClient. The buffered SetChest makes later joiners receive the item codes too.
		GameObject chest = PhotonNetwork.InstantiateSceneObject("PlayerChest", transform.position, transform.rotation, 0, null);
		chest.GetComponent<PhotonView>().RPC("SetChest", PhotonTargets.AllBuffered, new object[] {code});
	}
	#endregion

	#region Items RPCs
	[PunRPC]
	public void EquipItem(string slotname, int _index, bool isItem, string _dbCode)
	{
		// EquipItem needs a name GetSlot knows, because unknown names give null. Every child of
		// the slot and its paired coupleItem is hidden first, so only the child at _index stays
		// visible.
		PlayerSlotManager slot = GetSlot(slotname);

		for(int i = 0; i < slot.transform.childCount; i++)
		{	
			if(slot.transform.GetChild(i).GetComponent<PlayerItem>().coupleItem)
			{
				slot.transform.GetChild(i).GetComponent<PlayerItem>().coupleItem.SetActive(false);
			}
			
			slot.transform.GetChild(i).gameObject.SetActive(false);
		}

		slot.transform.GetChild(_index).gameObject.SetActive(true);

		if(slot.transform.GetChild(_index).GetComponent<PlayerItem>().coupleItem)
		{
			slot.transform.GetChild(_index).GetComponent<PlayerItem>().coupleItem.SetActive(true);
		}

		// Stats, skills and sound are applied only on the owner and only for real items. Every
		// other client just swaps the visible model.
		if(isItem && photonView.isMine)
		{
			// SetItem removes the old item's stats before adding the new ones, so ReturnStats
			// below already reflects the swap.
			slot.SetItem(_index, ps);
			em.SetItem(slot, sd.GetSkill(slot.currentItem.skill_1), sd.GetSkill(slot.currentItem.skill_2));
			em.SetTotalStats(ps.ReturnStats());
			source.PlayOneShot(equipClip);
			backpackDbCode = backpackDbCode + _dbCode + ",";

			// Only the first main-hand equip after Start clears this flag and passes the item to
			// the item detector.
			if(isStartWeapon && slotname == "MainHandWeapon")
			{
				isStartWeapon = false;
				print(slot.currentItem.name + "    asdasdasdasd");

				idm.SetSkill(slot.currentItem);
			}
		}
	}

	[PunRPC]
	public void DestroyItem(int viewID)
	{
		// Every client receives this call, but only the master client acts, so the object is
		// destroyed once and PhotonNetwork.Destroy spreads the removal to everyone.
		if(PhotonNetwork.isMasterClient)
		{
			PhotonView view = PhotonView.Find(viewID);
			PhotonNetwork.Destroy(view.gameObject);
		}
	}

	/// <summary>
	/// Maps a slot name sent over RPC to its slot. "Accessor" maps to chestAddSlot. "Helmet" also
	/// hides every hair model, so equipping a helmet clears the hair.
	/// </summary>
	private PlayerSlotManager GetSlot(string _slotname)
	{
		if(_slotname == "Chest")
		{
			return chestSlot;
		}

		else if(_slotname == "Arm")
		{
			return armSlot;
		}

		else if(_slotname == "Belt")
		{
			return beltSlot;
		}

		else if(_slotname == "Accessor")
		{
			return chestAddSlot;
		}

		else if(_slotname == "Cloak")
		{
			return cloakSlot;
		}

		else if(_slotname == "Helmet")
		{	
			for(int i = 0; i < hairSlot.transform.childCount; i++)
			{
				hairSlot.transform.GetChild(i).gameObject.SetActive(false);
			}
			return helmetSlot;
		}

		else if(_slotname == "Leg")
		{
			return legSlot;
		}

		else if(_slotname == "Shoulder")
		{
			return shoulderSlot;
		}

		else if(_slotname == "OffHandWeapon")
		{
			return offWeaponSlot;
		}

		else if(_slotname == "MainHandWeapon")
		{
			return mainWeaponSlot;
		}

		else if(_slotname == "Hair")
		{
			return hairSlot;
		}

		else if(_slotname == "Eye")
		{
			return eyeSlot;
		}

		else
		{
			return null;
		}
	}
	#endregion

    public void FootSound(int tti)
    {
        AudioClip clip = GetRandomClip(tti);
        audioSource.PlayOneShot(clip);
    }

	/// <summary>
	/// Gets a random AudioClip from the corresponding Terrain Layer.
	/// </summary> 
	/// <returns>The random clip.</returns> 
	/// <param name="terrainTextureIndex">Terrain texture index.</param> 
    private AudioClip GetRandomClip(int terrainTextureIndex)
    {
        // Indices 0 to 3 pick grass, dirt, wood or rock, and any other index gives a null clip.
        // Random.Range with ints excludes the upper bound, so each pick stays inside its array.
        switch (terrainTextureIndex)
        {
            case 0:
                return grassClips[Random.Range(0, grassClips.Length)];
            case 1:
                return dirtClips[Random.Range(0, dirtClips.Length)];
            case 2:
                return woodClips[Random.Range(0, woodClips.Length)];
            case 3:
                return rockClips[Random.Range(0, rockClips.Length)];
            default:
                return null;
        }
    }

	#region Animations RPCs
	[PunRPC]
	void SetAnimInteger(string animName, int rnd)
	{
		anim.SetInteger(animName, rnd);
	}

	[PunRPC]
	void SetTrigger(string animName)
	{
		anim.SetTrigger(animName);
	}
	#endregion

	#region Health / Damage RPCs / Functions
	[PunRPC]
	public void AddHealth(int amount)
	{
		// Example: health 90, maxHealth 100 and amount 20 give 110, so health is clamped to 100.
		// The HUD still shows +20.
		int newHealth = (int) ps.health + amount;

		AddHudText("+" + amount, Color.green, 1);

		if(newHealth >= ps.maxHealth)
		{
			ps.health = ps.maxHealth;
		}
		else
		{
			ps.health = ps.health + amount;
		}

		// Only the owner's HUD bar and blood effect are updated here. Remote bars are driven by
		// PlayerNetworking.
		if(GetComponent<PhotonView>().isMine)
		{
			HealthbarProcess();
		}
	}


	void OnTriggerStay(Collider col)
	{
		// Standing in gas starts at most one ApplyGasDamage at a time. isGasProcess blocks new
		// runs until the two-second wait ends, so gas hits once every two seconds.
		if(col.tag == "Gas" && photonView.isMine)
		{
			if(isGasProcess == false)
			{
				StartCoroutine("ApplyGasDamage");
			}
		}
	}

	bool isGasProcess;

	IEnumerator ApplyGasDamage()
	{
		isGasProcess = true;
		// Damage grows with the gas phase: phase 0 deals 30 and phase 2 deals 90. View ID 999999
		// makes TakeDamage credit no attacker.
		photonView.RPC("TakeDamage", PhotonTargets.All, 30 * (gm.phase+1), 999999);
		yield return new WaitForSeconds(2F);
		isGasProcess = false;
	}

	[PunRPC]
	public void TakeDamage(int damage, int viewID)
	{
		// Damage is ignored entirely in the Starter scene, on a player already at zero health, and
		// when the damage is zero.
		if(map == "Starter")
		{
			return;
		}

		if(ps.health <= 0)
		{
			return;
		}

		if(damage == 0)
		{
			return;
		}

		// Only the victim's owner reports the hit, so the attacker's stats rise once rather than
		// once per client. The call goes to the attacker's own view on all clients.
		if(viewID != 999999 && photonView.isMine)
		{
			PlayerManager pm = PhotonView.Find(viewID).GetComponent<PlayerManager>();
			pm.photonView.RPC("AddDamageStat", PhotonTargets.All, viewID, damage);
		}

		ps.health -= damage;

		AddHudText("-" + damage, Color.red, 1);

		// Die runs on every client that receives this RPC. Health is clamped to 0 only after Die,
		// so overkill never leaves a negative value behind.
		if(ps.health <= 0)
		{
			if(viewID != 999999 && photonView.isMine)
			{
				PlayerManager pm = PhotonView.Find(viewID).GetComponent<PlayerManager>();
				pm.photonView.RPC("AddKillStat", PhotonTargets.All, viewID);
			}
			
            isDead = true;
			Die();
            ps.health = 0;
		}

		if(GetComponent<PhotonView>().isMine)
		{
			HealthbarProcess();
		}
	}

	void AddHudText(string text, Color color, float time)
	{
		hudText.Add(text, color, time);
	}

	[PunRPC]
	public void AddKillStat(int _viewID)
	{
		// The call targets the attacker's own view, so this check passes there. Only the
		// attacker's own client also adds the kill to its saved preferences.
		if(photonView.viewID == _viewID)
		{
			myKills++;
		
			if(photonView.isMine)
			{
				int kills = EncryptedPlayerPrefs.GetInt("kills");
				kills++;
				EncryptedPlayerPrefs.SetInt("kills", kills);
			}
		}
	}

	[PunRPC]
	public void AddDamageStat(int _viewID, int _damage)
	{
		if(photonView.viewID == _viewID)
		{
			myTotalDamage = myTotalDamage + _damage;
			// Example: hits of 40 and then 25 give a total of 65 and a highest of 40.
			if(myHighestDamage < _damage)
			{
				myHighestDamage = _damage;
			}
		}
	}

	public void ShowCoinAd()
	{
		// A master client hands the role to the next player before the ad plays. When it is alone
		// in the room it keeps the role.
		if(PhotonNetwork.isMasterClient == true && PhotonNetwork.room.PlayerCount > 1)
        {
            PhotonNetwork.SetMasterClient(PhotonNetwork.masterClient.GetNext());
        }

        ShowOptions options = new ShowOptions();
        options.resultCallback = HandleCoinResult;
        Advertisement.Show("doubleRewardVideo", options);
	}

	/// <summary>
	/// Only a fully watched ad pays out. Skipped and failed ads only log.
	/// </summary>
	void HandleCoinResult(ShowResult result)
	{
		if(result == ShowResult.Finished)
		{
			CompleteRewardAd();
		}
		else if(result == ShowResult.Skipped)
		{
			Debug.LogWarning("Video was skipped - Do NOT reward the player");
		}
		else if(result == ShowResult.Failed)
		{
			Debug.LogError("Video failed to show");
		}
	}

	void CompleteRewardAd()
	{
		// myRewards was already added once when the match ended, so adding it again doubles the
		// payout, which the label shows as myRewards x 2.
		CrystalManager.AddCoins(myRewards);
		wm.lbl_Rewards.text = (myRewards * 2).ToString();
		wm.lbl_Rewards.color = Color.green;
	}

	/// <summary>
	/// Ends the match for the winner with the same end-screen flow as Die, but drops no chest and
	/// sends no SetMeDeath.
	/// </summary>
	public void Win()
	{
		print("I WINNNNNNN!");
		apm.enabled = false;
		joystick.SetActive(false);
		skillButtons.SetActive(false);
		StartCoroutine(DieProcess());

		wm.lbl_Rank.text = "#" + wm.alivePlayers.Count.ToString();
		wm.lbl_Kills.text = myKills.ToString();

		wm.lbl_HighestDamage.text = myHighestDamage.ToString();
		wm.lbl_TotalDamage.text = myTotalDamage.ToString();

		wm.lbl_Result.text = "WINNER WINNER DRAGOOON DINNER!";

		// Example: with 1 player alive and 3 kills, (16 - 1) x 2 + 15 plus a value from 8 to 11
		// gives 53 to 56 coins.
		myRewards = (16 - wm.alivePlayers.Count) * 2 + (myKills * 5) + Random.Range(8, 12);

		int wins = EncryptedPlayerPrefs.GetInt("wins");
		wins++;
		EncryptedPlayerPrefs.SetInt("wins", wins);

		int top5 = EncryptedPlayerPrefs.GetInt("top5");
		top5++;
		EncryptedPlayerPrefs.SetInt("top5", top5);

		int rating = EncryptedPlayerPrefs.GetInt("rating");
		// Rating rises by 10 minus the number of players still alive, so it falls when more than
		// ten remain.
		rating = rating + (10 - wm.alivePlayers.Count);
		EncryptedPlayerPrefs.SetInt("rating", rating);

		CrystalManager.AddCoins(myRewards);
		wm.lbl_Rewards.text = myRewards.ToString();
	}

	void Die()
	{
        print("I LOOOOOOOOST!");
		tag = "Untagged";
		SetTrigger("Die");
		source.PlayOneShot(dieClips[Random.Range(0, dieClips.Length)]);

		// Only the owner drops the chest, disables input, shows results and pays out. The death
		// animation and sound run on every client.
		if(photonView.isMine)
		{
			photonView.RPC("SpawnChest", PhotonTargets.MasterClient, backpackDbCode);
			apm.enabled = false;
			joystick.SetActive(false);
			skillButtons.SetActive(false);
			StartCoroutine(DieProcess());

            wm.lbl_Rank.text = "#" + wm.alivePlayers.Count.ToString();
            wm.lbl_Kills.text = myKills.ToString();

            wm.lbl_HighestDamage.text = myHighestDamage.ToString();
            wm.lbl_TotalDamage.text = myTotalDamage.ToString();
            wm.lbl_Result.text = "BETTER LUCK NEXT TIME";
			// Example: with 6 players alive and 1 kill, (16 - 6) x 2 + 5 plus 10 or 11 gives 35 or
			// 36 coins.
			myRewards = (16 - wm.alivePlayers.Count) * 2 + (myKills * 5) + Random.Range(10, 12);
			wm.lbl_Rewards.text = myRewards.ToString();

			CrystalManager.AddCoins(myRewards);

			// Tells every client, through the world object's view, which player died.
			em.GetComponent<PhotonView>().RPC("SetMeDeath", PhotonTargets.All, photonView.viewID);

			// Fewer than six players alive counts as a top-five finish.
			if(wm.alivePlayers.Count < 6)
			{
				int top5 = EncryptedPlayerPrefs.GetInt("top5");
				top5++;
				EncryptedPlayerPrefs.SetInt("top5", top5);
			}
			
			int rating = EncryptedPlayerPrefs.GetInt("rating");
			rating = rating + (10 - wm.alivePlayers.Count);
			EncryptedPlayerPrefs.SetInt("rating", rating);
		}

		// Only the poison and burn effects are stopped here. Other debuffs end through their own
		// coroutines.
		poisonSource.Stop();
		burnSource.Stop();

		foreach(ParticleSystem part in burnFXS)
		{
			part.time = 0;
			part.Stop();
		}

		foreach(ParticleSystem par in poisonFXS)
		{
			par.time = 0;
			par.Stop();
		}
	}

	/// <summary>
	/// Hides the in-game objects, waits three seconds, shows the end screen, then counts down
	/// before leaving the room. The label steps from 9 down to 1 over nine seconds, so the player
	/// leaves about twelve seconds after this starts.
	/// </summary>
	IEnumerator DieProcess()
	{
		foreach(GameObject obj in wm.gameOverClosingObjs)
		{
			obj.SetActive(false);
		}

        yield return new WaitForSeconds(3);
		print("SHOW SCREEEEEEEEN");

		minimap.SetActive(false);


	    dieScreen.SetActive(true);
        int sayac = 10;
		for(int i = 0; i < 9; i++)
		{
			yield return new WaitForSeconds(1);
			sayac--;
			wm.lbl_ExittingText.text = "Returning to Lobby in " + sayac + " secs.";
		} 
		PhotonNetwork.LeaveRoom();
	}

	#region Healthbar Func
	public void HealthbarProcess()
	{
		em.lbl_Health.text = ps.health.ToString() + "/" + ps.maxHealth.ToString();
		Vector3 healthScale = em.healthBar.transform.localScale;	
		// health and maxHealth divide as floats. At 75 of 100 the bar scale is 0.75 and the blood
		// target is 1.5, and full health gives 1.75.
		healthScale.x = ps.health / ps.maxHealth;
		
		targetFXScale = healthScale.x + 0.75F;
		em.healthBar.transform.localScale = healthScale;
	}
	#endregion
	#endregion
	#endregion

	#region Debuffs RPCs / Funcs
	#region Stun
	/// <summary>
	/// StopCoroutine by name only stops coroutines started by name, which is why every debuff RPC
	/// restarts its coroutine this way. A new stun replaces the running one, and its timer starts
	/// over.
	/// </summary>
	[PunRPC]
	public void Stunned(float time)
	{
		StopCoroutine("StartStun");
		StartCoroutine("StartStun", time);
	}

	IEnumerator StartStun(float time)
	{
		stunned = true;
		if(photonView.isMine)
		{
			GetComponent<AxisPlayerMove>().isStunned = true;
			// Only the owner sends the trigger, so it fires once on each client rather than once
			// per receiver.
			photonView.RPC("SetTrigger", PhotonTargets.All, "Stunned");
		}

		foreach(ParticleSystem part in stunFXS)
		{
			part.time = 0;
			part.Play();
		}

		stunSource.PlayOneShot(stunClip);
		
		yield return new WaitForSeconds(time);

		FinishStun();
	}

	public void FinishStun()
	{
		StopCoroutine("StartStun");
		stunned = false;

		if(photonView.isMine)
		{
			if(ps.health > 0)
			{
				photonView.RPC("SetTrigger", PhotonTargets.All, "RemoveStun");
			}
			GetComponent<AxisPlayerMove>().isStunned = false;
		}

		foreach(ParticleSystem part in stunFXS)
		{
			part.time = 0;
			part.Stop();
		}
	}

	/// <summary>
	/// Stops the stun effects and frees movement, but unlike FinishStun it leaves stunned set and
	/// sends no RemoveStun trigger.
	/// </summary>
	public void FinishStunBladestorm()
	{
		StopCoroutine("StartStun");

		if(photonView.isMine)
		{
			GetComponent<AxisPlayerMove>().isStunned = false;
		}

		foreach(ParticleSystem part in stunFXS)
		{
			part.time = 0;
			part.Stop();
		}
	}


	#endregion

	#region Slow
	[PunRPC]
	public void Slowed(float time)
	{
		StopCoroutine("StartSlow");
		StartCoroutine("StartSlow", time);
	}

	IEnumerator StartSlow(float time)
	{
		slowed = slowLasts = true;

		if(photonView.isMine)
		{
			GetComponent<AxisPlayerMove>().isSlowed = true;
		}

		foreach(ParticleSystem part in slowFXS)
		{
			part.time = 0;
			part.Play();
		}

		slowSource.PlayOneShot(slowClip);

		yield return new WaitForSeconds(time);

		FinishSlow();
	}

	public void FinishSlow()
	{
		StopCoroutine("StartSlow");
		slowLasts = false;
		// The slow ends, but the player stays slowed while a hamstring is still running.
		slowed = hamstringLasts;

		if(photonView.isMine)
		{
			GetComponent<AxisPlayerMove>().isSlowed = slowed;
		}

		foreach(ParticleSystem part in slowFXS)
		{
			part.time = 0;
			part.Stop();
		}
	}
	#endregion

	#region Poisoned
	[PunRPC]
	public void Poisoned(int damage, float time, int viewID)
	{
		StopCoroutine("StartPoison");
		object[] parms = new object[] {damage, time, viewID};
		// StartCoroutine by name takes a single argument, so the three values are packed into an
		// array.
		StartCoroutine("StartPoison", parms);
	}

	IEnumerator StartPoison(object[] parms)
	{
		int damage = (int) parms[0];
		float time = (float) parms[1];
		int viewID = (int) parms[2];

		foreach(ParticleSystem part in poisonFXS)
		{
			part.time = 0;
			part.Play();
		}

		poisonSource.PlayOneShot(poisonClip);

		if(photonView.isMine)
		{
			// The total damage is spread over time. For example, 30 over 3 gives 10 per tick, with
			// a tick every 1.5 seconds, and the loop runs ceil(time) times. Only the owner deals
			// it, through TakeDamage on all clients.
			damage = Mathf.RoundToInt(damage / time);
			for(int i = 0; i < time; i++)
			{
				yield return new WaitForSeconds(1.5F);
				// Each tick adds 0 or 1 and keeps it, so the damage can creep upward, for example
				// 10, 11, 11, 12.
				damage = damage + Random.Range(0, 2);
				photonView.RPC("TakeDamage", PhotonTargets.All, damage, viewID);
			}
		}
		else
		{
			// Remote copies deal no damage but keep the effect visible for the same total length.
			float waittime = 1.5F * time;
			yield return new WaitForSeconds(waittime);
		}

		FinishPoison();
	}

	public void FinishPoison()
	{
		StopCoroutine("StartPoison");

		foreach(ParticleSystem part in poisonFXS)
		{
			part.time = 0;
			part.Stop();
		}
	}
	#endregion

	#region Burn
	[PunRPC]
	public void Burn(int damage, float time, int viewID)
	{
		StopCoroutine("StartBurn");
		object[] parms = new object[]{damage, time, viewID};
		StartCoroutine("StartBurn", parms);
	}

	IEnumerator StartBurn(object[] parms)
	{
		int damage = (int) parms[0];
		float time = (float) parms[1];
		int viewID = (int) parms[2];
		burning = true;

		foreach(ParticleSystem part in burnFXS)
		{
			part.time = 0;
			part.Play();
		}

		burnSource.Play();


		if(photonView.isMine)
		{
			// Uses the same split as poison, but every tick deals exactly the rounded share.
			damage = Mathf.RoundToInt(damage / time);
			for(int i = 0; i < time; i++)
			{	
				yield return new WaitForSeconds(1.5F);
				photonView.RPC("TakeDamage", PhotonTargets.All, damage, viewID);
			}
		}
		else
		{
			float waittime = 1.5F * time;
			yield return new WaitForSeconds(waittime);
		}

		FinishBurn();
	}

	public void FinishBurn()
	{
		StopCoroutine("StartBurn");
		burning = false;

		foreach(ParticleSystem part in burnFXS)
		{
			part.time = 0;
			part.Stop();
		}

		burnSource.Stop();
	}
	#endregion

	#region Bleed
	[PunRPC]
	public void Bleeding(int damage, float time, int viewID)
	{
		StopCoroutine("StartBleed");
		object[] parms = new object[]{damage, time, viewID};
		StartCoroutine("StartBleed", parms);
	}

	IEnumerator StartBleed(object[] parms)
	{
		int damage = (int) parms[0];
		float time = (float) parms[1];
		int viewID = (int) parms[2];

		foreach(ParticleSystem part in bleedFXS)
		{
			part.time = 0;
			part.Play();
		}

		bleedSource.PlayOneShot(bleedClip);

		if(photonView.isMine)
		{
			// Uses the same split and the same creeping tick damage as StartPoison.
			damage = Mathf.RoundToInt(damage / time);
			for(int i = 0; i < time; i++)
			{
				yield return new WaitForSeconds(1.5F);
				damage = damage + Random.Range(0, 2);
				photonView.RPC("TakeDamage", PhotonTargets.All, damage, viewID);
			}
		}
		else
		{
			float waittime = 1.5F * time;
			yield return new WaitForSeconds(waittime);
		}

		FinishBleed();
	}

	public void FinishBleed()
	{
		StopCoroutine("StartBleed");

		foreach(ParticleSystem part in bleedFXS)
		{
			part.time = 0;
			part.Stop();
		}
	}
	#endregion

	#region Hamstring
	[PunRPC]
	public void Hamstring(float time)
	{
		StopCoroutine("StartHamstring");
		StartCoroutine("StartHamstring", time);
	}


	IEnumerator StartHamstring(float time)
	{
		// Hamstring shares the slowed flag with Slow. hamstringLasts lets FinishSlow keep the
		// player slowed.
		slowed = hamstringLasts = true;

		if(photonView.isMine)
		{
			GetComponent<AxisPlayerMove>().isSlowed = true;
		}

		foreach(ParticleSystem part in hamstringFXS)
		{
			part.time = 0;
			part.Play();
		}

		hamstringSource.PlayOneShot(hamstringClip);

		yield return new WaitForSeconds(time);

		FinishHamstring();
	}

	public void FinishHamstring()
	{
		StopCoroutine("StartHamstring");
		hamstringLasts = false;
		// The hamstring ends, but the player stays slowed while a Slow is still running.
		slowed = slowLasts;

		if(photonView.isMine)
		{
			GetComponent<AxisPlayerMove>().isSlowed = slowed;
		}

		foreach(ParticleSystem part in hamstringFXS)
		{
			part.time = 0;
			part.Stop();
		}
	}
	#endregion
	#endregion
}
