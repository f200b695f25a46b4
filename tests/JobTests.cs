/*
 * Drives the game's player jobs end to end. Each test spawns the own player with Game.Spawn and
 * usually adds an enemy with Game.Enemy. It then acts through RPCs on a photonView, stored prefs
 * or stubbed input, advances the scene with Host.Run or Host.Step, and checks components, UI
 * labels and saved prefs. RPCs take effect before the next line, so most checks follow the call
 * directly. Timed effects such as stat bonuses, gas ticks and debuffs need the scene to run first.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;
using T = SkillDatabase.SkillBase.SkillType;

// One test for each job of the game, through the example's scene.
public class JobTests : SceneTest
{
    /// <summary>
    /// Prefs set before spawning choose the worn chest (chest slot child 1), the start weapon
    /// (MainHandWeapon_2, whose skills include Rend) and a master stamina of 3. The own player gets
    /// camera, minimap, joystick and skill controls, while its own floating PlayerUI stays hidden.
    /// The master stamina is not present right after spawning; it is added within two seconds of
    /// running. Spawning also counts one play in the prefs.
    /// </summary>
    [Fact]
    public void Spawn_gives_the_own_player_its_controls_gear_and_master_stats()
    {
        EncryptedPlayerPrefs.SetInt("chest", 1);
        EncryptedPlayerPrefs.SetInt("weapon", 2);
        EncryptedPlayerPrefs.SetInt("master_STA", 3);
        PlayerManager me = Game.Spawn();
        Transform t = me.transform;
        Assert.All(new[] { "Main Camera", "minimap", "joystick", "ItemDetector", "SkillButtons" }, n => Assert.True(t.Find(n).gameObject.activeSelf));
        Assert.False(t.Find("PlayerUI").gameObject.activeSelf);
        Assert.True(me.GetComponent<AxisPlayerMove>().enabled && me.GetComponent<CharacterController>().enabled);
        Assert.Equal("Player1", t.Find("PlayerUI").Find("Name").GetComponent<UILabel>().text);
        Assert.True(me.chestSlot.transform.GetChild(1).gameObject.activeSelf);
        Assert.Equal("MainHandWeapon_2", me.mainWeaponSlot.currentItem.name);
        Assert.True(me.skillButtons.transform.Find("Rend").gameObject.activeSelf);
        PlayerStats ps = me.GetComponent<PlayerStats>();
        int stamina = ps.stamina;
        Host.Run(2, 0.1f);
        Assert.Equal(stamina + 3, ps.stamina);
        Assert.Equal(1, Game.Pref("plays"));
    }

    /// <summary>
    /// A full horizontal axis held for one second moves x by exactly moveSpeed, turns the model to
    /// face +x and sets Run. After Slowed, one more second adds only half a second's worth, so x
    /// ends at 1.5 × speed. The stun leaves x there and clears Run, so a stun also stops a slowed
    /// player.
    /// </summary>
    [Fact]
    public void Joystick_moves_the_player_slower_when_slowed_and_not_when_stunned()
    {
        PlayerManager me = Game.Spawn();
        float speed = me.GetComponent<AxisPlayerMove>().moveSpeed;
        Input.SetAxis("Horizontal", 1);
        Host.Run(1, 0.1f);
        Assert.Equal(speed, me.transform.position.x, 3);
        Assert.True(me.anim.GetBool("Run"));
        Assert.Equal(new Vector3(1, 0, 0), me.anim.transform.forward);
        me.photonView.RPC("Slowed", PhotonTargets.All, 5f);
        Host.Run(1, 0.1f);
        Assert.Equal(speed * 1.5f, me.transform.position.x, 3);
        me.photonView.RPC("Stunned", PhotonTargets.All, 5f);
        Host.Run(1, 0.1f);
        Assert.Equal(speed * 1.5f, me.transform.position.x, 3);
        Assert.False(me.anim.GetBool("Run"));
    }

    [Fact]
    public void Remote_player_follows_what_its_owner_sends()
    {
        PlayerManager me = Game.Spawn();
        PlayerStats ps = me.GetComponent<PlayerStats>();
        // The own view's sent values are, in order: model rotation, position, a running flag,
        // health and max health; the remote copy below is fed the same order.
        Assert.Equal(new object[] { me.anim.transform.rotation, me.transform.position, false, ps.health, ps.maxHealth }, me.photonView.sent);
        PlayerManager enemy = Game.Enemy(me);
        // Euler(0, 90, 0) turns forward (0, 0, 1) into (1, 0, 0), and 40 of 80 health scales the
        // bar to 0.5 across.
        PhotonNetwork.ReceiveFromOwner(enemy.photonView, Quaternion.Euler(0, 90, 0), new Vector3(3, 0, 4), true, 40f, 80f);
        Host.Run(0.5f, 0.1f);
        Assert.Equal(new Vector3(3, 0, 4), enemy.transform.position);
        Assert.Equal(new Vector3(1, 0, 0), enemy.anim.transform.forward);
        Assert.True(enemy.anim.GetBool("Run"));
        Transform ui = enemy.transform.Find("PlayerUI");
        Assert.Equal(0.5f, ui.Find("HealthBar").localScale.x);
        Assert.Equal("Player2", ui.Find("Name").GetComponent<UILabel>().text);
    }

    /// <summary>
    /// The expected strength is current strength minus chest child 0's (worn before the call) plus
    /// chest child 2's, so equipping swaps stats instead of stacking them. The new item and its
    /// coupleItem show while the old pair hides. The stats label and chest icon follow, "c2" is
    /// appended to the backpack code with a trailing comma, and the equip clip plays.
    /// </summary>
    [Fact]
    public void Equipping_shows_the_item_swaps_stats_and_updates_the_panel()
    {
        PlayerManager me = Game.Spawn();
        PlayerStats ps = me.GetComponent<PlayerStats>();
        Transform chest = me.chestSlot.transform;
        int strength = ps.strength - chest.GetChild(0).GetComponent<ItemBase>().strength + chest.GetChild(2).GetComponent<ItemBase>().strength;
        me.photonView.RPC("EquipItem", PhotonTargets.AllBuffered, "Chest", 2, true, "c2");
        Assert.True(chest.GetChild(2).gameObject.activeSelf && chest.GetChild(2).GetComponent<PlayerItem>().coupleItem.activeSelf);
        Assert.False(chest.GetChild(0).gameObject.activeSelf || chest.GetChild(0).GetComponent<PlayerItem>().coupleItem.activeSelf);
        Assert.Equal(strength, ps.strength);
        Assert.Equal(strength.ToString(), Game.em.lbl_Stats[0].text);
        Assert.Equal("Chest_2", Game.em.itemIcons[(int)ItemBase.ItemType.Chest].spriteName);
        Assert.EndsWith("c2,", me.backpackDbCode);
        Assert.Same(me.equipClip, me.source.lastOneShot);
        // Any helmet hides every hair child.
        me.photonView.RPC("EquipItem", PhotonTargets.AllBuffered, "Helmet", 0, true, "h0");
        Assert.Equal(0, Enumerable.Range(0, me.hairSlot.transform.childCount).Count(i => me.hairSlot.transform.GetChild(i).gameObject.activeSelf));
        // Only the start weapon sets the skill buttons; a later weapon shows its skills on the panel.
        me.photonView.RPC("EquipItem", PhotonTargets.AllBuffered, "MainHandWeapon", 1, true, "w1");
        Assert.Equal(new[] { "Melee", "CriticalStrike" }, Enumerable.Range(0, me.skillButtons.transform.childCount)
            .Select(me.skillButtons.transform.GetChild).Where(b => b.gameObject.activeSelf).Select(b => b.name));
        Assert.Equal("Frostbolt", Game.em.skill1Icons[(int)ItemBase.ItemType.MainHandWeapon].spriteName);
    }

    /// <summary>
    /// AddStats(1, 2, 3, 4) adds 30 to max and current health, and RemoveStats(0, 0, 13, 0) leaves
    /// max 100 below the start. So each point of the third stat is worth 10 health: +3 × 10 = +30,
    /// then −13 × 10 = −130. The label reads health/max and the bar scales to their ratio; after
    /// five seconds the blood hole size settles at that ratio plus 0.75.
    /// </summary>
    [Fact]
    public void Stats_set_max_health_the_health_bar_and_the_blood_effect()
    {
        PlayerManager me = Game.Spawn();
        PlayerStats ps = me.GetComponent<PlayerStats>();
        float health = ps.health, max = ps.maxHealth;
        ps.AddStats(1, 2, 3, 4);
        Assert.Equal((max + 30, health + 30), (ps.maxHealth, ps.health));
        Assert.Equal(ps.ReturnStats().Select(s => s.ToString()), Game.em.lbl_Stats.Select(l => l.text));
        ps.RemoveStats(0, 0, 13, 0);
        Assert.Equal(max - 100, ps.maxHealth);
        Assert.Equal($"{ps.health}/{ps.maxHealth}", Game.em.lbl_Health.text);
        Assert.Equal(ps.health / ps.maxHealth, Game.em.healthBar.transform.localScale.x);
        Host.Run(5, 0.1f);
        Assert.Equal(ps.health / ps.maxHealth + 0.75f, me.bloodFX.HoleSize, 2);
    }

    /// <summary>
    /// Weapon child 0 is worn (Melee, CriticalStrike) and child 1 is found (Frostbolt, Fireblast).
    /// Child 2 has no second skill, so its row leaves that sprite null. Rows are named after their
    /// compare id and stacked one cellHeight apart downward. Removing the last compare hides the
    /// screen on its own.
    /// </summary>
    [Fact]
    public void Compare_lists_a_found_item_beside_the_equipped_one()
    {
        PlayerManager me = Game.Spawn();
        CompareManager cm = GameObject.Find("CompareManager").GetComponent<CompareManager>();
        Transform weapons = me.mainWeaponSlot.transform;
        ItemBase found = weapons.GetChild(1).GetComponent<ItemBase>(), equipped = weapons.GetChild(0).GetComponent<ItemBase>();
        cm.AddCompare(found, equipped);
        cm.AddCompare(weapons.GetChild(2).GetComponent<ItemBase>(), equipped);
        CompareItems row = cm.grid.transform.GetChild(0).GetComponent<CompareItems>();
        Assert.Equal(cm.availableCompares[0].id.ToString(), row.name);
        Assert.Equal(-cm.grid.cellHeight, cm.grid.transform.GetChild(1).localPosition.y);
        Assert.True(cm.compareScreen.activeSelf);
        Assert.Equal((found.strength.ToString(), equipped.strength.ToString()), (row.lbl_found_str.text, row.lbl_my_str.text));
        Assert.Equal("MainHandWeapon_1", row.icon_found_item.spriteName);
        Assert.Equal(new[] { "Frostbolt", "Fireblast", "Melee", "CriticalStrike" },
            new[] { row.icon_found_skill1, row.icon_found_skill2, row.icon_my_skill1, row.icon_my_skill2 }.Select(s => s.spriteName));
        Assert.Null(cm.grid.transform.GetChild(1).GetComponent<CompareItems>().icon_found_skill2.spriteName);
        cm.RemoveCompare(cm.availableCompares[0]);
        Assert.Equal(1, cm.grid.transform.childCount);
        cm.act_DontCompare();
        Assert.True(cm.btn_compare.activeSelf && !cm.btn_dontCompare.activeSelf && !cm.compareScreen.activeSelf);
        cm.act_Compare();
        Assert.True(cm.compareScreen.activeSelf && cm.btn_dontCompare.activeSelf);
        cm.RemoveCompare(cm.availableCompares[0]);
        Assert.False(cm.compareScreen.activeSelf);
    }

    /// <summary>
    /// Hits of 30 and 20 leave health 50 lower and put "-20" in red last on the HUD. The attacker's
    /// totals become 50 overall and 30 highest. Healing 80 from 50 below max stops at max health,
    /// yet the HUD still shows "+80" in green.
    /// </summary>
    [Fact]
    public void Damage_counts_for_the_attacker_and_healing_stops_at_max()
    {
        PlayerManager me = Game.Spawn();
        PlayerManager enemy = Game.Enemy(me);
        PlayerStats ps = me.GetComponent<PlayerStats>();
        float health = ps.health;
        me.photonView.RPC("TakeDamage", PhotonTargets.All, 30, enemy.photonView.viewID);
        me.photonView.RPC("TakeDamage", PhotonTargets.All, 20, enemy.photonView.viewID);
        Assert.Equal(health - 50, ps.health);
        Assert.Equal(("-20", Color.red), me.hudText.entries.Last());
        Assert.Equal((50, 30), (enemy.myTotalDamage, enemy.myHighestDamage));
        Assert.Equal($"{ps.health}/{ps.maxHealth}", Game.em.lbl_Health.text);
        me.photonView.RPC("AddHealth", PhotonTargets.All, 80);
        Assert.Equal(ps.maxHealth, ps.health);
        Assert.Equal(("+80", Color.green), me.hudText.entries.Last());
    }

    /// <summary>
    /// The first tick lands at once: 30 after one 0.1 s step. After phase is set to 1, nothing more
    /// lands in the next 1.9 s, then 60 lands by 2.3 s. So ticks come about two seconds apart, and
    /// a phase 1 tick costs 60. Back at the origin, four seconds pass without damage.
    /// </summary>
    [Fact]
    public void Gas_hurts_every_two_seconds_and_more_in_later_phases()
    {
        PlayerManager me = Game.Spawn();
        PlayerStats ps = me.GetComponent<PlayerStats>();
        float health = ps.health;
        me.transform.position = GameObject.Find("Gas").transform.position;
        Host.Step(0.1f);
        Assert.Equal(health - 30, ps.health);
        Game.em.GetComponent<GasManager>().phase = 1;
        Host.Run(1.9f, 0.1f);
        Assert.Equal(health - 30, ps.health);
        Host.Run(0.3f, 0.1f);
        Assert.Equal(health - 90, ps.health);
        me.transform.position = Vector3.zero;
        Host.Run(4, 0.1f);
        Assert.Equal(health - 90, ps.health);
    }

    /// <summary>
    /// A hit of 1000 kills: the player is flagged dead, plays Die, loses its tag, and the enemy
    /// gets the kill. A PlayerChest holds the backpack codes without the empty piece the trailing
    /// comma leaves. With two players the loser ranks #2 and saves top5, rating and kills as 1, 9
    /// and 0. The game-over screen appears about three seconds later, and the countdown ends by
    /// leaving the room.
    /// </summary>
    [Fact]
    public void Death_drops_the_chest_shows_the_result_and_leaves_the_room()
    {
        PlayerManager me = Game.Spawn();
        PlayerManager enemy = Game.Enemy(me);
        me.photonView.RPC("TakeDamage", PhotonTargets.All, 1000, enemy.photonView.viewID);
        Assert.True(me.isDead && me.anim.GetBool("Die") && me.tag == "Untagged");
        Assert.Equal(1, enemy.myKills);
        GameObject chest = GameObject.Find("PlayerChest");
        Assert.Equal(me.backpackDbCode.Split(',').Where(c => c != ""), chest.GetComponent<PlayerChest>().itemCodes);
        Assert.False(me.GetComponent<AxisPlayerMove>().enabled || me.skillButtons.activeSelf || Game.wm.gameOverClosingObjs[0].activeSelf);
        WorldManager wm = Game.wm;
        Assert.Equal(("BETTER LUCK NEXT TIME", "#2", "0", "0"), (wm.lbl_Result.text, wm.lbl_Rank.text, wm.lbl_Kills.text, wm.lbl_TotalDamage.text));
        Assert.Equal(wm.lbl_Rewards.text, Game.Pref("coins").ToString());
        Assert.Equal((1, 9, 0), (Game.Pref("top5"), Game.Pref("rating"), Game.Pref("kills")));
        Host.Run(3.1f, 0.1f);
        Assert.True(wm.gameOverScreen.activeSelf);
        Host.Run(10, 0.1f);
        Assert.Equal("Returning to Lobby in 1 secs.", wm.lbl_ExittingText.text);
        Assert.False(PhotonNetwork.inRoom);
    }

    /// <summary>
    /// With three players, the first enemy's death leaves two alive and shows no result. The remote
    /// third player's death then leaves the own player ranked #1, with one win, a top-5 place and a
    /// rating of 9. Its controls are switched off just as on a loss.
    /// </summary>
    [Fact]
    public void Last_one_alive_wins()
    {
        PlayerManager me = Game.Spawn("Map", "Player2", "Player3");
        PlayerManager enemy = Game.Enemy(me);
        Game.em.GetComponent<PhotonView>().RPC("SetMeDeath", PhotonTargets.All, enemy.photonView.viewID);
        Assert.Equal("", Game.wm.lbl_Result.text);
        GameObject third = PhotonNetwork.InstantiateRemote(PhotonNetwork.playerList[2], "Player", new Vector3(9, 0, 0), Quaternion.identity);
        Game.em.GetComponent<PhotonView>().RPC("SetMeDeath", PhotonTargets.All, third.GetComponent<PhotonView>().viewID);
        Assert.Equal(("WINNER WINNER DRAGOOON DINNER!", "#1"), (Game.wm.lbl_Result.text, Game.wm.lbl_Rank.text));
        Assert.Equal((1, 1, 9), (Game.Pref("wins"), Game.Pref("top5"), Game.Pref("rating")));
        Assert.Equal(Game.wm.lbl_Rewards.text, Game.Pref("coins").ToString());
        Assert.False(me.GetComponent<AxisPlayerMove>().enabled || me.skillButtons.activeSelf);
    }

    /// <summary>
    /// After a loss, a finished ad doubles the stored coins, shows the doubled amount in green and
    /// hands the master role to Player2.
    /// </summary>
    [Fact]
    public void Finished_reward_ad_doubles_the_coins_and_passes_the_master_role()
    {
        PlayerManager me = Game.Spawn();
        Game.em.GetComponent<PhotonView>().RPC("SetMeDeath", PhotonTargets.All, Game.Enemy(me).photonView.viewID);
        int coins = Game.Pref("coins");
        Advertisement.result = ShowResult.Finished;
        me.ShowCoinAd();
        Assert.Equal(coins * 2, Game.Pref("coins"));
        Assert.Equal(((coins * 2).ToString(), Color.green), (Game.wm.lbl_Rewards.text, Game.wm.lbl_Rewards.color));
        Assert.Equal("Player2", PhotonNetwork.masterClient.NickName);
    }

    /// <summary>
    /// A 1 s stun sets the stunned flags on both the manager and the mover and starts its
    /// particles, animation and sound; 1.1 s later all are cleared and RemoveStun is set. Given 30
    /// over 3 s, Burn costs exactly 30, while Poisoned and Bleeding cost 30 to 36. Only Burn sets
    /// burning.
    /// </summary>
    [Fact]
    public void Debuffs_act_while_they_last_and_end()
    {
        PlayerManager me = Game.Spawn();
        PlayerStats ps = me.GetComponent<PlayerStats>();
        AxisPlayerMove apm = me.GetComponent<AxisPlayerMove>();
        ParticleSystem stunFX = Game.Get<ParticleSystem[]>(me, "stunFXS")[0];
        me.photonView.RPC("Stunned", PhotonTargets.All, 1f);
        Assert.True(me.stunned && apm.isStunned && stunFX.isPlaying && me.anim.GetBool("Stunned"));
        Assert.Same(Game.Get<AudioClip>(me, "stunClip"), Game.Get<AudioSource>(me, "stunSource").lastOneShot);
        Host.Run(1.1f, 0.1f);
        Assert.False(me.stunned || apm.isStunned || stunFX.isPlaying);
        Assert.True(me.anim.GetBool("RemoveStun"));
        foreach (string debuff in new[] { "Slowed", "Hamstring" })
        {
            me.photonView.RPC(debuff, PhotonTargets.All, 1f);
            Assert.True(me.slowed && apm.isSlowed);
            Host.Run(1.1f, 0.1f);
            Assert.False(me.slowed || apm.isSlowed);
        }
        foreach (string debuff in new[] { "Poisoned", "Burn", "Bleeding" })
        {
            float health = ps.health;
            me.photonView.RPC(debuff, PhotonTargets.All, 30, 3f, 999999);
            Assert.Equal(debuff == "Burn", me.burning);
            Host.Run(5, 0.1f);
            Assert.InRange(health - ps.health, 30, debuff == "Burn" ? 30 : 36);
            Assert.False(me.burning);
        }
        Assert.False(Game.Get<AudioSource>(me, "burnSource").isPlaying);
    }

    /// <summary>
    /// Layer 0 picks a grass clip and layer 3 a rock clip; layer 7 plays nothing, so lastOneShot
    /// stays null.
    /// </summary>
    [Fact]
    public void Foot_sound_comes_from_the_terrain_layer()
    {
        PlayerManager me = Game.Spawn();
        me.FootSound(0);
        Assert.Contains(me.audioSource.lastOneShot, me.grassClips);
        me.FootSound(3);
        Assert.Contains(me.audioSource.lastOneShot, me.rockClips);
        me.FootSound(7);
        Assert.Null(me.audioSource.lastOneShot);
    }

    /// <summary>
    /// "a,b," yields the codes a and b, since the empty last piece is dropped, and the chest is
    /// placed at the player. DestroyItem does nothing while another player is master. Once the own
    /// player is master again it destroys the chest, and the chest then converts to false.
    /// </summary>
    [Fact]
    public void Master_spawns_chests_and_destroys_items()
    {
        PlayerManager me = Game.Spawn();
        me.photonView.RPC("SpawnChest", PhotonTargets.MasterClient, "a,b,");
        GameObject chest = GameObject.Find("PlayerChest");
        Assert.Equal(new[] { "a", "b" }, chest.GetComponent<PlayerChest>().itemCodes);
        Assert.Equal(me.transform.position, chest.transform.position);
        PhotonNetwork.SetMasterClient(PhotonNetwork.playerList[1]);
        me.photonView.RPC("DestroyItem", PhotonTargets.All, chest.GetComponent<PhotonView>().viewID);
        Assert.True(chest);
        PhotonNetwork.SetMasterClient(PhotonNetwork.player);
        me.photonView.RPC("DestroyItem", PhotonTargets.All, chest.GetComponent<PhotonView>().viewID);
        Assert.False(chest);
    }

    /// <summary>
    /// With the enemy 1.5 units away and base damage 10, the enemy's health falls by 10, 10, 20, 10
    /// and 30 for the five projectiles in turn. Each projectile is gone after one step, the caster
    /// is never hurt, and the enemy ends stunned, slowed and burning.
    /// </summary>
    [Fact]
    public void Projectiles_hit_by_type_but_not_their_caster()
    {
        PlayerManager me = Game.Spawn();
        PlayerManager enemy = Game.Enemy(me, 1.5f);
        PlayerStats eps = enemy.GetComponent<PlayerStats>();
        float myHealth = me.GetComponent<PlayerStats>().health;
        foreach ((string rpc, float health) in new[] { ("Thunderbolt", 90f), ("Frostbolt", 80f), ("Icelance", 60f), ("Fireball", 50f), ("Fireblast", 20f) })
        {
            me.photonView.RPC("rpc_Throw" + rpc, PhotonTargets.All, 10, me.photonView.viewID);
            Host.Step();
            Assert.Equal(health, eps.health);
            Assert.Null(GameObject.Find(rpc));
        }
        Assert.True(enemy.stunned && enemy.slowed && enemy.burning);
        Assert.Equal(myHealth, me.GetComponent<PlayerStats>().health);
    }
}
